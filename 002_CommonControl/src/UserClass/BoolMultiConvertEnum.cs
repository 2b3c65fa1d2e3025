/*
 * Derives a run state from six bound flags and raises ccRunStateChange with it each time the
 * binding converts. The flags are tested in priority order and the first true one decides. The
 * converter parameter is not read.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace CommonControl.UserClass
{
    public class BoolMultiConvertEnum : System.Windows.Data.IMultiValueConverter
    {
        public delegate void OnClickEventArgs(SRunEnum sRun);
        /// <summary>
        /// Raised from inside Convert whenever the multi-binding re-evaluates, on the thread doing
        /// that update, even when the state has not changed.
        /// </summary>
        public event OnClickEventArgs ccRunStateChange;
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Six flags are read, so two to five values throw and give Error without raising
                // the event; a null array also ends in Error.
                if (values.Count() > 1)
                {
                    bool b0 = (bool)values[0];
                    bool b1 = (bool)values[1];
                    bool b2 = (bool)values[2];
                    bool b3 = (bool)values[3];
                    bool b4 = (bool)values[4];
                    bool b5 = (bool)values[5];
                    SRunEnum rr = SRunEnum.Error;
                    // Priority: [4] or [5] give Error, then [3] Pause, [2] Running, [1] Ready and
                    // [0] Auto, and all false gives Manual. Example: [1] and [2] true gives
                    // Running.
                    if (b5 || b4)
                    {
                        rr = SRunEnum.Error;
                    }
                    else if (b3)
                    {
                        rr = SRunEnum.Pause;
                    }
                    else if (b2)
                    {
                        rr = SRunEnum.Running;
                    }
                    else if (b1)
                    {
                        rr = SRunEnum.Ready;
                    }
                    else if (b0)
                    {
                        rr = SRunEnum.Auto;
                    }
                    else
                    {
                        rr = SRunEnum.Manual;
                    }
                    if (ccRunStateChange != null)
                    {
                        ccRunStateChange(rr);
                    }
                    return rr;
                }

                else
                {
                    return SRunEnum.Error;
                }
            }
            catch (Exception)
            {
                return SRunEnum.Error;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
