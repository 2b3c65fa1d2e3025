/*
 * Lists the transport a driver uses: TCP (0), UDP (1) or Serial (2).
 */
namespace DeviceServiceEx.Model
{
    /// <summary>
    /// 设备驱动器类型
    /// </summary>
    public enum DeviceDriverTypeEnum
    {
        TCP ,

        UDP ,

        Serial ,
    }
}
