/*
 * Produces a number from two bound values for the "ccWorkOrderNo" parameter. Plain digit text in
 * the second value gives its number and anything else gives 60, and a true first value doubles it.
 * Other parameters, too few values and any exception give null.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Text.RegularExpressions;

namespace CommonControl.UserClass
{
    public class AttributeValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
                {
                    // Both positions are read below, so fewer than two values yields null before
                    // any cast.
                    if (values == null || values.Count() <= 1)
                    {
                        return null;
                    }
                    string sPara = parameter.ToString();
                    switch (sPara)
                    {
                        case "ccWorkOrderNo":
                            // A first value that is not a boxed bool throws here and ends in the
                            // catch, giving null.
                            bool multi = (bool)values[0];
                            double doubel = 60;
                            // Only unsigned whole numbers pass: "45" gives 45, while "12.5", "-5"
                            // or "abc" keep 60; a null second value counts as "60".
                            Regex regex = new Regex("^[0-9]+$");
                            string str = values[1] == null ? "60" : values[1].ToString();
                            if (regex.Match(str.Trim()).Success)
                            {
                                doubel = double.Parse(str);

                            }
                            // Example: "45" with the flag true returns 90.0, and with it false
                            // returns 45.0.
                            if (multi)
                            {

                                return (doubel * 2);
                            }
                            else
                            {
                                return (doubel);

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
            catch (Exception)
            {

                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();


        }
    }
}
