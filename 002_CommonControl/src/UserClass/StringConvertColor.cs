/*
 * Maps a status code to a solid brush by the value's text. Codes "1", "2" and "100" give fixed RGB
 * colours, while "3", any other code or null give white. A new brush is made on every call.
 */
using System;
using System.Text;

namespace CommonControl.UserClass
{
    public class StringConvertColor : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Convert is implemented explicitly, so it is reachable only through the IValueConverter
        /// interface, which is how bindings call it.
        /// </summary>
        object System.Windows.Data.IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            }
            // Matching is on exact text, so a boxed int 1 matches "1", but "01" or " 1" falls
            // through to white.
            switch (value.ToString())
            {
                case "1":
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)230, (byte)146, (byte)4));
                case "2":
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)18, (byte)250, (byte)177));
                case "3":
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                case "100":
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)43, (byte)52, (byte)61));
                default:
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);


            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
