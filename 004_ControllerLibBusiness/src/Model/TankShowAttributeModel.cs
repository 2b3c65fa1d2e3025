/*
 * Holds the displayed state of one internal tank: tank number, material code, stock, a bucket lock
 * signal and a low-level flag. Each setter stores a differing value and then raises
 * PropertyChanged with its name on every assignment, so re-assigning the same value still
 * refreshes bound views. No other events are raised, and no property is derived from another.
 */
using System.ComponentModel;

namespace ControllerLib.Business.Model
{
    /// <summary>
    /// 内部料仓工作状态
    /// </summary>
    public class TankShowAttributeModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private int _TankNo;


        #region TankNo
        public int TankNo
        {
            get
            {
                return _TankNo;
            }
            set
            {
                if (_TankNo != value)
                {
                    _TankNo = value;
                }
                OnPropertyChanged("TankNo");
            }
        }
        #endregion
        /// <summary>
        /// The material code starts as an empty string, not null, so a display shows a blank before
        /// the first assignment.
        /// </summary>
        private string _MaterialNo = "";
        /// <summary>
        /// 料石代码
        /// </summary>
        public string MaterialNo
        {
            get
            {
                return _MaterialNo;
            }
            set
            {
                if (_MaterialNo != value)
                {
                    _MaterialNo = value;
                }
                OnPropertyChanged("MaterialNo");
            }
        }

        /// <summary>
        /// Stock is a decimal, so kilogram values keep exact decimal digits. For example, 12.35
        /// plus 0.1 gives exactly 12.45, with no binary rounding.
        /// </summary>
        private decimal _Stock;
        /// <summary>
        /// 库存 - KG
        /// </summary>
        public decimal Stock
        {
            get
            {
                return _Stock;
            }
            set
            {
                if (_Stock != value)
                {
                    _Stock = value;
                }
                OnPropertyChanged("Stock");
            }
        }

        private bool _BucketNoLock;
        /// <summary>
        /// 料斗锁定信号
        /// </summary>
        public bool BucketNoLock
        {
            get
            {
                return _BucketNoLock;
            }
            set
            {
                if (_BucketNoLock != value)
                {
                    _BucketNoLock = value;
                }
                OnPropertyChanged("BucketNoLock");
            }
        }
        private bool _LowLevel;
        /// <summary>
        /// 低位
        /// </summary>
        public bool LowLevel
        {
            get
            {
                return _LowLevel;

            }
            set
            {
                if (_LowLevel != value)
                {
                    // LowLevel starts false and is only changed when a caller assigns it.
                    _LowLevel = value;
                }
                OnPropertyChanged("LowLevel");
            }
        }
    }
}
