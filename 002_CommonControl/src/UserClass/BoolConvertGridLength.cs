/*
 * Maps a bool to a grid row or column size, chosen by the string converter parameter. "ccWoBatchI"
 * sizes to content when true, "ccWoBatchB" takes one star when true, and both shrink to zero
 * pixels when false. Any other parameter, a missing parameter, a null value or a failure gives
 * zero star.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace CommonControl.UserClass
{
    public class BoolConvertGridLength : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
                {
                    if (value == null)
                    {
                        return new GridLength(0, GridUnitType.Star);
                    }
                    // A value that is not a boxed bool throws here and ends in the catch, giving
                    // zero star.
                    bool bb = (bool)value;
                    switch (parameter.ToString())
                    {
                        case "ccWoBatchI":
                            if (bb)
                            {
                                // An Auto length ignores its number, so the 0 here does not limit
                                // the size; the track grows to fit its content.
                                return new GridLength(0, GridUnitType.Auto);
                            }
                            else
                            {
                                return new GridLength(0, GridUnitType.Pixel);
                            }
                        case "ccWoBatchB":
                            if (bb)
                            {
                                // One star takes the space left over, shared in proportion with
                                // any other star tracks in the same grid.
                                return new GridLength(1, GridUnitType.Star);
                            }
                            else
                            {
                                return new GridLength(0, GridUnitType.Pixel);
                            }



                        default:
                            return new GridLength(0, GridUnitType.Star);


                    }
                }
                else
                {
                    return new GridLength(0, GridUnitType.Star);
                }
            }
            catch
            {
                return new GridLength(0, GridUnitType.Star);
            }



        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();


        }
    }
}
