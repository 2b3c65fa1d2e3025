namespace ControllerLib.Business.Component
{
    /// <summary>
    /// These are process-wide flags, so every reader and writer shares one copy, and each starts
    /// false until something sets it. They are plain auto-properties: a write only stores the
    /// value, with no locking and no change notification, so consumers must poll to see a new
    /// state.
    /// </summary>
    public static class InputState
    {
        /// <summary>
        /// 急停
        /// </summary>
        public static bool Scram { get; set; }
        /// <summary>
        /// 解除声光报警
        /// </summary>
        public static bool ReleaseAlarm { get; set; }
        /// <summary>
        /// 料堆底料传感器信号
        /// </summary>
        public static bool HeapSensor { get; set; }
        
        /// <summary>
        /// 出料口锁定传感器信号
        /// </summary>
        public static bool LockingSensor { get; set; }
        
        /// <summary>
        /// 出码斗位置传感器信号
        /// </summary>
        public static bool ShiftingSensor { get; set; }
        
        /// <summary>
        /// 小车在位传感器信号
        /// </summary>
        public static bool InPlaceSensor { get; set; }
        
        /// <summary>
        /// 上升到位信号
        /// </summary>
        public static bool RiseConfirm { get; set; }
        
        /// <summary>
        /// 下降到位信号
        /// </summary>
        public static bool DeclineConfirm { get; set; }
        /// <summary>
        /// 调试出料口锁定传感器
        /// </summary>
        public static bool DebugLockingSensor { get; set; }
        /// <summary>
        /// 调试允许号通过
        /// </summary>
        public static bool DebugPassConfirm { get; set; }
        /// <summary>
        /// 检测码斗上升到位信号
        /// </summary>
        public static bool CheckRiseConfirm { get; set; }
        /// <summary>
        /// 检测码斗下降到位信号
        /// </summary>
        public static bool CheckDeclineConfirm { get; set; }
        
        /// <summary>
        /// 传送机电机过载信号
        /// </summary>
        public static bool ConveyerMotorOverload { get; set; }
        
        /// <summary>
        /// 辊道1电机使能 无用
        /// </summary>
        public static bool RollerMotorOverload_1 { get; set; }
        
        /// <summary>
        /// 辊道2电机使能 无用
        /// </summary>
        public static bool RollerMotorOverload_2 { get; set; }

        /// <summary>
        /// 输出装置料堆底料传感器
        /// </summary>
        public static bool OutputBarrelHeapSensor { get; set; }

        /// <summary>
        /// 调试料堆底料传感器信号
        /// </summary>
        public static bool DebugHeapSensor { get; set; }

        /// <summary>
        /// 小包重传感器
        /// </summary>
        public static bool SmallWeightConfirm { get; set; }

        /// <summary>
        /// 条码打印在位传感器
        /// </summary>
        public static bool PrintBarcode { get; set; }

        /// <summary>
        /// 打印机异常报警
        /// </summary>
        public static bool RemoveAlarm { get; set; }
        /// <summary>
        /// 待别压力需达到的压力值[答录条码机异常]
        /// </summary>
        public static bool UnderPressure { get; set; }
    }
}
