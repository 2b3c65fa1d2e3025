/*
 * Numbers the image kinds that BoolConvertImage takes as its converter parameter to pick
 * resources.
 */
namespace CommonControl
{
    public enum ImageTypeEnum
    {
        Default = 0,
        BarrelType = 1,
        TankLock = 2,
        WoBatchScaleAlarm = 3,
        ControlLevelShow = 4,
        AM = 5,
        FeedMode = 6,
        Platform = 7,
        Arrow = 8,
        Title = 9
    }
}
