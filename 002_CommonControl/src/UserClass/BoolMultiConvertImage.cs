/*
 * Chooses one of two bound images by a bound flag: [0] true gives [1] and false gives [2]. The
 * parameter is ignored. Fewer than three values, a non-bool flag or an image that is not a
 * BitmapSource gives null.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CommonControl.UserClass
{
    public class BoolMultiConvertImage : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (values == null || values.Count() < 3)
                {
                    return null;
                }
                bool a0 = (bool)values[0];
                BitmapSource a1 = null;
                BitmapSource a2 = null;
                // Null entries pass through as null. A value of any other type throws in the cast,
                // and the catch returns null.
                if (values[1] != null)
                {
                    a1 = (BitmapSource)values[1];
                }
                if (values[2] != null)
                {
                    a2 = (BitmapSource)values[2];
                }

                if (a0)
                {
                    return a1;
                }
                else
                {
                    return a2;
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
