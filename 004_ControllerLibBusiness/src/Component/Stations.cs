/*
 * Sets up a batching plant's coordinator: it reads system configuration flags, opens data-access
 * objects, builds one TankControl per tank and one Station with its StationParameter per scale,
 * and binds handshakes and Redis groups that it looks up by name in deviceService.Groups.
 * SystemState, OutputState, WriteOutputState and the TankControls array are created once and
 * passed to every Station and StationsAction, so all of them work on the same state objects.
 * Events from tanks, stations, handshakes, groups, timers and calibration are routed to handlers
 * on this class. Four worker threads are started near the end, before the StationsAction objects
 * and the optional barcode scanner are assigned. Any exception is logged and swallowed, so members
 * after the failing step keep their default values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RedisService.Redis;
using RedisService.DeviceItem;
using Common;
using FormSystem.dbHelper;
using Group = RedisService.DeviceItem.Group;
using ControllerLib.Business.Function;
using ControllerLib.Business.Model;
using ControllerDAL;
using System.Threading;
using ControllerModel;
using System.Text.RegularExpressions;
using ControllerLib.Business.Convert;
using System.Windows;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// 配料站管理
    /// </summary>
    public partial class Stations
    {
        #region 交互属性
        /// <summary>
        /// 进桶组(底层)
        /// <para>首次某桶进桶,该桶允许上料,是否首次用首次拷贝进桶(拷贝是为了不重复油罐,不同油罐加料后排出的顺序不一致)(未用)</para>
        /// <para>完成状态,该状态下判断哪个桶允许上料和没有物料休眠的流程,是 “进桶” 和 “首次进桶” 流程的最后步骤.</para>
        /// </summary>
        private PcHandShake IntoBarrelHandShake;
        /// <summary>
        /// 首次进桶组(底层)
        /// <para>该组组合元素有人工控制进桶和自动系统进桶,当控制第一次进桶（个别气动阀可能排气难）先用该组,进桶后,可判断是否在允许工作时间段范围（启动该组直接开进桶）.</para>
        /// </summary>
        private PcHandShake FirstIntoBarrelHandShake;
        /// <summary>
        /// 送料机，由PC控制物料要加入不进行称量的控件（上料时候先自动运行片刻，称量前结束上料）
        /// </summary>
        private PcHandShake ConveyorHandShake;
        /// <summary>
        /// 由运行中的状态变为停止时才执行,应用:配方工序用工序配方流动(暂停配方),工序联动,工序转换时都会启动该交握执行一次后自动结束 
        /// </summary>
        private PcHandShake RestartHandShake;
        /// <summary>
        /// 配方暂停组
        /// </summary>
        private RedisGroup GroupPause;
        /// <summary>
        /// 去皮组
        /// </summary>
        private RedisGroup GroupZero;
        /// <summary>
        /// 取消去皮组
        /// </summary>
        private RedisGroup GroupCancelZero;
        /// <summary>
        /// 总检去皮组
        /// </summary>
        private RedisGroup GroupTotalCheckZero;
        /// <summary>
        /// 总检取消去皮组
        /// </summary>
        private RedisGroup GroupTotalCheckCancelZero;
        /// <summary>
        /// 系统复位组
        /// </summary>
        private RedisGroup GroupReset;
        /// <summary>
        /// 运行
        /// </summary>
        private RedisGroup GroupRunning;
        /// <summary>
        /// 停止运行
        /// </summary>
        private RedisGroup GroupStopRunning;
        /// <summary>
        /// 标定组
        /// </summary>
        private RedisGroup GroupAM;

        /// <summary>
        /// Timer built with 2500 in the constructor; when it elapses, ZeroTime_TimeElapsedComplete
        /// runs.
        /// </summary>
        private DuFunction ZeroTime;

        /// <summary>
        /// Timer built with 2500 for the total-check tare sequence; when it elapses,
        /// ZeroTotalCheckTime_TimeElapsedComplete runs.
        /// </summary>
        private DuFunction ZeroTotalCheckTime;

        /// <summary>
        /// Timer built with 1000; when it elapses, DebugLockingTime_TimeElapsedComplete runs.
        /// </summary>
        private DuFunction DebugLockingTime;

        /// <summary>
        /// Timer built with 1000 for the total-check station; when it elapses,
        /// TotalCheckDebugLockingTime_TimeElapsedComplete runs.
        /// </summary>
        private DuFunction TotalCheckDebugLockingTime;
        #endregion

        #region 交互数据
        /// <summary>
        /// 输入状态数组
        /// </summary>
        private Group GInputStates;
        /// <summary>
        /// 输出状态数组
        /// </summary>
        private Group GOutputStates;
        /// <summary>
        /// 系统报警状态
        /// </summary>
        private Group GAlarms;
        /// <summary>
        /// PC报警状态
        /// </summary>
        private Group GPCAlarms;
        /// <summary>
        /// 物理信号 参照表44
        /// </summary>
        private Group GPropertyParameters;
        /// <summary>
        /// 扫描条形码成功
        /// </summary>
        private Group GScanBarcodes;
        #endregion
        /// <summary>
        /// 鼓风机队列(暂无)
        /// </summary>
        private List<RedisService.DeviceItem.Group> GroupSetBuckets;
        /// <summary>
        /// 配料站队列(暂无)
        /// </summary>
        private List<RedisService.DeviceItem.Group> GroupSetStations;
        /// <summary>
        /// 存储/读取鼓风机状态
        /// </summary>
        private Group GroupTankState;
        /// <summary>
        /// 空称台数量
        /// </summary>
        public int EmptyScaleNum;
        /// <summary>
        /// 当前工单
        /// </summary>
        public WorkOrderBatch CurrentWorkOrder { get; set; }

        /// <summary>
        /// These five data-access objects are built either from the formatted connection string or,
        /// when either config key is missing, with their parameterless constructors.
        /// </summary>
        private WorkOrder dboWorkOrder = null;
        private WeighingRecord dboWeighingRecord;
        private MaterialAndBucket MaterialAndBucket;
        private SysAlarmLog dboSysAlarmLog;
        private D_AppConfig dbAppConfig;

        /// <summary>
        /// Runs WriteThread; started in the constructor.
        /// </summary>
        private Thread thread;
        private Thread threadStationTank;
        private Thread threadSystemState;
        private Dictionary<string, string> systemConfig;

        /// <summary>
        /// The same dictionary passed in by the caller, which is also handed on to every Station
        /// and to the barcode scanner.
        /// </summary>
        protected Dictionary<string, string> loginUser;
        /// <summary>
        /// 油罐名称对应的物理通道号
        /// </summary>
        public Dictionary<string, int> DicTankChannelNo { get; set; }
        /// <summary>
        /// Runs WorkThread; started in the constructor after the write thread.
        /// </summary>
        private Thread threadWorkOrder;

        /// <summary>
        /// Passed to each Station and to CalibratingScale, which uses it as its only Redis
        /// connection.
        /// </summary>
        private RedisDatabaseEx redisTIEx;
        /// <summary>
        /// Used to create every RedisGroup and PcHandShake in the constructor.
        /// </summary>
        private RedisDatabaseEx redisDbEx;
        private RedisDatabaseEx redisDb14;

        /// <summary>
        /// Created only when the FoolProofing setting is exactly "Y"; otherwise it stays null.
        /// </summary>
        private BarcodeScanning barcodeScanning;

        private Common.ConvertHelper<FormulaDetailModel> chFormulaDetailModel = new Common.ConvertHelper<FormulaDetailModel>();


        /// <summary>
        /// These three flags become true only when their setting is exactly "Y". Any other value,
        /// including "y", gives false, and a missing key leaves the default false.
        /// </summary>
        private bool ShowFormulaName;
        private bool ShowPartName;
        private bool PrintBarcode;

        /// <summary>
        /// 默认生产模式
        /// </summary>
        public bool Mode = true;
        /// <summary>
        /// 日程安排
        /// </summary>
        public ScheduleModel[] ScheduleModels { get; }
        /// <summary>
        /// 油罐条码属性
        /// </summary>
        public BarcodeSchedule[] BarcodeSchedules { get; }
        /// <summary>
        /// 油罐物料属性
        /// </summary>
        public TankShowAttributeModel[] TankShowAttributes { get; }

        /// <summary>
        /// One entry per tank, for the (Number - EmptyScaleNum) * Each tanks. Each entry is built
        /// with its 1-based tank number and is shared with every Station.
        /// </summary>
        public TankControl[] TankControls { get; }

        /// <summary>
        /// One entry per scale: index i holds station number i + 1. It is the same object that the
        /// Station at ArrStation[i] receives.
        /// </summary>
        public StationParameter[] StationParameters { get; }

        /// <summary>
        /// Built with station number 100, which is outside the 1..Number range used by the regular
        /// stations. It is passed to every StationsAction.
        /// </summary>
        public StationParameter TotalCheckStationParameter { get; }

        private object LockArrStation = new object();
        /// <summary>
        /// 配料站队列
        /// </summary>
        public Station[] ArrStation { get; set; }
        /// <summary>
        /// 只读系统状态的线程循环次数
        /// </summary>
        private int ReadSystemNum = 1;
        /// <summary>
        /// 修改显示工单号
        /// </summary>
        private string WOnum = "0";
        /// <summary>
        /// 修改显示物料
        /// </summary>
        private string MABnum = "0";

        /// <summary>
        /// Starts at "0", like WOnum and MABnum.
        /// </summary>
        private string BSnum = "0";

        public Convert.PList<WorkOrderBatch> TotalWeightChecksWorkBatchs { get; set; }

        public WorkOrderBatch[] TotalWeightShowWorkBatchs { get; set; }

        public int Number { get; }

        public int Each { get; }

        public DeviceService deviceService { get; }

        public AlarmNotify AlarmMsg { get; }

        public SystemState SystemState { get; }

        public OutputState OutputState { get; }

        public OutputState WriteOutputState { get; }

        private StationsAction StationAction { get; }

        private StationsAction TotalStationAction { get; }

        private StationsAction DebugLockingAction { get; }

        private CalibratingScale CalibratingScale { get; }

        public AsyncObservableCollection<CalibratingModel> calibratingModels { get; }

        public AsyncObservableCollection<CalibratingModel> calibrationModels { get; }

        /// <summary>
        /// Handlers receive the sender and a tank number.
        /// </summary>
        public delegate void BarcodeTankNoEventArgs(object sender, int TankNo);

        public event BarcodeTankNoEventArgs BarcodeTankNo;

        /// <summary>
        /// Number is the count of scales and Each is the count of tanks per scale. The last
        /// EmptyScaleNum scales carry no tanks.
        /// </summary>
        public Stations(int Number, int Each, RedisDatabaseEx redisDbEx, RedisDatabaseEx redisTIEx, DeviceService deviceService,
            Dictionary<string, string> systemConfig, Dictionary<string, string> loginUser, RedisDatabaseEx redis14, RedisDatabaseEx redis15, Dictionary<string, string> AlarmLanguage)
        {
            try
            {
                this.systemConfig = systemConfig;

                this.loginUser = loginUser;

                // A value is accepted only if it is made of digits, so "-1" or "2a" leave
                // EmptyScaleNum at 0. A digit string too large for int makes int.Parse throw,
                // which lands in the outer catch and skips the rest of the setup.
                if (systemConfig.ContainsKey("EmptyScaleNum"))
                {
                    Regex regex = new Regex(@"^[0-9]+$");

                    if (!string.IsNullOrWhiteSpace(systemConfig["EmptyScaleNum"]) && regex.Match(systemConfig["EmptyScaleNum"]).Success)
                    {
                        this.EmptyScaleNum = int.Parse(systemConfig["EmptyScaleNum"]);
                    }
                }
                if (systemConfig.ContainsKey("TotalCheck"))
                {
                    // These flags are written to the static MachineAttribute, so they apply to
                    // every user of that class, not only to this instance.
                    MachineAttribute.TotalCheck = systemConfig["TotalCheck"] == "Y" ? true : false;
                }
                if (systemConfig.ContainsKey("ConfirmOverproof"))
                {
                    MachineAttribute.ConfirmOverproof = systemConfig["ConfirmOverproof"] == "Y" ? true : false;
                }
                if (systemConfig.ContainsKey("MachineID"))
                {
                    // This value is parsed without a check. A non-numeric value throws, and the
                    // outer catch then leaves everything after this line unbuilt.
                    MachineAttribute.MachineID = int.Parse(systemConfig["MachineID"]);
                }
                if (systemConfig.ContainsKey("ContinuousProduction"))
                {
                    MachineAttribute.ContinuousProduction = systemConfig["ContinuousProduction"] == "Y" ? true : false;
                }
                if (systemConfig.ContainsKey("ShowFormulaName"))
                {
                    this.ShowFormulaName = systemConfig["ShowFormulaName"] == "Y" ? true : false;
                }
                if (systemConfig.ContainsKey("ShowPartName"))
                {
                    this.ShowPartName = systemConfig["ShowPartName"] == "Y" ? true : false;
                }
                if (systemConfig.ContainsKey("PrintBarcode"))
                {
                    this.PrintBarcode = systemConfig["PrintBarcode"] == "Y" ? true : false;
                }
                // All five objects get the same string, with DBIP as format argument {0} and the
                // number 15 as {1}.
                if (systemConfig.ContainsKey("connstring") && systemConfig.ContainsKey("DBIP"))
                {
                    this.dboWorkOrder = new WorkOrder(string.Format(systemConfig["connstring"], systemConfig["DBIP"], 15));
                    this.dboWeighingRecord = new WeighingRecord(string.Format(systemConfig["connstring"], systemConfig["DBIP"], 15));
                    this.MaterialAndBucket = new ControllerDAL.MaterialAndBucket(string.Format(systemConfig["connstring"], systemConfig["DBIP"], 15));
                    this.dbAppConfig = new D_AppConfig(string.Format(systemConfig["connstring"], systemConfig["DBIP"], 15));
                    this.dboSysAlarmLog = new SysAlarmLog(string.Format(systemConfig["connstring"], systemConfig["DBIP"], 15));
                }
                else
                {
                    this.dboWorkOrder = new WorkOrder();
                    this.dboWeighingRecord = new WeighingRecord();
                    this.MaterialAndBucket = new MaterialAndBucket();
                    this.dbAppConfig = new D_AppConfig();
                    this.dboSysAlarmLog = new SysAlarmLog();
                }

                // An empty batch, so CurrentWorkOrder is never null right after construction.
                this.CurrentWorkOrder = new WorkOrderBatch();

                this.DicTankChannelNo = new Dictionary<string, int>();

                this.AlarmMsg = new AlarmNotify(AlarmLanguage,systemConfig);

                this.SystemState = new SystemState();
                // The handler is attached before SystemState is shared with stations, calibration
                // and the actions, so changes made by any of them raise it.
                this.SystemState.ValueChange += SystemState_ValueChange;

                this.deviceService = deviceService;
                this.redisTIEx = redisTIEx;
                this.redisDbEx = redisDbEx;
                this.redisDb14 = redis14;

                this.OutputState = new OutputState();

                // A second, separate OutputState. StationsAction receives WriteOutputState first
                // and OutputState second.
                this.WriteOutputState = new OutputState();

                // Six entries, with SerialNo set to "1" through "6".
                this.ScheduleModels = new ScheduleModel[6];

                for (int i = 0; i < this.ScheduleModels.Length; i++)
                {
                    this.ScheduleModels[i] = new ScheduleModel();
                    this.ScheduleModels[i].SerialNo = (i + 1).ToString();
                }

                // Four entries, created empty.
                this.BarcodeSchedules = new BarcodeSchedule[4];

                for (int i = 0; i < this.BarcodeSchedules.Length; i++)
                {
                    BarcodeSchedules[i] = new BarcodeSchedule();
                }

                this.Number = Number;
                this.Each = Each;

                // Example: with Number 4, EmptyScaleNum 1 and Each 6, the size is (4 - 1) * 6 = 18
                // tanks. If EmptyScaleNum exceeds Number, the size is negative and array creation
                // throws into the outer catch.
                this.TankShowAttributes = new TankShowAttributeModel[(Number - this.EmptyScaleNum) * Each];

                this.TankControls = new TankControl[(Number - this.EmptyScaleNum) * Each];
                // ToList returns a list, possibly empty, never null, so the loop below always
                // runs. An empty list is simply passed to each TankControl.
                this.GroupSetBuckets = deviceService.Groups.Where(g => g.Name == "SetBucket").ToList();
                if (this.GroupSetBuckets != null)
                {
                    for (int i = 0; i < ((Number - EmptyScaleNum) * Each); i++)
                    {
                        // At first, each tank's MaterialNo is just its tank number as text.
                        TankShowAttributes[i] = new TankShowAttributeModel()
                        {
                            TankNo = i + 1,
                            MaterialNo = (i + 1).ToString()
                        };

                        this.TankControls[i] = new TankControl(i + 1, this.GroupSetBuckets);
                        this.TankControls[i].AlarmValueChange += Tanks_AlarmValueChange;

                        // Maps keys like "NO.01", "NO.02" to channels 1, 2, and so on. For i = 9
                        // the key is "NO.10" and the channel is 10. The keys stay unique because i
                        // only increases.
                        DicTankChannelNo.Add(string.Format("NO.{0:00}", i + 1), i + 1);
                    }
                }

                // Empty scales get a Station too, so ArrStation.Length equals Number, not the
                // number of tank-bearing scales.
                this.ArrStation = new Station[Number];
                this.StationParameters = new StationParameter[Number];
                this.GroupSetStations = deviceService.Groups.Where(g => g.Name == "SetStation").ToList();
                for (int i = 0; i < this.ArrStation.Length; i++)
                {
                    // EmptyScale is true for the last EmptyScaleNum stations. With Number 4 and
                    // EmptyScaleNum 1: i = 3 gives 4 - 3 = 1 <= 1, so station 4 is empty; i = 2
                    // gives 2 <= 1, false.
                    StationParameters[i] = new Model.StationParameter(i + 1, this.GroupSetStations)
                    {
                        EmptyScale = Number - i <= EmptyScaleNum
                    };
                    this.StationParameters[i].AlarmValueChange += Stations_AlarmValueChange;
                    this.StationParameters[i].FrequencyFlagChange += Stations_FrequencyFlagChange;
                    // Every Station receives the whole TankControls array rather than its own
                    // slice, together with the shared SystemState.
                    ArrStation[i] = new Station(i + 1, Each, StationParameters[i], this.TankControls, redisDbEx, redisTIEx,
                        deviceService, this.SystemState, systemConfig, loginUser);
                    this.ArrStation[i].WeighComplete += Stations_WeighComplete;
                    this.ArrStation[i].TankMeasuringComplete += Stations_TankMeasuringComplete;
                }
                // Built after the loop so that it does not take a slot in ArrStation or
                // StationParameters.
                this.TotalCheckStationParameter = new StationParameter(100, this.GroupSetStations);



                // FirstOrDefault yields null if no group has this name, and that null is passed to
                // PcHandShake as is. The first-entry handshake below shares the same completion
                // handler.
                IntoBarrelHandShake = new PcHandShake(redisDbEx, deviceService.Groups.Where(g => g.Name == "IntoBarrel").FirstOrDefault(), "进桶交握");
                IntoBarrelHandShake.DeviceActionComplete += IntoBarrelHandShake_DeviceActionComplete;

                this.FirstIntoBarrelHandShake = new PcHandShake(redisDbEx, deviceService.Groups.Where(g => g.Name == "FirstIntoBarrel").FirstOrDefault(), "首次进桶交握");
                this.FirstIntoBarrelHandShake.DeviceActionComplete += IntoBarrelHandShake_DeviceActionComplete;

                this.ConveyorHandShake = new PcHandShake(redisDbEx, deviceService.Groups.Where(g => g.Name == "Conveyor").FirstOrDefault(), "链运机单独运行");
                ConveyorHandShake.DeviceActionComplete += ConveyorHandShake_DeviceActionComplete;

                this.RestartHandShake = new PcHandShake(redisDbEx, deviceService.Groups.Where(g => g.Name == "Restart").FirstOrDefault(), "重启交握");
                this.RestartHandShake.DeviceActionComplete += RestartHandShake_DeviceActionComplete;

                // Groups are told apart by Name and Num. For example, Alarm with Num 1 is the
                // system alarm group and Alarm with Num 2 is the PC alarm group.
                this.GInputStates = deviceService.Groups.Where(g => g.Name == "State" && g.Num == 0).FirstOrDefault();
                this.GOutputStates = deviceService.Groups.Where(g => g.Name == "SystemControl" && g.Num == 0).FirstOrDefault();
                this.GAlarms = deviceService.Groups.Where(g => g.Name == "Alarm" && g.Num == 1).FirstOrDefault();
                this.GPCAlarms = deviceService.Groups.Where(g => g.Name == "Alarm" && g.Num == 2).FirstOrDefault();
                this.GPropertyParameters = deviceService.Groups.Where(g => g.Name == "PropertyParameter").FirstOrDefault();
                this.GScanBarcodes = deviceService.Groups.Where(g => g.Name == "ScanBarcode").FirstOrDefault();
                // GroupZero and GroupCancelZero wrap the same SetStation group with Num 3, with 11
                // and 10 as the second argument. Their device values are preset once here to "1"
                // and "0".
                this.GroupZero = redisDbEx.CreateGroup(deviceService.Groups.Where(g => g.Name == "SetStation" && g.Num == 3).FirstOrDefault(), 11);
                this.GroupZero.AsyncWriteComplete += GroupZero_AsyncWriteComplete;
                this.GroupZero.Devices.ForEach(v => { v.Value = "1"; });
                this.GroupCancelZero = redisDbEx.CreateGroup(deviceService.Groups.Where(g => g.Name == "SetStation" && g.Num == 3).FirstOrDefault(), 10);
                this.GroupCancelZero.AsyncWriteComplete += GroupCancelZero_AsyncWriteComplete;
                this.GroupCancelZero.Devices.ForEach(v => v.Value = "0");
                // Built with 2500 to time the tare sequence.
                ZeroTime = new DuFunction(2500);
                ZeroTime.TimeElapsedComplete += ZeroTime_TimeElapsedComplete;

                // Repeats the tare/cancel pair on the same SetStation Num 3 group, but with
                // separate completion handlers for the total-check scale.
                this.GroupTotalCheckZero = redisDbEx.CreateGroup(deviceService.Groups.Where(g => g.Name == "SetStation" && g.Num == 3).FirstOrDefault(), 11);
                this.GroupTotalCheckZero.AsyncWriteComplete += GroupTotalCheckZero_AsyncWriteComplete;
                this.GroupTotalCheckZero.Devices.ForEach(v => { v.Value = "1"; });
                this.GroupTotalCheckCancelZero = redisDbEx.CreateGroup(deviceService.Groups.Where(g => g.Name == "SetStation" && g.Num == 3).FirstOrDefault(), 10);
                this.GroupTotalCheckCancelZero.AsyncWriteComplete += GroupTotalCheckCancelZero_AsyncWriteComplete;
                this.GroupTotalCheckCancelZero.Devices.ForEach(v => v.Value = "0");
                ZeroTotalCheckTime = new DuFunction(2500);
                ZeroTotalCheckTime.TimeElapsedComplete += ZeroTotalCheckTime_TimeElapsedComplete;
                this.GroupTankState = deviceService.Groups.Where(g => g.Name == "TankState").FirstOrDefault();


                DebugLockingTime = new DuFunction(1000);
                DebugLockingTime.TimeElapsedComplete += DebugLockingTime_TimeElapsedComplete;

                TotalCheckDebugLockingTime = new DuFunction(1000);
                TotalCheckDebugLockingTime.TimeElapsedComplete += TotalCheckDebugLockingTime_TimeElapsedComplete;



                // The reset group's devices are preset to "0" before the completion handler is
                // attached.
                this.GroupReset = redisDbEx.CreateGroup(deviceService.Groups.Where(g => g.Name == "Reset").FirstOrDefault(), 10);
                this.GroupReset.Devices.ForEach(v => v.Value = "0");
                this.GroupReset.AsyncWriteComplete += GroupReset_AsyncWriteComplete;
                // GroupRunning and GroupStopRunning wrap the same "Running" device, preset to "1"
                // and "0" respectively. If the PropertyParameter group is missing,
                // FirstOrDefault().Devices throws into the outer catch.
                this.GroupRunning = redisDbEx.CreateGroup(deviceService.Groups.Where(g => g.Name == "PropertyParameter").FirstOrDefault().Devices.Where(n =>
                     n.Name == "Running").ToList(), 10);
                this.GroupRunning.Devices.ForEach(v => v.Value = "1");
                this.GroupRunning.AsyncWriteComplete += GroupRunning_AsyncWriteComplete;
                // Picks the device named "17" from the first SystemControl group. Unlike the
                // groups above, no value is preset here.
                this.GroupPause = redisDbEx.CreateGroup(deviceService.Groups.Where(g => g.Name == "SystemControl").FirstOrDefault().Devices.Where(n => n.Name == "17").ToList(), 10);
                this.GroupPause.AsyncWriteComplete += GroupPause_AsyncWriteComplete;
                this.GroupStopRunning = redisDbEx.CreateGroup(deviceService.Groups.Where(g => g.Name == "PropertyParameter").FirstOrDefault().Devices.Where(n =>
                     n.Name == "Running").ToList(), 10);
                this.GroupStopRunning.Devices.ForEach(v => v.Value = "0");
                this.GroupStopRunning.AsyncWriteComplete += GroupStopRunning_AsyncWriteComplete;
                // The calibration group wraps the PropertyParameter device named "AM" and has no
                // preset value.
                this.GroupAM = redisDbEx.CreateGroup(deviceService.Groups.Where(g => g.Name == "PropertyParameter").FirstOrDefault().Devices.Where(n =>
                     n.Name == "AM").ToList(), 10);
                this.GroupAM.AsyncWriteComplete += GroupAM_AsyncWriteComplete;

                // Calibration shares SystemState with the stations and reads or writes through
                // redisTIEx.
                this.CalibratingScale = new CalibratingScale(redisTIEx, this.SystemState);



                this.CalibratingScale.ZeroComplete += CalibratingScale_ZeroComplete;
                this.CalibratingScale.ScaleNoComplete += CalibratingScale_ScaleNoComplete;
                this.CalibratingScale.SpanComplete += CalibratingScale_SpanComplete;
                // Two separate collections, both created empty.
                this.calibratingModels = new AsyncObservableCollection<CalibratingModel>();
                this.calibrationModels = new AsyncObservableCollection<CalibratingModel>();

                // The four threads start here, before StationAction, TotalStationAction,
                // DebugLockingAction and barcodeScanning are assigned. Anything these threads run
                // must therefore cope with those members still being null at first.
                this.thread = new Thread(new ParameterizedThreadStart(WriteThread));
                this.thread.Start();

                this.threadWorkOrder = new Thread(new ParameterizedThreadStart(WorkThread));
                this.threadWorkOrder.Start();

                this.threadStationTank = new Thread(new ParameterizedThreadStart(ReadStationTankState));
                this.threadStationTank.Start();

                this.threadSystemState = new Thread(new ParameterizedThreadStart(ReadSystemState));
                this.threadSystemState.Start();

                // All three StationsAction objects get identical arguments. StationAction and
                // TotalStationAction share one completion handler, while DebugLockingAction has
                // its own.
                this.StationAction = new StationsAction(this.SystemState, this.WriteOutputState, this.OutputState, this.ArrStation, this.TotalCheckStationParameter);
                this.StationAction.ActionComplete += StationAction_ActionComplete;

                this.TotalStationAction = new StationsAction(this.SystemState, this.WriteOutputState, this.OutputState, this.ArrStation, this.TotalCheckStationParameter);
                this.TotalStationAction.ActionComplete += StationAction_ActionComplete;

                this.DebugLockingAction = new StationsAction(this.SystemState, this.WriteOutputState, this.OutputState, this.ArrStation, this.TotalCheckStationParameter);
                this.DebugLockingAction.ActionComplete += DebugLockingAction_ActionComplete;
                // This key is read without ContainsKey. If it is missing, a KeyNotFoundException
                // is thrown after the threads have already started.
                if (systemConfig["FoolProofing"] == "Y")
                {
                    this.barcodeScanning = new BarcodeScanning(this.TankShowAttributes, redisDbEx, systemConfig, loginUser, this.deviceService);
                    this.barcodeScanning.AddBarcodeComplete += BarcodeScanning_AddBarcodeComplete;
                }

            }
            catch (Exception ex)
            {
                // The error is logged as ProgramEx and not rethrown, so the caller gets a partly
                // built instance.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ProgramEx);
            }

        }
    }
}
