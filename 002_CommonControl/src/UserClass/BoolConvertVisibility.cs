/*
 * Maps a bool to a Visibility chosen by the string converter parameter. Most parameters show the
 * element when true and collapse it when false, while "ccTankBarrelType" does the reverse. The two
 * schedule parameters switch between Visible and Hidden instead. A missing or unknown parameter, a
 * null value or a non-bool value collapses the element.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace CommonControl.UserClass
{
    public class BoolConvertVisibility : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
                {
                    if (value == null)
                    {
                        return Visibility.Collapsed;
                    }
                    // A value that is not a bool throws here, and the catch collapses the element.
                    bool bb = (bool)value;
                    switch (parameter.ToString())
                    {
                        case "ccWoBatch":
                            if (bb)
                            {
                                return Visibility.Visible;
                            }
                            else
                            {
                                // goto default sends the false case to the shared Collapsed
                                // result, so changing the default also changes these branches.
                                goto default;
                            }
                        // Inverted: true collapses and false shows, so the element appears only
                        // while the flag is off.
                        case "ccTankBarrelType":
                            if (bb)
                            {
                                goto default;
                            }
                            else
                            {
                                return Visibility.Visible;
                            }
                        case "ccWoBatchScaleImage":
                            if (bb)
                            {
                                return Visibility.Visible;
                            }
                            else
                            {
                                goto default;
                            }
                        case "ccControlLevelShow":
                            if (bb)
                            {
                                return Visibility.Visible;
                            }
                            else
                            {
                                goto default;
                            }
                        // Hidden, unlike Collapsed, keeps the element's layout space, so the
                        // surrounding layout does not shift when it toggles.
                        case "ccWoScheduleT":
                            if (bb)
                            {
                                return Visibility.Visible;
                            }
                            else
                            {
                                return Visibility.Hidden;
                            }
                        // The opposite of "ccWoScheduleT": two elements bound to the same flag
                        // with these two parameters are always one visible and one hidden.
                        case "ccWoSchedule":
                            if (bb)
                            {
                                return Visibility.Hidden;
                            }
                            else
                            {
                                return Visibility.Visible;
                            }



                        default:
                            return Visibility.Collapsed;




                    }
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            catch
            {
                return Visibility.Collapsed;
            }



        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();


        }
    }
}
