/*
 * Builds display text from bound flags and strings, following the string converter parameter. Each
 * case reads values by position, flags first and strings after, and returns one of the strings or
 * a joined form of them. A missing parameter, fewer than two values or an unknown parameter gives
 * an empty string, while an exception gives null.
 */
using System;
using System.Linq;

namespace CommonControl.UserClass
{
    public class BoolMultiConvertString : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
                {
                    // The cases read up to twelve positions. An array shorter than a case needs
                    // throws in the indexer and ends in the catch, which returns null rather than
                    // an empty string.
                    if (values.Count() > 1)
                    {
                        string sPara = parameter.ToString();
                        switch (sPara)
                        {
                            // Layout: [0] flag, [1] text returned when false, [2] text returned
                            // when true.
                            case "ccWoBatch":
                                bool b0 = (bool)values[0];
                                // The string casts accept null, so a null entry is returned as
                                // null. A non-string value such as a number throws and also gives
                                // null.
                                string s1 = (string)values[1];
                                string s2 = (string)values[2];
                                if (b0)
                                {
                                    return s2;
                                }
                                else
                                {
                                    return s1;
                                }
                            // Layout: [0] flag, then three strings. Example: true with "A", "B",
                            // "C" gives "A/B/C", and false gives "A" alone. A null part becomes
                            // empty in the join, as in "A//C".
                            case "ccWoBatchBT":
                                bool b1 = (bool)values[0];
                                string s11 = (string)values[1];
                                string s12 = (string)values[2];
                                string s13 = (string)values[3];
                                if (b1)
                                {
                                    return s11 + "/" + s12 + "/" + s13;
                                }
                                else
                                {
                                    return s11;
                                }
                            // Layout: six flags at [0] to [5], then six strings at [6] to [11].
                            case "ccSRun":
                                bool bEnumAuto = (bool)values[0];
                                bool bEnumManual = (bool)values[1];
                                bool bEnumReady = (bool)values[2];
                                bool bEnumRunning = (bool)values[3];
                                bool bEnumPause = (bool)values[4];
                                bool bEnumError = (bool)values[5];
                                string sEnumAuto = (string)values[6];
                                string sEnumManual = (string)values[7];
                                string sEnumReady = (string)values[8];
                                string sEnumRunning = (string)values[9];
                                string sEnumPause = (string)values[10];
                                string sEnumError = (string)values[11];
                                // The flags are tested as [5] or [4] first, then [3], [2], [1] and
                                // [0], and the first true one picks the string. With all flags
                                // false the result is the string at [7].
                                if (bEnumError || bEnumPause)
                                {
                                    return sEnumError;
                                }
                                else if (bEnumRunning)
                                {
                                    return sEnumPause;
                                }
                                else if (bEnumReady)
                                {
                                    return sEnumRunning;
                                }
                                else if (bEnumManual)
                                {
                                    return sEnumReady;
                                }
                                else if (bEnumAuto)
                                {
                                    return sEnumAuto;
                                }
                                else
                                {
                                    return sEnumManual;
                                }

                            default:
                                return "";
                        }

                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";

                }
            }
            catch (Exception)
            {

                return null;
            }


        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
