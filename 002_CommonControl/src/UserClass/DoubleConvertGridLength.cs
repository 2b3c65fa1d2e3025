/*
 * Turns a bound double into a grid row or column size, chosen by the string parameter. Two
 * parameters give fixed pixels and two give a star share. Unknown or missing parameters, a null
 * value and any exception give zero star.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace CommonControl.UserClass
{
    public class DoubleConvertGridLength : System.Windows.Data.IValueConverter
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
                    // Only a boxed double unboxes here, so an int or a string throws. The
                    // GridLength constructor also throws on a negative, NaN or infinite length,
                    // and every such case ends in zero star.
                    double doubel = (double)value;
                    switch (parameter.ToString())
                    {
                        case "ccTankRowLineWidth":
                        case "ccWoBatch":
                            return new GridLength(doubel, GridUnitType.Pixel);

                        // Example: 2.0 gives 2*, which takes twice the share of a 1* track in the
                        // same grid.
                        case "ccTankContent":
                            return new GridLength(doubel, GridUnitType.Star);

                        case "ccWoBatchContent":
                            return new GridLength(doubel, GridUnitType.Star);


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
