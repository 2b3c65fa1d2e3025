/*
 * Picks an image resource from the application's resources by a bool and an image kind. The
 * converter parameter must be an ImageTypeEnum value. Seven kinds name a pair of resource keys,
 * the first used when the value is true and the second when false, and Title gives one key
 * whatever the flag. Default and ControlLevelShow give null, as do a null value, a missing
 * parameter or any exception.
 */
using System;

namespace CommonControl.UserClass
{
    public class BoolConvertImage : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
                {
                    // The parameter must be a boxed ImageTypeEnum. A plain string such as "AM"
                    // written in markup is not converted and throws here, so the catch returns
                    // null.
                    ImageTypeEnum imgT = (ImageTypeEnum)parameter;
                    if (value == null)
                    {
                        return null;
                    }
                    // The value is unboxed as bool even for Title, which ignores it, so Title
                    // still needs a bool bound to produce its image.
                    bool bb = (bool)value;
                    switch (imgT)
                    {
                        case ImageTypeEnum.Default:
                            return null;

                        case ImageTypeEnum.BarrelType:
                            if (bb)
                            {
                                // TryFindResource returns null instead of throwing when the key is
                                // absent, so a missing resource shows no image. Outside a running
                                // WPF application Application.Current is null; the resulting
                                // exception is caught and gives null.
                                return System.Windows.Application.Current.TryFindResource("Helix");
                            }
                            else
                            {
                                return System.Windows.Application.Current.TryFindResource("pulley");
                            }
                        case ImageTypeEnum.TankLock:
                            if (bb)
                            {
                                return System.Windows.Application.Current.TryFindResource("Unlock");

                            }
                            else
                            {
                                return System.Windows.Application.Current.TryFindResource("_lock");

                            }
                        case ImageTypeEnum.WoBatchScaleAlarm:
                            if (bb)
                            {
                                return System.Windows.Application.Current.TryFindResource("MeterRed");

                            }
                            else
                            {
                                return System.Windows.Application.Current.TryFindResource("Meter");


                            }
                        case ImageTypeEnum.ControlLevelShow:
                            return null;

                        case ImageTypeEnum.AM:
                            if (bb)
                            {
                                return System.Windows.Application.Current.TryFindResource("AUTO");
                            }
                            else
                            {
                                return System.Windows.Application.Current.TryFindResource("MANUAL");
                            }
                        case ImageTypeEnum.FeedMode:
                            if (bb)
                            {
                                return System.Windows.Application.Current.TryFindResource("TankForManualMode");
                            }
                            else
                            {
                                return System.Windows.Application.Current.TryFindResource("TankScrewForManualMode");
                            }
                        case ImageTypeEnum.Platform:
                            if (bb)
                            {
                                return System.Windows.Application.Current.TryFindResource("PlatUp");
                            }
                            else
                            {
                                return System.Windows.Application.Current.TryFindResource("PlatDown");
                            }
                        case ImageTypeEnum.Arrow:
                            if (bb)
                            {
                                return System.Windows.Application.Current.TryFindResource("Arrow9g");
                            }
                            else
                            {
                                return System.Windows.Application.Current.TryFindResource("Arrow9w");
                            }
                        case ImageTypeEnum.Title:
                            // Unlike the other branches, this resource is cast with as, so a
                            // TitleCHS resource that is not a BitmapImage gives null.
                            return System.Windows.Application.Current.TryFindResource("TitleCHS") as System.Windows.Media.Imaging.BitmapImage;

                        // Numbers cast to the enum that match none of the listed kinds land here.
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

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();


        }
    }
}
