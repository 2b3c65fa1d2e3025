namespace RedisService.Redis
{
    /// <summary>
    /// The group treats OK and TimeOut as final and any other value as pending, so a new code must
    /// be added to the completion checks.
    /// </summary>
    public enum OperationEnum
    {
        /// <summary>
        /// 默认（工作站未收到数据）
        /// </summary>
        Default = 0x00,
        /// <summary>
        /// 操作完成（工作站已写入或Redis已更新数据）
        /// </summary>
        OK = 0x01,
        /// <summary>
        /// 操作中（梯形图已收到数据）
        /// </summary>
        Underway = 0x02,
        /// <summary>
        /// 时间戳超过10秒（PLC连接异常）
        /// </summary>
        TimeOut = 0x64
    }
}
