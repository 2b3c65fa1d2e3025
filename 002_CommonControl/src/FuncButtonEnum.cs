using System.Windows;

namespace CommonControl
{
    /// <summary>
    /// Members have explicit numbers, so adding a member never shifts existing values.
    /// </summary>
    public enum FuncButtonEnum
    {
        Reset = 0,
        ZhongZhi = 1,
        ChaDan = 2,
        AM = 3,

        // The names 003 uses for the same buttons: the order cut, the jump, the auto/manual
        // (exception) button, and the test bench's reset and mode buttons.
        Order = ZhongZhi,
        Jump = ChaDan,
        Exception = AM,
        CLEAN = Reset,
        UNIT = AM
    }
}
