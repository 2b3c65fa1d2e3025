using ControllerLib.Business.Model;
using RedisService.DeviceItem;
using System.Collections.Generic;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// 人工配料站
    /// </summary>
    public class ManualTank : BaseTank
    {
        /// <summary>
        /// 配料单元
        /// </summary>
        /// <param name="Parameter">配料站信息参数</param>
        /// <param name="TankNo">罐号</param>
        /// <param name="TankControls">罐参数</param>
        /// <param name="redisDbEx">RedisDB服务</param>
        /// <param name="GroupAddress">全局组地址</param>
        /// <param name="SystemState">系统状态</param>
        /// <param name="systemConfig">系统配置参数</param>
        /// <param name="loginUser">当前登录用户信息</param>
        public ManualTank(StationParameter Parameter, int TankNo, TankControl[] TankControls, RedisService.Redis.RedisDatabaseEx redisDbEx, Group GroupAddress, SystemState SystemState, Dictionary<string, string> systemConfig, Dictionary<string, string> loginUser)
            : base(Parameter, TankNo, TankControls, redisDbEx, GroupAddress, SystemState, systemConfig, loginUser)
        {
        }

        /// <summary>
        /// 空皮空跑
        /// </summary>
        /// <param name="TareWeight">输出皮重</param>
        public override void EmptyRunStart(out double TareWeight)
        {
            // The base call is what assigns the out TareWeight. Without it, this override would
            // have to assign the value itself before returning.
            base.EmptyRunStart(out TareWeight);
        }

        /// <summary>
        /// 启动（还有功能）
        /// </summary>
        /// <param name="TareWeight">输出皮重</param>
        public override void Start(out double TareWeight)
        {
            // The base call assigns TareWeight here as well, so this start behaves exactly as
            // BaseTank.
            base.Start(out TareWeight);
        }

        /// <summary>
        /// 启动
        /// </summary>
        /// <param name="obj">参数</param>
        public override void Start(object obj)
        {
            // This passes obj through unchanged; the manual tank adds nothing of its own on start.
            base.Start(obj);
        }

        /// <summary>
        /// 人工配料
        /// </summary>
        /// <param name="obj"></param>
        public override void Manual(object obj)
        {
            // Manual feeding follows BaseTank entirely.
            base.Manual(obj);
        }

        /// <summary>
        /// 投料完成
        /// </summary>
        /// <param name="obj"></param>
        public override void Stop(object obj)
        {
            // Completing the feed follows BaseTank entirely.
            base.Stop(obj);
        }

        /// <summary>
        /// 错误继续
        /// </summary>
        /// <param name="obj"></param>
        public override void ErrorContinue(object obj)
        {
            // Error continue follows BaseTank entirely.
            base.ErrorContinue(obj);
        }

        /// <summary>
        /// 错误卸料
        /// </summary>
        /// <param name="obj"></param>
        public override void ErrorDischarge(object obj)
        {
            // Error discharge follows BaseTank entirely.
            base.ErrorDischarge(obj);
        }

    }
}
