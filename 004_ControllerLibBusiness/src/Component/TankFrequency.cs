/*
 * Holds adjustable numeric settings and raises PropertyChanged on every assignment, including one
 * that writes the unchanged value. It has four integers with defaults 5, 55, 10 and 5, and a
 * double that starts at 0. The setters accept any value, and no check relates MinFrequency to
 * MaxFrequency or limits the interval or length.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace ControllerLib.Business.Component
{
    public class TankFrequency: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers this does nothing; otherwise it passes this object and the literal
        /// property name.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 最小频闪数量
        /// </summary>
        private int _MinFrequency = 5;
        public int MinFrequency { get { return _MinFrequency; } set { if (_MinFrequency != value) { _MinFrequency = value; ;}; OnPropertyChanged("MinFrequency"); } }

        /// <summary>
        /// 最大频闪数量
        /// </summary>
        private int _MaxFrequency = 55;
        /// <summary>
        /// Stays 55 until assigned; it can be set below MinFrequency because neither setter
        /// compares the two.
        /// </summary>
        public int MaxFrequency { get { return _MaxFrequency; } set { if (_MaxFrequency != value) { _MaxFrequency = value; ;}; OnPropertyChanged("MaxFrequency"); } }

        /// <summary>
        /// 频闪间隔数量
        /// </summary>
        private int _FrequencyInterval = 10;
        public int FrequencyInterval { get { return _FrequencyInterval; } set { if (_FrequencyInterval != value) { _FrequencyInterval = value; ;}; OnPropertyChanged("FrequencyInterval"); } }

        /// <summary>
        /// 频闪切换数量
        /// </summary>
        private int _FrequencyLength = 5;
        public int FrequencyLength { get { return _FrequencyLength; } set { if (_FrequencyLength != value) { _FrequencyLength = value; ;}; OnPropertyChanged("FrequencyLength"); } }

        /// <summary>
        /// 复位重量
        /// </summary>
        private double _ClearWeight;
        /// <summary>
        /// The setter uses an exact double comparison, so any bit difference counts as a change,
        /// though the event fires either way.
        /// </summary>
        public double ClearWeight { get { return _ClearWeight; } set { if (_ClearWeight != value) { _ClearWeight = value; ;}; OnPropertyChanged("ClearWeight"); } }

    }
}
