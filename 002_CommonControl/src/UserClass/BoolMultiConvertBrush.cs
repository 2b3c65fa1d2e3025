/*
 * Chooses a brush from a set of bound flags and brushes, following the string converter parameter.
 * Each case reads a fixed layout of values by position and returns one of the supplied brushes or
 * null. The two run-state cases check their flags in a fixed priority, so the first true flag
 * wins. A missing parameter, fewer than two values, an unknown parameter or any exception gives
 * null.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace CommonControl.UserClass
{
    public class BoolMultiConvertBrush : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
                {
                    // Each case reads more positions than this check requires. A shorter array
                    // throws IndexOutOfRangeException and the catch returns null, and a null array
                    // throws in Count with the same result.
                    if (values.Count() > 1)
                    {
                        string sPara = parameter.ToString();
                        switch (sPara)
                        {
                            // Layout: [0] flag, [1] flag, [2] brush, [3] brush, [4] flag. The
                            // brush positions may hold null, since casting null to a reference
                            // type succeeds.
                            case "ccTank":
                                bool b0 = (bool)values[0];
                                bool b1 = (bool)values[1];
                                Brush br1 = (Brush)values[2];
                                Brush br2 = (Brush)values[3];
                                bool b2 = (bool)values[4];
                                // When [1] is true, [4] alone decides between brush [3] and null,
                                // and [0] plays no part; otherwise [0] decides between brush [2]
                                // and null. Example: false, true, A, B, false gives null.
                                if (b1)
                                {
                                    if (b2)
                                    {
                                        return br2;
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                }
                                else
                                {
                                    if (b0)
                                    {
                                        return br1;
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                }
                            // Layout: [0] flag, [1] brush returned when true, [2] brush returned
                            // when false.
                            case "ccWoBatchBatch":
                                bool bb00 = (bool)values[0];
                                Brush br21 = (Brush)values[1];
                                Brush br22 = (Brush)values[2];
                                if (bb00)
                                {
                                    return br21;
                                }
                                else
                                {
                                    return br22;
                                }
                            // Layout: seven flags at [0] to [6], then six brushes at [7] to [12].
                            case "ccSRunBackground":
                                bool bb0 = (bool)values[0];
                                bool bb1 = (bool)values[1];
                                bool bb2 = (bool)values[2];
                                bool bb3 = (bool)values[3];
                                bool bb4 = (bool)values[4];
                                bool bb5 = (bool)values[5];
                                bool bb6 = (bool)values[6];
                                Brush br31 = (Brush)values[7];
                                Brush br32 = (Brush)values[8];
                                Brush br33 = (Brush)values[9];
                                Brush br34 = (Brush)values[10];
                                Brush br35 = (Brush)values[11];
                                Brush br36 = (Brush)values[12];
                                // Flag [6] gates the rest: when it is false, brush [12] is
                                // returned whatever the other flags hold. When it is true, [5] or
                                // [4] wins first, then [3], [2] and [1], and with all of them
                                // false brush [7] is returned. Example: [6], [3] and [2] true,
                                // others false, gives brush [10].
                                if (bb6)
                                {
                                    if (bb5 || bb4)
                                    {
                                        return br35;
                                    }
                                    else if (bb3)
                                    {
                                        return br34;
                                    }
                                    else if (bb2)
                                    {
                                        return br33;
                                    }
                                    else if (bb1)
                                    {
                                        return br32;
                                    }
                                    else
                                    {
                                        return br31;
                                    }
                                }
                                else
                                {
                                    return br36;
                                }
                            // Layout: six flags at [0] to [5], then five brushes at [6] to [10].
                            // The priority matches the background case but has no gate flag.
                            case "ccSRunForeground":
                                bool bb11 = (bool)values[0];
                                bool bb12 = (bool)values[1];
                                bool bb13 = (bool)values[2];
                                bool bb14 = (bool)values[3];
                                bool bb15 = (bool)values[4];
                                bool bb16 = (bool)values[5];
                                Brush br311 = (Brush)values[6];
                                Brush br312 = (Brush)values[7];
                                Brush br313 = (Brush)values[8];
                                Brush br314 = (Brush)values[9];
                                Brush br315 = (Brush)values[10];
                                // Example: [3] true with [4] and [5] false gives brush [9]; with
                                // all flags false the result is brush [6].
                                if (bb16 || bb15)
                                {
                                    return br315;
                                }
                                else if (bb14)
                                {
                                    return br314;
                                }
                                else if (bb13)
                                {
                                    return br313;
                                }
                                else if (bb12)
                                {
                                    return br312;
                                }
                                else
                                {
                                    return br311;
                                }

                            default:
                                return null;
                        }

                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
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
