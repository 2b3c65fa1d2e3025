/*
 * Holds one work order's batch counters, formula identity and weighing flags for data binding.
 * Most value properties use backing fields and raise PropertyChanged on every assignment, even
 * when the value is unchanged. The flags, totalWeightEnum and FormulaModels are plain
 * auto-properties that never notify. Dispose releases nothing; it resets the order number, formula
 * fields, batch counters and totalWeightEnum, so the object stays usable afterwards.
 */
using ControllerLib.Business.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ControllerLib.Business.Model
{
    public class WorkOrderBatch : INotifyPropertyChanged, IDisposable
    {

        /// <summary>
        /// Text fields start as empty strings, not null, so bindings and comparisons see "" before
        /// the first assignment.
        /// </summary>
        private string _WorkOrderNo = "";
        private string _FormulaNo = "";
        private string _FormulaName = "";
        private string _LineNo = "";
        private string _BU_Code = "";

        /// <summary>
        /// Batch counters start at zero. No setter checks their range or keeps them consistent with
        /// one another.
        /// </summary>
        private int _FinishBatch;
        private int _Batch;
        private int _CurrentBatch;
        private int _StartBatch;
        private double _EmptyWeight;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks for subscribers first, so raising the event with no listener attached does
        /// nothing.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }
        public string WorkOrderNo
        {
            get { return _WorkOrderNo; }
            set
            {
                // Compares by value, but the notification below is raised even when nothing
                // changed, so listeners refresh on repeated identical sets.
                if (_WorkOrderNo != value)
                {
                    _WorkOrderNo = value;
                }
                this.OnPropertyChanged("WorkOrderNo");
            }
        }
        public int FinishBatch
        {
            get { return this._FinishBatch; }
            set
            {
                if (this._FinishBatch != value)
                {
                    this._FinishBatch = value;

                }
                this.OnPropertyChanged("FinishBatch");
            }
        }
        public int Batch
        {
            get { return this._Batch; }
            set
            {
                if (this._Batch != value)
                {
                    this._Batch = value;

                }
                this.OnPropertyChanged("Batch");
            }
        }
        public int CurrentBatch
        {
            get { return this._CurrentBatch; }
            set
            {
                if (this._CurrentBatch != value)
                {
                    this._CurrentBatch = value;

                }
                this.OnPropertyChanged("CurrentBatch");
            }
        }
        public int StartBatch
        {
            get { return this._StartBatch; }
            set
            {
                if (this._StartBatch != value)
                {
                    this._StartBatch = value;

                }
                this.OnPropertyChanged("StartBatch");
            }
        }
        public string FormulaNo
        {
            get { return _FormulaNo; }
            set
            {
                if (_FormulaNo != value)
                {
                    _FormulaNo = value;
                }
                this.OnPropertyChanged("FormulaNo");
            }
        }
        public string FormulaName
        {
            get { return _FormulaName; }
            set
            {
                if (_FormulaName != value)
                {
                    _FormulaName = value;
                }
                this.OnPropertyChanged("FormulaName");
            }
        }
        public string LineNo
        {
            get { return _LineNo; }
            set
            {
                if (_LineNo != value)
                {
                    _LineNo = value;
                }
                this.OnPropertyChanged("LineNo");
            }
        }
        public string BU_Code
        {
            get { return this._BU_Code; }
            set
            {
                if (this._BU_Code != value)
                {
                    this._BU_Code = value;
                }
                this.OnPropertyChanged("BU_Code");
            }
        }

        public double EmptyWeight
        {
            get { return this._EmptyWeight; }
            set
            {
                // Uses an exact double comparison; notification follows either way.
                if (this._EmptyWeight != value)
                {
                    this._EmptyWeight = value;

                }
                this.OnPropertyChanged("EmptyWeight");
            }
        }



        /// <summary>
        /// These auto-properties raise no PropertyChanged, so bound views do not update when they
        /// change.
        /// </summary>
        public TotalWeightEnum totalWeightEnum { get; set; }
        public bool IsJump { get; set; }
        public bool IsWeighingError { get; set; }
        public bool IsCheckingError { get; set; }


        /// <summary>
        /// Nothing here initialises this list, so it stays null until a caller assigns it, and
        /// Dispose leaves it untouched.
        /// </summary>
        public List<FormulaModel> FormulaModels { get; set; }







        /// <summary>
        /// Resets values rather than releasing anything. StartBatch, LineNo, BU_Code, EmptyWeight,
        /// FormulaModels and the three flags keep their values. Each reset goes through its
        /// property setter, so every field except totalWeightEnum also raises PropertyChanged.
        /// </summary>
        public void Dispose()
        {
            this.WorkOrderNo = "";
            this.totalWeightEnum = TotalWeightEnum.defualt;
            this.Batch = 0;
            this.CurrentBatch = 0;
            this.FinishBatch = 0;
            this.FormulaNo = "";
            this.FormulaName = "";
        }
    }
}
