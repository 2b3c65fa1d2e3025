namespace ControllerLib.Business.Model
{
    namespace CommonEnum
    {
        /// <summary>
        /// 步骤执行情况
        /// </summary>
        public enum ActionSteps
        {
            /// <summary>
            /// 默认值
            /// </summary>
            Default = 0,
            /// <summary>
            /// 首次进行工序---判断
            /// </summary>
            FirstIntoBarrelJudge = 12,
            /// <summary>
            /// 首次进行工序
            /// </summary>
            FirstIntoBarrel = 1,
            /// <summary>
            /// 正在进行进桶工序---判断
            /// </summary>
            IntoBarrelJudge = 13,
            /// <summary>
            /// 正在进行进桶工序
            /// </summary>
            IntoBarrel = 2,
            /// <summary>
            /// 正在上料---判断
            /// </summary>
            ConveyorJudge = 14,
            /// <summary>
            /// 正在上料
            /// </summary>
            Conveyor = 3,
            /// <summary>
            /// 理论上料分配
            /// </summary>
            ScaleUp = 4,
            /// <summary>
            /// 理论下料分配
            /// </summary>
            ScaleDown = 5,
            /// <summary>
            /// 上料停止
            /// </summary>
            ConveyerStop = 6,
            /// <summary>
            /// 移动工序
            /// </summary>
            StationMove = 7,
            /// <summary>
            /// 调试锁定中---判断
            /// </summary>
            DebugLockingJudge = 8,
            /// <summary>
            /// 调试锁定中
            /// </summary>
            DebugLocking = 9,
            /// <summary>
            /// 调试锁定完
            /// </summary>
            DebugLockingComplete = 10,
            /// <summary>
            /// 重量复检---判断
            /// </summary>
            TotalRecheckJudge = 15,
            /// <summary>
            /// 重量复检
            /// </summary>
            DebugTotalRecheck = 16,
            /// <summary>
            /// 重量复检完
            /// </summary>
            TotalRecheckComplete = 17,
            /// <summary>
            /// 总复检进入锁定及是否合格判断 Total_Job_Check
            /// </summary>
            TotalInRecheck = 18,
            /// <summary>
            /// 总复检调试锁定中---判断
            /// </summary>
            TotalCheckDebugLockingJudge = 19,
            /// <summary>
            /// 总复检调试锁定中
            /// </summary>
            TotalCheckDebugLocking = 20,
            /// <summary>
            /// 总复检调试锁定完
            /// </summary>
            TotalCheckDebugLockingComplete = 21,
            /// <summary>
            /// 总称显示
            /// </summary>
            Testing_01_Zero = 11
        }
        /// <summary>
        /// 报警类型
        /// </summary>
        public enum AlarmEnum
        {
            /// <summary>
            /// 无
            /// </summary>
            None=0,
            /// <summary>
            /// 超时
            /// </summary>
            TimeOut=10,
            /// <summary>
            /// 超重
            /// </summary>
            MeasuringSurplus=20,
            /// <summary> 
            /// 现秤重不合格
            /// </summary>
            ScaleWeightChecking=30,
            /// <summary>
            /// 电机过载
            /// </summary>
            MotorOverload=40,
            /// <summary>
            /// 任务异常
            /// </summary>
            Abnormal=50,
            /// <summary>
            /// 数据块稳定超时
            /// </summary>
            StableTimeOut=60,
            /// <summary>
            /// 采料不足
            /// </summary>
            Low_Level=70,
            /// <summary>
            /// 数据块未进行称料
            /// </summary>
            NoMeasurement=90,
            /// <summary>
            /// 其它错误
            /// </summary>
            OtherAlarm=100,

            //小误差报警
            SmallAbnormal=110,
            
            //变频器异常通讯报警 
            FrequencyAbnormalCommunication=120
        }

        /// <summary>
        /// 输入状态
        /// </summary>
        public enum InputStateEnum
        {
            //急停
            Scram = 1,
            //解除报警
            ReleaseAlarm = 2,
            //料斗料位感应器
            HeapSensor = 3,
            //到锁定位置感应器
            LockingSensor = 4,
            //到接料位置感应器
            ShiftingSensor = 5,
            //到位感应器
            InPlaceSensor = 6,
            //升降上行到位回传
            RiseConfirm = 7,
            //升降下行到位回传
            DeclineConfirm = 8,
            //调试位感应器到位
            DebugLockingSensor = 9,
            //调试位感应器通过
            DebugPassConfirm = 10,
            //检测升降气缸上行到位
            CheckRiseConfirm = 11,
            //上料电机过载
            ConveyerMotorOverload = 12,
            //输送电机过载
            RollerMotorOverload_1 = 13,
            /// <summary>
            /// Input 14 is the second conveyor motor overload signal, paired with 13.
            /// </summary>
            RollerMotorOverload_2 = 14,
            //检测升降气缸下行到位
            CheckDeclineConfirm = 15,
            //出料桶料位到位感应器
            OutputBarrelHeapSensor = 16,
            //调试桶是否到达料位
            DebugHeapSensor = 17,

            //断路电源
            PowerFailure = 18,
            //小误差Confirm
            SmallWeightConfirm=19,

            //总重量复检 总重置复检位置检测传感器
            PrintBarcode = 20,

            #region 2021.1.12  纯干粉版本
            //解除误差感应
            RemoveAlarm = 21,
            /// <summary>
            /// These input values (21 and 22) follow the earlier inputs without gaps. Existing
            /// numbers must stay fixed because they identify hardware inputs.
            /// </summary>
            UnderPressure = 22
            #endregion
        }

        /// <summary>
        /// 输出状态
        /// </summary>
        public enum OutputStateEnum
        {
            //加料机
            PrecipitronRun = 1,
            //上料电机转动
            ConveyerRun = 2,
            //输送电机转动 1
            RollerRun_1 = 3,
            //输送电机转动 2
            RollerRun_2 = 4,
            //升降伸出回
            UpDown = 5,
            //加料门
            PrecipitronValve = 6,
            //反吹加料门
            PrecipitronBackValveRun = 7,
            //表盘料桶锁门
            LockingValve = 8,
            //调试料桶锁门
            DebugLockingValve = 9,
            //接料口开关阀
            ConveyerValve = 10,
            //警示灯
            CautionLight = 11,
            //警铃指示
            WarningIndicator = 12,
            /// <summary>
            /// Outputs 13 to 17 drive the total-check locking valves, the check lift, the
            /// weight-confirm indicator and pause. Their numbers identify hardware outputs and must
            /// not be renumbered.
            /// </summary>
            TotalCheckIntoLockingValve = 13,
            TotalCheckLockingValve = 14,
            CheckUpDown = 15,
            WeightConfirmIndicate = 16,
            Pause = 17,

            //地面桶到位 
            BucketDetection = 103
        }

        /// <summary>
        /// 批次状态参数枚举
        /// </summary>
        public enum PropertyParameterEnum
        {
            /// <summary>
            /// 自动生产启动
            /// </summary>
            Running = 1,
            /// <summary>
            /// 配料模式
            /// </summary>
            AM = 2,
            /// <summary>
            /// 手动空转
            /// </summary>
            EmptyRun = 3,
            /// <summary>
            /// 称料稳定时间
            /// </summary>
            MeteringStabilityTime = 101,
            /// <summary>
            /// 斗秤量程上限
            /// </summary>
            BucketCeiling = 102,
            /// <summary>
            /// 斗秤量程下限
            /// </summary>
            BucketFloor = 103,
            /// <summary>
            /// 斗秤零点
            /// </summary>
            Zero = 104,
            /// <summary>
            /// 斗秤容差上限
            /// </summary>
            ScaleToleranceCeiling = 105,
            /// <summary>
            /// 斗秤容差下限
            /// </summary>
            ScaleToleranceFloor = 106
        }
        /// <summary>
        /// 工位枚举
        /// </summary>
        public enum StationEnum
        {
            /// <summary>
            /// 空
            /// </summary>
            Empty,
            /// <summary>
            /// 不是称料站
            /// </summary>
            NotMeasuringTank,
            /// <summary>
            /// 称料站
            /// </summary>
            MeasuringTank
        }


        /// <summary>
        /// 站位更替方式
        /// </summary>
        public enum TankChangeTypeEnum
        {
            /// <summary>
            /// 库存补料口替换
            /// </summary>
            Stock,  
            /// <summary>
            /// 原料桶替换
            /// </summary>
            Material
        }

        /// <summary>
        /// 检验传送带工序 
        /// </summary>
        public enum CheckConveyorEnum
        {
            /// <summary>
            /// Conveyor is 0, so a default-initialised value of this type reads as Conveyor.
            /// FirstIntoBarrel and IntoBarrel follow as 1 and 2.
            /// </summary>
            Conveyor=0,
            /// <summary>
            /// 首次进行工序
            /// </summary>
            FirstIntoBarrel,
            /// <summary>
            /// 正在进行进桶工序
            /// </summary>
            IntoBarrel,
        }
        /// <summary>
        /// 出料桶升降状态
        /// </summary>
        public enum DownConvery
        {
            /// <summary>
            /// These values are the states of the outlet-barrel lift sequence. Their numeric values
            /// are what get compared and stored, so changing them alters the meaning of existing
            /// state.
            /// </summary>
            Default = 0,
            Down = 1,
            DownComplete = 2,
            SaveEndStationComplete=3,
            MoveComplete=4,
            HandshakeStart=5,
            HandshakeComplete=6
            
        }
    }
}
