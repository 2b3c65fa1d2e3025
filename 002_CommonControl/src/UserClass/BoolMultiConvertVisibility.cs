/*
 * Shows an element only when a named pair of bound flags holds. For "Overproof" both of the first
 * two values must be true. Every other outcome hides the element with Hidden, which keeps its
 * layout space: a missing or unknown parameter, fewer than two values or an exception.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;

namespace CommonControl.UserClass
{
    public class BoolMultiConvertVisibility : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The parameter is compared by its text, so any object whose ToString gives
                // "Overproof" selects that case.
                if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
                {
                    if (values.Count() > 1)
                    {
                        string sPara = parameter.ToString();
                        switch (sPara)
                        {
                            case "Overproof":
                                bool b0 = (bool)values[0];
                                bool b1 = (bool)values[1];
                                // Values past the first two are ignored. A null or non-bool value
                                // in either of the first two positions throws, and the catch hides
                                // the element.
                                if (b0 && b1)
                                {
                                    return Visibility.Visible;
                                }
                                else
                                {
                                    return Visibility.Hidden;
                                }


                            default:
                                return Visibility.Hidden;
                        }

                    }
                    else
                    {
                        return Visibility.Hidden;
                    }
                }
                else
                {
                    return Visibility.Hidden;

                }
            }
            catch (Exception)
            {
                return Visibility.Hidden;
            }


        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
