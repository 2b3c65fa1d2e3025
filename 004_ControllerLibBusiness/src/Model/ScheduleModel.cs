/*
 * Represents one schedule entry for a line: line serial number, work order number, completed batch
 * and formula number, all as strings, plus an order state string. Each setter stores the value
 * with no comparison and raises PropertyChanged for its own name. OrderState starts as "0".
 * Dispose sets every field to an empty string and OrderState back to "0", so a disposed entry
 * differs from a new one only in holding "" where a new one holds null.
 */
using System;
using System.ComponentModel;

namespace ControllerLib.Business.Model
{
    /// <summary>
    /// 工单计划表
    /// </summary>
    public class ScheduleModel : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _SerialNo;
        private string _WorkOrderNo;
        private string _Batch;
        private string _FormulaNo;
        /// <summary>
        /// Stored as text, so the documented states are the strings "0" and "1", not integers.
        /// </summary>
        private string _OrderState = "0";
        /// <summary>
        /// 线号
        /// </summary>
        public string SerialNo
        {
            get
            {
                return _SerialNo;
            }
            set
            {
                _SerialNo = value;
                OnPropertyChanged("SerialNo");
            }
        }
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrderNo
        {
            get
            {
                return _WorkOrderNo;
            }
            set
            {
                _WorkOrderNo = value;
                OnPropertyChanged("WorkOrderNo");
            }
        }
        /// <summary>
        /// 完成搅拌批次
        /// </summary>
        public string Batch
        {
            get
            {
                return _Batch;
            }
            set
            {
                _Batch = value;
                OnPropertyChanged("Batch");
            }
        }
        /// <summary>
        /// 配方号
        /// </summary>
        public string FormulaNo
        {
            get
            {
                return _FormulaNo;
            }
            set
            {
                _FormulaNo = value;
                OnPropertyChanged("FormulaNo");
            }
        }
        /// <summary>
        /// 工单状态
        /// {0:未生效 1:已生效;}
        /// </summary>
        public string OrderState
        {
            get
            {
                return _OrderState;
            }
            set
            {
                _OrderState = value;
                OnPropertyChanged("OrderState");
            }
        }
        #region IDisposable 成员
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Resetting through the properties rather than the fields means each reset raises
            // PropertyChanged, so bound views show the cleared values.
            SerialNo = "";
            WorkOrderNo = "";
            FormulaNo = "";
            Batch = "";
            OrderState = "0";
        }
        #endregion
    }
}
