/*
 * Holds one barcode string as a bindable value. Assigning Barcode stores it and then raises
 * PropertyChanged for "Barcode", so a data-bound listener refreshes on every assignment.
 */
using System;
using System.ComponentModel;

namespace ControllerLib.Business.Model
{
    /// <summary>
    /// 工单计划表
    /// </summary>
    public class BarcodeSchedule : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Checks for subscribers first, because invoking an event with no handlers attached would
        /// throw.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _Barcode;
        /// <summary>
        /// 条码
        /// </summary>
        public string Barcode
        {
            get
            {
                return _Barcode;
            }
            set
            {
                _Barcode = value;
                OnPropertyChanged("Barcode");
            }
        }

        #region IDisposable 成员

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
