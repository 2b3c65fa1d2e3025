using ControllerLib.Business.Model;
using CommonEnum = ControllerLib.Business.Model.CommonEnum;
using System.Collections.Generic;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// 人工站
    /// </summary>
    public class ManualStation : Stations
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="Number">站号</param>
        /// <param name="Each">站内第几个</param>
        /// <param name="redisDbEx">RedisDB服务</param>
        /// <param name="redisTIEx">RedisTI服务</param>
        /// <param name="deviceService">硬件通道设备服务</param>
        /// <param name="systemConfig">系统配置</param>
        /// <param name="loginUser">当前登录人信息</param>
        /// <param name="redis14">系统参数配置缓存信息</param>
        /// <param name="redis15">批次生产信息缓存信息</param>
        /// <param name="AlarmLanguage">系统提示</param>
        public ManualStation(int Number, int Each, RedisService.Redis.RedisDatabaseEx redisDbEx, RedisService.Redis.RedisDatabaseEx redisTIEx, RedisService.DeviceItem.DeviceService deviceService, Dictionary<string, string> systemConfig, Dictionary<string, string> loginUser, RedisService.Redis.RedisDatabaseEx redis14, RedisService.Redis.RedisDatabaseEx redis15, Dictionary<string, string> AlarmLanguage)
            : base(Number, Each, redisDbEx, redisTIEx, deviceService, systemConfig, loginUser, redis14, redis15, AlarmLanguage)
        {

        }

        /// <summary>
        /// 告诉上料站要上啥料
        /// </summary>
        /// <param name="WorkOrder">工单批次信息</param>
        /// <param name="stationEnum">工位类型</param>
        public override void AddBatch(WorkOrderBatch WorkOrder, CommonEnum.StationEnum stationEnum)
        {
            // This only calls the base, so a manual station queues batches exactly as Stations
            // does. Changing this override affects only manual stations.
            base.AddBatch(WorkOrder, stationEnum);
        }

        /// <summary>
        /// 上完料把这批料从上料队列中删除
        /// </summary>
        /// <param name="WorkOrder">工单批次信息</param>
        /// <param name="stationEnum">工位类型</param>
        public override void RemoveBatch(WorkOrderBatch WorkOrder, CommonEnum.StationEnum stationEnum)
        {
            // This only calls the base, so a finished batch leaves the queue exactly as in
            // Stations. Anything added here runs for manual stations alone.
            base.RemoveBatch(WorkOrder, stationEnum);
        }
    }
}
