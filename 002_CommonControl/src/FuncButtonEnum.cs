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
        AM = 3

    }
}
