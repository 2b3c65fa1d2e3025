/*
 * Names the PLC models with values 1 to 3, so 0 names none.
 */
namespace DeviceServiceEx.Model
{
    /// <summary>
    /// PLC类型
    /// </summary>
    public enum PLCModelEnum 
    {
        Fatek = 1,
        Mitsubishi_Fx3u = 2,
        Mitsubishi_Q = 3
    }
}
