/*
 * Hosts the scale-controller panel as a MEF-exported ICustomCompose control. Station and bucket
 * counts come from configuration. When the template is applied, it loads DeviceService.xml, opens
 * Redis databases for device service "1" and builds a Stations object that becomes the DataContext
 * of PART_Body. From that object it generates one header column plus one column per station, each
 * holding a ccWoBatch summary and Each ccTank controls bound by index path into ArrStation and
 * TankShowAttributes. Run, function and alarm buttons confirm with the operator, log the action
 * and call into Stations. Language resources are merged into the application resources and
 * overridden from the host's LanguageDic, and a background thread polls CheckDog and mirrors its
 * answer into the station's system state.
 */
namespace Controller
{
    using CommonControl;
    using ComponentParts;
    using ComponentParts.IComposeEvent;
    using Common;
    using ControllerLib.Business.Component;
    using ControllerLib.Business.Convert;
    using ControllerLib.MsgBox;
    using RedisService.DeviceItem;
    using RedisService.Redis;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Configuration;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// 控制器
    /// </summary>
    [Export(typeof(ComponentParts.ICustomCompose))]
    [ExportMetadata("name", "Controller")]
    [TemplatePart(Name = "PART_Body", Type = typeof(Grid))]
    [TemplatePart(Name = "PATH_GridTanksBody", Type = typeof(Grid))]
    [TemplatePart(Name = "PATH_GridWoBatchsBody", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Run", Type = typeof(ccSRun))]
    [TemplatePart(Name = "PATH_Fun", Type = typeof(ccFuncButton))]
    [TemplatePart(Name = "PART_ErrorButton", Type = typeof(Image))]
    [TemplatePart(Name = "PATH_GridTankWorkBatch", Type = typeof(Grid))]
    [TemplatePart(Name = "PATH_GridTotalWoBatchsBody", Type = typeof(Grid))]
    public class ControllerDisplay : ComponentParts.ICustomCompose
    {
        /// <summary>
        /// Registered with a default of 6, but both constructors overwrite it from the ScaleNum
        /// setting. There is no property-changed callback and InitLoadStations reads the value
        /// once, so changing it after the template is applied does not rebuild the generated
        /// columns.
        /// </summary>
        public static readonly DependencyProperty StationNumberProperty = DependencyProperty.Register("StationNumber", typeof(int), typeof(ControllerDisplay), new UIPropertyMetadata(6));
        /// <summary>
        /// 站位数
        /// </summary>
        public int StationNumber
        {
            get { return (int)GetValue(StationNumberProperty); }
            set { SetValue(StationNumberProperty, value); }
        }

        /// <summary>
        /// 每站包数
        /// </summary>
        public static readonly DependencyProperty EachProperty = DependencyProperty.Register("Each", typeof(int), typeof(ControllerDisplay), new UIPropertyMetadata(2));
        /// <summary>
        /// Number of buckets per station, default 2, set from EachScaleBucketNum. It decides how
        /// many ccTank rows each station column gets and how buckets are numbered: bucket j0 of
        /// station i0 maps to the flat index (i0 - 1) * Each + j0.
        /// </summary>
        public int Each
        {
            get { return (int)GetValue(EachProperty); }
            set { SetValue(EachProperty, value); }
        }

        /// <summary>
        /// The default "#1" remains when the parameterless constructor is used or when the
        /// importing constructor fails before the MachineID step; otherwise MachineID "3" gives
        /// "#3".
        /// </summary>
        public static readonly DependencyProperty LineNoProperty = DependencyProperty.Register("LineNo", typeof(string), typeof(ControllerDisplay), new UIPropertyMetadata("#1"));
        /// <summary>
        /// 产线号
        /// </summary>
        public string LineNo
        {
            get { return (string)GetValue(LineNoProperty); }
            set { SetValue(LineNoProperty, value); }
        }

        /// <summary>
        /// Default Visible. Nothing in this class assigns it after registration; ReadThread writes
        /// its result to WoBatchStation.SystemState.FactoryDog instead.
        /// </summary>
        public static readonly DependencyProperty FactoryDogProperty = DependencyProperty.Register("FactoryDog", typeof(System.Windows.Visibility), typeof(ControllerDisplay), new UIPropertyMetadata(Visibility.Visible));
        /// <summary>
        /// 试机状态，控制锁的显示
        /// </summary>
        public System.Windows.Visibility FactoryDog
        {
            get
            {
                return (Visibility)GetValue(FactoryDogProperty);
            }
            set
            {
                SetValue(FactoryDogProperty, value);
            }
        }

        /// <summary>
        /// 站
        /// </summary>
        private Stations WoBatchStation;

        /// <summary>
        /// 服务
        /// </summary>
        private RedisServer RServer;

        /// <summary>
        /// 报警组
        /// </summary>
        private Group AlarmGroup;


        /// <summary>
        /// PLC服务
        /// </summary>
        private RedisDatabaseEx PLCRedis;
        /// <summary>
        /// TI软件
        /// </summary>
        private RedisDatabaseEx TIRedis;

        /// <summary>
        /// 公共redis
        /// </summary>
        private RedisDatabaseEx Redis14;

        /// <summary>
        /// Database 15 on the same Redis server as the others, handed to Stations together with
        /// Redis14.
        /// </summary>
        private RedisDatabaseEx Redis15;

        /// <summary>
        /// 服务列表
        /// </summary>
        private List<DeviceService> deviceServices;

        /// <summary>
        /// 系统配置
        /// </summary>
        private Dictionary<string, string> systemConfig;

        /// <summary>
        /// 登录信息
        /// </summary>
        private Dictionary<string, string> loginUser;

        /// <summary>
        /// 报警语言
        /// </summary>
        private Dictionary<string, string> AlarmLanguage;

        /// <summary>
        /// 多语言资源词典
        /// </summary>
        private System.Windows.ResourceDictionary resourceLanguage;

        /// <summary>
        /// 语言库
        /// </summary>
        private Dictionary<string, Hashtable> LanguageDic;

        /// <summary>
        /// 厂内试机 CheckDog(false 获取状态)/CheckDog(true 设置状态)
        /// </summary>
        private ActionReturnParamsEventArgs CheckDog;

        /// <summary>
        /// 系统参数
        /// </summary>
        private Dictionary<string, Hashtable> SystemRealParams;

        /// <summary>
        /// 日志
        /// </summary>
        private ArrayList arrLog;

        /// <summary>
        /// Template parts resolved in OnApplyTemplate; GetTemplateChild gives null for a name the
        /// template does not define. OnApplyTemplate null-checks p_Body, the two station grids and
        /// the three buttons before wiring them.
        /// </summary>
        private Grid p_Body;
        private Grid p_GridTanksBody;
        private Grid p_GridWoBatchsBody;
        private Grid p_GridTankWorkBatch;
        private Grid p_GridTotalWoBatchsBody;
        private ccSRun p_Run;
        private ccFuncButton p_Fun;
        private Image p_ErrorButton;
        /// <summary>
        /// Background polling thread running ReadThread. OnApplyTemplate starts a new one only when
        /// none exists or the previous one has ended, so applying the template again does not add a
        /// second poller.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// Parameterless constructor: copies every appSettings entry into systemConfig and sets a
        /// fixed login user. It parses ScaleNum and EachScaleBucketNum without a try/catch, so a
        /// missing or non-numeric setting throws out of the constructor. LanguageDic stays null and
        /// CheckDog is never assigned. As a result IChangeLanguage adds no override dictionary,
        /// Start never reaches SystemRun, and ReadThread keeps the lock visible and shows its
        /// dialog.
        /// </summary>
        public ControllerDisplay()
        {
            // 系统配置
            systemConfig = new Dictionary<string, string>();

            // systemConfig mirrors the whole appSettings section; later code reads ScaleNum,
            // EachScaleBucketNum and Language from it and passes the same dictionary to Stations,
            // Manual and AlarmList.
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                systemConfig.Add(key, ConfigurationManager.AppSettings[key]);
            }

            // 登录用户
            loginUser = new Dictionary<string, string>() {
                { "UserName", "TestName" },
                { "UserNo", "TestNo" }
            };

            // Parsed here, before any template is applied, because InitLoadStations and the
            // Stations constructor both depend on these counts.
            StationNumber = int.Parse(systemConfig["ScaleNum"]);
            Each = int.Parse(systemConfig["EachScaleBucketNum"]);

            LanguageDic = null;

            // 回写系统参数
            SystemRealParams = new Dictionary<string, Hashtable>();
        }

        /// <summary>
        /// 系统配置
        /// 登陆用户
        /// 语言库，主程序提供接口，如果未提供则使用内部资源文件
        /// 试机确认
        /// 回写系统参数
        /// </summary>
        /// <param name="LanguageDic"></param>
        [ImportingConstructor]
        public ControllerDisplay(
            [Import("SystemConfig")] Dictionary<string, string> systemConfig,
            [Import("LoginUser")] Dictionary<string, string> loginUser,
            [Import("LanguageDic")] Dictionary<string, Hashtable> LanguageDic,
            [Import("CheckDog")] ActionReturnParamsEventArgs CheckDog,
            [Import("SystemRealParams")] Dictionary<string, Hashtable> SystemRealParams)
        {
            // All five imports are stored first, so a parse failure further down still leaves them
            // in place. The steps run in order and stop at the first exception, which is only
            // logged. For example, if EachScaleBucketNum is missing, StationNumber is already
            // parsed but Each keeps 2 and LineNo keeps "#1". A null systemConfig import makes the
            // first lookup throw and leaves all three properties at their defaults.
            try
            {
                ////
                ////  入参
                this.systemConfig = systemConfig;
                this.loginUser = loginUser;
                this.LanguageDic = LanguageDic;
                this.CheckDog = CheckDog;
                this.SystemRealParams = SystemRealParams;

                //// 站位数
                StationNumber = int.Parse(systemConfig["ScaleNum"]);

                //// 每站包数
                Each = int.Parse(systemConfig["EachScaleBucketNum"]);

                //// 机台号
                LineNo = "#" + systemConfig["MachineID"];
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// Runs once, before the first instance is built. It merges the control's image, DataGrid
        /// and language dictionaries into Application.Current.Resources, so it needs a running WPF
        /// Application. The language dictionary is added last. InitLoadLanguage later takes
        /// whichever merged dictionary holds the key ControllerResourcesDictionary, and
        /// IChangeLanguage appends its override after all of these.
        /// </summary>
        static ControllerDisplay()
        {
            #region 图片库

            string ImageDictionaryUri = "/Controller;component/Resources/ImageDictionary.xaml";
            string LanguageDictionaryUri = "/Controller;component/Resources/LanguageDictionary.xaml";
            string DataGridDictionaryUri = "/Controller;component/Resources/DataGridDictionary.xaml";

            Application.Current.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary() { Source = new System.Uri(ImageDictionaryUri, System.UriKind.RelativeOrAbsolute) });

            Application.Current.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary() { Source = new System.Uri(DataGridDictionaryUri, System.UriKind.RelativeOrAbsolute) });

            Application.Current.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary() { Source = new System.Uri(LanguageDictionaryUri, System.UriKind.RelativeOrAbsolute) });

            #endregion

            // Points the default style lookup at this type, so the ControlTemplate supplying
            // PART_Body and the other named parts comes from a style keyed by
            // typeof(ControllerDisplay).
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ControllerDisplay), new FrameworkPropertyMetadata(typeof(ControllerDisplay)));
        }

        /// <summary>
        /// Does all runtime wiring, since template parts exist only from here on. Order matters:
        /// the Redis handles and AlarmLanguage come before InitLoadLanguage, the language data
        /// before Stations is built, and Stations before it becomes the DataContext and before
        /// InitLoadStations binds to it. Everything is skipped in the designer. An exception is
        /// logged and stops the remaining steps, including starting the polling thread.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            try
            {
                // A missing part yields null, while a part of another type throws on the cast and
                // ends setup through the catch.
                p_Body = (Grid)this.GetTemplateChild("PART_Body");
                p_GridTanksBody = (Grid)this.GetTemplateChild("PATH_GridTanksBody");
                p_GridWoBatchsBody = (Grid)this.GetTemplateChild("PATH_GridWoBatchsBody");
                p_GridTankWorkBatch = (Grid)this.GetTemplateChild("PATH_GridTankWorkBatch");
                p_GridTotalWoBatchsBody = (Grid)this.GetTemplateChild("PATH_GridTotalWoBatchsBody");

                p_ErrorButton = (Image)this.GetTemplateChild("PART_ErrorButton");

                p_Run = (ccSRun)this.GetTemplateChild("PART_Run");
                p_Fun = (ccFuncButton)this.GetTemplateChild("PATH_Fun");

                // 非设计模式则加载设备信息
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    //从XML中恢复设备服务列表
                    string xmlDevicesServicesFileName = FilesOperation.AssemblyDirectory + "\\DeviceService.xml";
                    // Deserialises the device service list from DeviceService.xml in the
                    // assembly's directory.
                    deviceServices = XMLConvert.XMLFileConvertClass<List<DeviceService>>(xmlDevicesServicesFileName);

                    // Only the service whose Name is "1" is used. FirstOrDefault gives null when
                    // none matches; a null list from the XML read makes Where throw, and the catch
                    // then ends setup.
                    DeviceService deviceService = deviceServices.Where(n => n.Name == "1").FirstOrDefault();

                    // Without a matching service, no Redis connection, Stations object, station
                    // columns or button handlers are created. IChangeLanguage and the polling
                    // thread are still reached. All four databases come from one RedisServer on
                    // the entry's IP: 1 for the TI software, the entry's DBIndex for the PLC data,
                    // and 14 and 15 for shared data.
                    if (deviceService != null)
                    {
                        //// PLC
                        RServer = new RedisServer(deviceService.IP);

                        //// TI软件
                        TIRedis = RServer.GetDataBase(1);

                        //// PLC服务
                        PLCRedis = RServer.GetDataBase(deviceService.DBIndex);

                        //// 公共数据库
                        Redis14 = RServer.GetDataBase(14);

                        //// 公共数据库
                        Redis15 = RServer.GetDataBase(15);

                        //// 报警组
                        AlarmGroup = deviceService.Groups.Where(g => g.Name == "Alarm" && g.Num == 1).FirstOrDefault();

                        //// 加载多语言
                        AlarmLanguage = new Dictionary<string, string>();
                        // AlarmLanguage is created just above because InitLoadLanguage fills it
                        // only when it is non-null. It ends up mapping each alarm LanguageCode to
                        // its Description, is handed to Stations, and IChangeLanguage later
                        // rewrites its values in place.
                        this.InitLoadLanguage();


                        // Stations receives the counts, all Redis handles, the device entry,
                        // configuration, user and alarm texts. Every binding created in
                        // InitLoadStations targets it, so it has to exist first.
                        WoBatchStation = new Stations(StationNumber,
                            Each,
                            PLCRedis,
                            TIRedis,
                            deviceService,
                            systemConfig,
                            loginUser,
                            Redis14,
                            Redis15,
                            AlarmLanguage);

                        //// 绑定控制器
                        if (p_Body != null)
                        {
                            // Set before InitLoadStations adds the generated controls. Their
                            // relative paths, such as ArrStation[0].Parameter.WorkOrderNo or
                            // TankShowAttributes[3].Stock, resolve against the inherited
                            // DataContext, which is this Stations object while the grids sit
                            // inside PART_Body.
                            p_Body.DataContext = WoBatchStation;
                        }

                        if (p_GridTanksBody!=null && p_GridWoBatchsBody!=null)
                        {
                            // Both station grids must exist; InitLoadStations also lays out
                            // p_GridTankWorkBatch and p_GridTotalWoBatchsBody.
                            InitLoadStations(p_GridTanksBody, p_GridWoBatchsBody);
                        }

                        if (p_Run != null)
                        {
                            // ccClick routes operator actions to P_Run_ccClick, while
                            // ccRunStateChange sends the run state to P_Run_ccRunStateChange,
                            // which writes it into the host's parameter table.
                            p_Run.ccClick += new ccSRun.OnClickEventArgs(P_Run_ccClick);
                            // 设置参数
                            p_Run.ccRunStateChange += new ccSRun.OnClickEventArgs(P_Run_ccRunStateChange);
                        }

                        if (p_Fun != null)
                        {
                            p_Fun.ccClick += P_Fun_ccClick;
                        }

                        if (p_ErrorButton != null)
                        {
                            // Each left click on the alarm image opens the alarm list window.
                            p_ErrorButton.MouseLeftButtonDown += P_ErrorButton_MouseLeftButtonDown;
                        }
                    }

                    // Reached even when no device service matched; it then changes nothing because
                    // resourceLanguage is still null.
                    this.IChangeLanguage();

                    // 厂内试机，定期检查
                    if (thread == null || !thread.IsAlive)
                    {
                        // Marked as background so the endless loop in ReadThread does not keep the
                        // process alive after the UI closes.
                        thread = new Thread(new ParameterizedThreadStart(ReadThread));
                        thread.IsBackground = true;
                        thread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }
        }

        #region 事件处理

        /// <summary>
        /// Handles the function buttons: Reset, Order (cut the current work order), Jump (insert
        /// the next scheduled order) and Exception. The handler is subscribed only after
        /// WoBatchStation was built, so it calls Stations without a null check. Unlike the run
        /// handlers it has no try/catch, so exceptions from Stations reach the ccFuncButton that
        /// raised the event. GetCurrentWorkOrder fills WorkOrderNo and each by reference.
        /// </summary>
        private void P_Fun_ccClick(FuncButtonEnum FuncButton)
        {
            string WorkOrderNo = "";
            int each = 0;
            switch (FuncButton)
            {
                case FuncButtonEnum.Reset:
                    // The question is resource A0048 plus "?", with A0049 as the caption. The
                    // expression falls back to the key text or the literal title when FindResource
                    // yields null. Reset runs only on Yes.
                    if (MessageBox.Show((Application.Current.FindResource("A0048") == null ? "A0048" : Application.Current.FindResource("A0048").ToString()) + "?",
                        Application.Current.FindResource("A0049") == null ? "提示" : Application.Current.FindResource("A0049").ToString(), System.Windows.MessageBoxButton.YesNo,
                        System.Windows.MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        WoBatchStation.Reset();
                    }
                    break;
                case FuncButtonEnum.Order:
                    // 砍单
                    //// 获取当前工单
                    WoBatchStation.GetCurrentWorkOrder(ref WorkOrderNo, ref each);

                    // An empty order number means nothing is in production, so A0045 is shown and
                    // no state is touched.
                    if (string.IsNullOrEmpty(WorkOrderNo))
                    {
                        WMsgBox wMsgBox0 = new WMsgBox("ALARM", Application.Current.FindResource("A0045") == null ? "当前无正在生产的工单" : Application.Current.FindResource("A0045").ToString());
                        wMsgBox0.ShowDialog();
                        return;
                    }

                    // Nothing is logged or changed unless the operator answers Yes.
                    if (MessageBox.Show((Application.Current.FindResource("A0046") == null ? "确认执行" : Application.Current.FindResource("A0046").ToString()) + "?", "", System.Windows.MessageBoxButton.YesNo,
                            System.Windows.MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return;
                    }

                    // The operation log is written only after confirmation, so cancelled attempts
                    // leave no entry.
                    arrLog = new ArrayList();
                    arrLog.Add("点击砍单");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Operation, "Station");

                    // 记录工单完成
                    int BatchsCompleted = WoBatchStation.UpdateWorkOrderBatch(true);
                    // UpdateWorkOrderBatch(true) returns the number of completed batches. That
                    // number is stored against the current order before the parameterless
                    // UpdateWorkOrder call below runs.
                    WoBatchStation.UpdateWorkOrder(WorkOrderNo, BatchsCompleted);

                    // 砍单触发修改DB2Z  修改16机工单状态
                    WoBatchStation.UpdateWorkOrder();

                    break;
                case FuncButtonEnum.Jump:

                    // Jump checks three things in turn: a queued order that has not started
                    // (otherwise A0044), a current order (otherwise A0045), then operator
                    // confirmation. Stations is changed only after all three pass.
                    if (!WoBatchStation.CanJumpOrderQueue())
                    {
                        WMsgBox wMsgBox1 = new WMsgBox("ALARM", Application.Current.FindResource("A0044") == null ? "工单排程中无未生产工单" : Application.Current.FindResource("A0044").ToString());
                        wMsgBox1.ShowDialog();
                        return;
                    }

                    //// 获取当前工单
                    WoBatchStation.GetCurrentWorkOrder(ref WorkOrderNo, ref each);

                    if (string.IsNullOrEmpty(WorkOrderNo))
                    {
                        WMsgBox wMsgBox2 = new WMsgBox("ALARM", Application.Current.FindResource("A0045") == null ? "当前无正在生产的工单" : Application.Current.FindResource("A0045").ToString());
                        wMsgBox2.ShowDialog();
                        return;
                    }

                    if (MessageBox.Show((Application.Current.FindResource("A0046") == null ? "确认执行" : Application.Current.FindResource("A0046").ToString()) + "?", "", System.Windows.MessageBoxButton.YesNo,
                            System.Windows.MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return;
                    }

                    arrLog = new ArrayList();
                    arrLog.Add("点击插单");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Operation, "Station");

                    //// 记录工单完成
                    WoBatchStation.UpdateWorkOrderBatch(false);
                    // UpdateWorkOrderBatch(false) has already run when the next order number is
                    // fetched. If GetJumpWorkOrderNo returns blank, the A0045 box is shown below,
                    // but that batch update stays in place.
                    string WorkOrderNo2New = WoBatchStation.GetJumpWorkOrderNo();
                    if (!string.IsNullOrWhiteSpace(WorkOrderNo2New))
                    {
                        // UpdateJumpState gets the current order first and the inserted order
                        // second. The success box (A0047) appears only on this path.
                        WoBatchStation.UpdateJumpState(WorkOrderNo, WorkOrderNo2New);
                        //// 砍单触发修改DB2Z  修改16机工单状态
                        WoBatchStation.UpdateWorkOrder();
                        WMsgBox wMsgBox3 = new WMsgBox("Message", Application.Current.FindResource("A0047") == null ? "执行成功" : Application.Current.FindResource("A0047").ToString());
                        wMsgBox3.ShowDialog();
                        break;
                    }

                    WMsgBox wMsgBox4 = new WMsgBox("ALARM", Application.Current.FindResource("A0045") == null ? "当前无正在生产的工单" : Application.Current.FindResource("A0045").ToString());
                    wMsgBox4.ShowDialog();
                    return;
                case FuncButtonEnum.Exception:
                    // The Exception button hands the whole action to Stations.AM.
                    WoBatchStation.AM();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 点击启动，暂停，手动
        /// </summary>
        /// <param name="sRun"></param>
        private void P_Run_ccRunStateChange(SRunEnum sRun)
        {
            // Publishes the run state into SystemRealParams["ScaleController"], creating that
            // Hashtable on first use and overwriting both keys later. RunButton holds the SRunEnum
            // value as an int. Running holds "1" or "0" as a string, taken from
            // SystemState.Running. With the importing constructor this is the dictionary the host
            // passed in; with the parameterless one it is the private empty dictionary.
            try
            {
                if (this.SystemRealParams.ContainsKey("ScaleController"))
                {
                    var p_SystemRealParams = this.SystemRealParams["ScaleController"];
                    if (p_SystemRealParams.ContainsKey("RunButton"))
                    {
                        p_SystemRealParams["RunButton"] = (int)sRun;
                    }
                    else
                    {
                        p_SystemRealParams.Add("RunButton", (int)sRun);
                    }

                    if (p_SystemRealParams.ContainsKey("Running"))
                    {
                        p_SystemRealParams["Running"] = WoBatchStation.SystemState.Running ? "1" : "0";
                    }
                    else
                    {
                        p_SystemRealParams.Add("Running", WoBatchStation.SystemState.Running ? "1" : "0");
                    }
                }
                else
                {
                    var p_SystemRealParams = new Hashtable();
                    p_SystemRealParams.Add("RunButton", (int)sRun);
                    p_SystemRealParams.Add("Running", WoBatchStation.SystemState.Running ? "1" : "0");
                    this.SystemRealParams.Add("ScaleController", p_SystemRealParams);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Exception);
            }
        }

        /// <summary>
        /// 点击启动，暂停，手动
        /// </summary>
        /// <param name="sRun"></param>
        private void P_Run_ccClick(SRunEnum sRun)
        {
            // Every case except Settings writes the operator action to the Station operation log
            // before acting.
            try
            {
                switch (sRun)
                {
                    case SRunEnum.Start:
                        arrLog = new ArrayList();
                        arrLog.Add("点击启动");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Operation, "Station");

                        // CheckDog(true) decides whether starting is allowed; SystemRun runs only
                        // when it returns exactly true. A null CheckDog, a null result or false
                        // leaves the system stopped. A non-bool result throws on the cast, and the
                        // catch logs it.
                        object obj = CheckDog?.Invoke(true);
                        if (obj != null && (bool)obj == true)
                        {
                            WoBatchStation.SystemRun();
                        }

                        break;
                    case SRunEnum.ReturnToChar:
                        arrLog = new ArrayList();
                        arrLog.Add("点击手动");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Operation, "Station");

                        // Manual is modal and owned by the main window, so this handler blocks
                        // until the window closes.
                        Manual manualWindow = new Manual(WoBatchStation, systemConfig);
                        manualWindow.Owner = Application.Current.MainWindow;
                        manualWindow.ShowDialog();
                        break;
                    case SRunEnum.Pause:
                        arrLog = new ArrayList();
                        arrLog.Add("点击暂停");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Operation, "Station");

                        // Pause(true) pauses and Pause(false) in the next case cancels the pause.
                        WoBatchStation.Pause(true);
                        break;
                    case SRunEnum.PauseCancel:
                        arrLog = new ArrayList();
                        arrLog.Add("点击取消暂停");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Operation, "Station");

                        WoBatchStation.Pause(false);
                        break;
                    // Settings and unknown values do nothing here.
                    case SRunEnum.Settings:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }
        }

        #endregion

        /// <summary>
        /// 初始化站位
        /// 修改备注：优化方法，抽出独立ccTank和ccWoBatch，动态创建站位
        /// </summary>
        /// <param name="GridTanksBody"></param>
        /// <param name="GridWoBatchsBody"></param>
        private void InitLoadStations(Grid GridTanksBody, Grid GridWoBatchsBody)
        {
            // Builds the station area in code. Column 0 of both grids is a header of label-only
            // tiles, and columns 1..StationNumber hold one ccWoBatch summary in GridWoBatchsBody
            // and Each ccTank tiles stacked by row in GridTanksBody. Example: StationNumber 6 and
            // Each 2 give 7 columns, 6 summaries and 12 buckets numbered 1 to 12. Data comes
            // through relative bindings, and labels through resource references that follow
            // language switches. An exception is logged and leaves whatever was already added.
            try
            {
                ////
                ////  样式
                CornerRadius OutsideCornerRadius1 = new CornerRadius(3, 3, 0, 3);
                CornerRadius OutsideCornerRadius3 = new CornerRadius(3, 3, 0, 3);
                Thickness OutsideThickness3 = new Thickness(0, 2, 0, 2);
                Thickness OutsideThickness4 = new Thickness(0, 2, 0, 2);

                // Row 0 of the outer grid is sized 0.5 star per bucket, so Each 2 gives 1* and
                // Each 4 gives 2*, letting the station area grow with the bucket count against the
                // other star rows.
                this.p_GridTankWorkBatch.RowDefinitions[0].Height = new GridLength(0.5 * this.Each, GridUnitType.Star);

                #region   稽核
                /////
                /////  稽核

                if (MachineAttribute.TotalCheck)
                {
                    // With the total-check station, column 0 gets StationNumber + 1 stars and
                    // column 2 one star. Six stations give a 7:1 split, so the total-check column
                    // is sized about like one of the header-plus-station columns.
                    p_GridTankWorkBatch.ColumnDefinitions[0].Width = new GridLength(this.StationNumber + 1, GridUnitType.Star);
                    p_GridTankWorkBatch.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);

                    // The total-check summary uses the same ccWoBatch as a station. It binds to
                    // TotalCheckStationParameter instead of an ArrStation element and goes into
                    // p_GridTotalWoBatchsBody.
                    ccWoBatch ccWoBatchTotalCheck = new ccWoBatch();

                    ccWoBatchTotalCheck.ScaleImageVisibility = true;
                    ccWoBatchTotalCheck.TitleScale = true;
                    ccWoBatchTotalCheck.OutsideCornerRadius = new CornerRadius(3, 3, 3, 3);
                    ccWoBatchTotalCheck.OutsideThickness = new System.Windows.Thickness(2, 2, 2, 2);
                    ccWoBatchTotalCheck.InsideCornerRadius = new CornerRadius(1.5);
                    ccWoBatchTotalCheck.InsideThickness = new System.Windows.Thickness(2, 2, 2, 2);
                    ccWoBatchTotalCheck.RowContentWidth2 = 2;
                    ccWoBatchTotalCheck.SetBinding(ccWoBatch.WorkOrderNoProperty, "TotalCheckStationParameter.WorkOrderNo");
                    ccWoBatchTotalCheck.SetBinding(ccWoBatch.BatchProperty, "TotalCheckStationParameter.CurrentBatch");
                    ccWoBatchTotalCheck.SetResourceReference(ccWoBatch.MeterProperty, "Meter");
                    ccWoBatchTotalCheck.SetResourceReference(ccWoBatch.MeterRedProperty, "MeterRed");

                    // 当前设定目标吨数                                           
                    Binding binding1_Total = new Binding("TotalCheckStationParameter.FormulaModels");
                    Binding binding2_Total = new Binding("TotalCheckStationParameter.Number");
                    // Each is read from the root of the DataContext here, whereas station
                    // summaries read ArrStation[i].Each.
                    Binding binding3_Total = new Binding("Each");
                    Binding binding4_Total = new Binding("TotalCheckStationParameter.IsComplete");
                    MultiBinding multiBindingLoadAndDischargeStatus_Total = new MultiBinding();
                    multiBindingLoadAndDischargeStatus_Total.StringFormat = "N1";
                    multiBindingLoadAndDischargeStatus_Total.Bindings.Add(binding1_Total);
                    multiBindingLoadAndDischargeStatus_Total.Bindings.Add(binding2_Total);
                    multiBindingLoadAndDischargeStatus_Total.Bindings.Add(binding3_Total);
                    multiBindingLoadAndDischargeStatus_Total.Bindings.Add(binding4_Total);
                    // IListSum receives FormulaModels, Number, Each and IsComplete. Parameter "S"
                    // feeds SetTotalValue and "A" feeds ActualTotalValue. Unlike the per-station
                    // MultiBindings, no per-bucket Running values are appended.
                    multiBindingLoadAndDischargeStatus_Total.Converter = new IListSum();
                    multiBindingLoadAndDischargeStatus_Total.ConverterParameter = "S";
                    ccWoBatchTotalCheck.SetBinding(ccWoBatch.SetTotalValueProperty, multiBindingLoadAndDischargeStatus_Total);

                    //这里我们把上面两个单独的Binding注册到MultiBinding上  
                    //3 . 设置绑定值  
                    MultiBinding multiBinding_Total = new MultiBinding();
                    multiBinding_Total.StringFormat = "N1";//MultiBinding中使用String  
                    multiBinding_Total.Bindings.Add(binding1_Total);
                    multiBinding_Total.Bindings.Add(binding2_Total);
                    multiBinding_Total.Bindings.Add(binding3_Total);
                    multiBinding_Total.Bindings.Add(binding4_Total);
                    multiBinding_Total.Converter = new IListSum();
                    multiBinding_Total.ConverterParameter = "A";
                    ccWoBatchTotalCheck.SetBinding(ccWoBatch.ActualTotalValueProperty, multiBinding_Total);

                    //这里我们把上面两个单独的Binding注册到MultiBinding上  
                    //3 . 设置绑定值  
                    MultiBinding multiBinding_Total2 = new MultiBinding();
                    multiBinding_Total2.Bindings.Add(binding1_Total);
                    multiBinding_Total2.Bindings.Add(binding2_Total);
                    multiBinding_Total2.Bindings.Add(binding3_Total);

                    // 实时称量                    
                    Binding binding5_Total = new Binding("TotalCheckStationParameter.ActualWeight");
                    // N1 shows one decimal with group separators, e.g. 1234.56 shows as 1,234.6
                    // under an en-US culture.
                    binding5_Total.StringFormat = "N1";
                    ccWoBatchTotalCheck.SetBinding(ccWoBatch.ScaleRealValueProperty, binding5_Total);

                    // 当前设定重量
                    Binding binding6_Total = new Binding("TotalCheckStationParameter.SetValue");
                    binding6_Total.StringFormat = "N1";
                    ccWoBatchTotalCheck.SetBinding(ccWoBatch.SettingValueProperty, binding6_Total);


                    Grid.SetColumn(ccWoBatchTotalCheck, 0);
                    Grid.SetRow(ccWoBatchTotalCheck, 0);
                    p_GridTotalWoBatchsBody.Children.Add(ccWoBatchTotalCheck);
                }
                #endregion

                #region  料斗
                //
                // 料斗
                ccTank ccTank1 = new ccTank();
                // Header bucket tile: every field is a resource reference, so it shows the row
                // labels for the bucket columns. BucketTitle selects the title variant.
                ccTank1.SetResourceReference(ccTank.TankNoProperty, "TankNo");
                ccTank1.SetResourceReference(ccTank.MaterialNoProperty, "MaterialCode");
                ccTank1.SetResourceReference(ccTank.MaterialStockProperty, "MaterialStorage");
                ccTank1.SetResourceReference(ccTank.BarrelTypeProperty, "Conveyor");
                ccTank1.SetResourceReference(ccTank.ViewContentWidthProperty, "TankWoBatchContentWidth");
                ccTank1.BucketTitle = true;
                ccTank1.OutsideCornerRadius = new CornerRadius(3, 3, 0, 3);
                ccTank1.InsideCornerRadius = new CornerRadius(1.5);
                ccTank1.OutsideThickness = new System.Windows.Thickness(2, 2, 0, 2);
                ccTank1.InsideThickness = new System.Windows.Thickness(2, 2, 1, 2);
                ccTank1.RowLineWidth3 = 1;
                ccTank1.RowContentWidth4 = 2;

                Grid.SetColumn(ccTank1, 0);
                Grid.SetRow(ccTank1, 0);
                GridTanksBody.Children.Add(ccTank1);

                // 料斗行、列定义
                GridTanksBody.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                // Column 0 of GridTanksBody holds the header tile; each pass of the station loop
                // appends one more column.
                GridTanksBody.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });


                // 为2时
                if (Each == 2)
                {
                    // With two buckets per station the header is split into two rows. The top
                    // tile's bottom border and the lower tile's top border drop to 1, so the
                    // shared edge stays 2 wide.
                    ccTank1.OutsideThickness = new System.Windows.Thickness(2, 2, 0, 1);

                    ccTank ccTank0 = new ccTank();
                    ccTank0.SetResourceReference(ccTank.TankNoProperty, "TankNo");
                    ccTank0.SetResourceReference(ccTank.MaterialNoProperty, "MaterialCode");
                    ccTank0.SetResourceReference(ccTank.MaterialStockProperty, "MaterialStorage");
                    ccTank0.SetResourceReference(ccTank.BarrelTypeProperty, "Conveyor");
                    ccTank0.SetResourceReference(ccTank.ViewContentWidthProperty, "TankWoBatchContentWidth");
                    ccTank0.BucketTitle = true;
                    ccTank0.OutsideCornerRadius = new CornerRadius(3, 3, 0, 3);
                    ccTank0.InsideCornerRadius = new CornerRadius(1.5);
                    ccTank0.OutsideThickness = new System.Windows.Thickness(2, 1, 0, 2);
                    ccTank0.InsideThickness = new System.Windows.Thickness(2, 2, 1, 2);
                    ccTank0.RowLineWidth3 = 1;
                    ccTank0.RowContentWidth4 = 2;

                    Grid.SetColumn(ccTank0, 0);
                    Grid.SetRow(ccTank0, 1);
                    GridTanksBody.Children.Add(ccTank0);

                    // The second row is added together with the second header tile.
                    GridTanksBody.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                }

                #endregion

                #region   站位
                // 站位
                ccWoBatch ccWoBatch1 = new ccWoBatch();
                // Header summary tile: its fields show resource texts such as SettingValue and
                // WorkOrder, acting as labels for the station summaries to its right.
                ccWoBatch1.SetResourceReference(ccWoBatch.SettingValueProperty, "SettingValue");
                ccWoBatch1.SetResourceReference(ccWoBatch.ScaleRealValueProperty, "RealTimeValue");
                ccWoBatch1.SetResourceReference(ccWoBatch.WorkOrderNoProperty, "WorkOrder");
                ccWoBatch1.SetResourceReference(ccWoBatch.BatchProperty, "ExecutingBatch");
                ccWoBatch1.SetResourceReference(ccWoBatch.SetTotalValueProperty, "SettingTotalValue");
                ccWoBatch1.SetResourceReference(ccWoBatch.ActualTotalValueProperty, "ActualTotalValue");
                ccWoBatch1.SetResourceReference(ccWoBatch.ViewContentWidthProperty, "TankWoBatchContentWidth");
                ccWoBatch1.OutsideCornerRadius = new CornerRadius(3, 3, 0, 3);
                ccWoBatch1.OutsideThickness = new Thickness(2, 2, 0, 2);
                ccWoBatch1.InsideCornerRadius = new CornerRadius(1.5);
                ccWoBatch1.InsideThickness = new Thickness(2, 2, 1, 2);
                ccWoBatch1.RowContentWidth2 = 2;
                ccWoBatch1.ScaleImageVisibility = false;
                ccWoBatch1.ScaleDefaultBrush = new SolidColorBrush(Colors.White);
                Grid.SetColumn(ccWoBatch1, 0);
                Grid.SetRow(ccWoBatch1, 0);
                GridWoBatchsBody.Children.Add(ccWoBatch1);

                // Column 0 of GridWoBatchsBody; the loop adds one column per station, so station
                // i0 lands in column i0.
                GridWoBatchsBody.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                #endregion


                // Stations are 1-based for grid columns and the last-station test, and 0-based in
                // binding paths (i0 - 1). For example, i0 = 1 binds to ArrStation[0] and sits in
                // column 1.
                for (int i0 = 1; i0 <= StationNumber; i0++)
                {
                    #region   第二份工单和称量
                    // 站位行、列定义
                    GridWoBatchsBody.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    GridTanksBody.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                    // 第二份工单和称量
                    ccWoBatch ccWoBatch2 = new ccWoBatch();

                    // Station summaries show the scale image and title. Borders use left 0 so
                    // neighbouring tiles do not double up, and only the last station gets a right
                    // border of 2.
                    ccWoBatch2.ScaleImageVisibility = true;
                    ccWoBatch2.TitleScale = true;
                    ccWoBatch2.OutsideCornerRadius = new CornerRadius(3, 3, 3, 3);
                    ccWoBatch2.OutsideThickness = new System.Windows.Thickness(0, 2, 0, 2);
                    ccWoBatch2.InsideCornerRadius = new CornerRadius(1.5);
                    ccWoBatch2.InsideThickness = new System.Windows.Thickness(1, 2, 1, 2);
                    ccWoBatch2.RowContentWidth2 = 2;

                    if (i0 == StationNumber)
                    {
                        ccWoBatch2.InsideThickness = new System.Windows.Thickness(1, 2, 2, 2);
                        ccWoBatch2.OutsideThickness = new System.Windows.Thickness(0, 2, 2, 2);
                    }

                    ccWoBatch2.SetBinding(ccWoBatch.WorkOrderNoProperty, string.Format("ArrStation[{0}].Parameter.WorkOrderNo", i0 - 1));
                    ccWoBatch2.SetBinding(ccWoBatch.BatchProperty, string.Format("ArrStation[{0}].Parameter.CurrentBatch", i0 - 1));
                    ccWoBatch2.SetResourceReference(ccWoBatch.MeterProperty, "Meter");
                    ccWoBatch2.SetResourceReference(ccWoBatch.MeterRedProperty, "MeterRed");

                    // 当前设定目标吨数                                           
                    Binding binding1 = new Binding(string.Format("ArrStation[{0}].Parameter.FormulaModels", i0 - 1));
                    Binding binding2 = new Binding(string.Format("ArrStation[{0}].Number", i0 - 1));
                    Binding binding3 = new Binding(string.Format("ArrStation[{0}].Each", i0 - 1));
                    Binding binding4 = new Binding(string.Format("ArrStation[{0}].Parameter.IsComplete", i0 - 1));
                    // Three MultiBindings share the same four leading bindings: FormulaModels,
                    // Number, Each and IsComplete. The bucket loop appends one Running binding per
                    // bucket to each, so their converters receive 4 + Each values, e.g. 6 with two
                    // buckets.
                    MultiBinding multiBindingLoadAndDischargeStatus = new MultiBinding();
                    multiBindingLoadAndDischargeStatus.StringFormat = "N1";
                    multiBindingLoadAndDischargeStatus.Bindings.Add(binding1);
                    multiBindingLoadAndDischargeStatus.Bindings.Add(binding2);
                    multiBindingLoadAndDischargeStatus.Bindings.Add(binding3);
                    multiBindingLoadAndDischargeStatus.Bindings.Add(binding4);

                    //这里我们把上面两个单独的Binding注册到MultiBinding上  
                    //3 . 设置绑定值  
                    MultiBinding multiBinding = new MultiBinding();
                    multiBinding.StringFormat = "N1";//MultiBinding中使用String  
                    multiBinding.Bindings.Add(binding1);
                    multiBinding.Bindings.Add(binding2);
                    multiBinding.Bindings.Add(binding3);
                    multiBinding.Bindings.Add(binding4);

                    //这里我们把上面两个单独的Binding注册到MultiBinding上  
                    //3 . 设置绑定值  
                    MultiBinding multiBinding2 = new MultiBinding();
                    multiBinding2.Bindings.Add(binding1);
                    multiBinding2.Bindings.Add(binding2);
                    multiBinding2.Bindings.Add(binding3);
                    multiBinding2.Bindings.Add(binding4);

                    // 实时称量                    
                    Binding binding5 = new Binding(string.Format("ArrStation[{0}].Parameter.ActualWeight", i0 - 1));
                    binding5.StringFormat = "N1";
                    ccWoBatch2.SetBinding(ccWoBatch.ScaleRealValueProperty, binding5);

                    // 当前设定重量
                    Binding binding6 = new Binding(string.Format("ArrStation[{0}].Parameter.SetValue", i0 - 1));
                    binding6.StringFormat = "N1";
                    ccWoBatch2.SetBinding(ccWoBatch.SettingValueProperty, binding6);

                    // 上秤报警
                    MultiBinding multiBinding1 = new MultiBinding();
                    // The scale-alarm MultiBinding starts with the station's StationAlarm and
                    // receives each bucket's AlarmOverproof in the loop, giving 1 + Each inputs
                    // for MultiBoolConvert.
                    multiBinding1.Bindings.Add(new Binding(string.Format("ArrStation[{0}].Parameter.StationAlarm", i0 - 1)));

                    Grid.SetColumn(ccWoBatch2, i0);
                    Grid.SetRow(ccWoBatch2, 0);
                    GridWoBatchsBody.Children.Add(ccWoBatch2);

                    #endregion

                    #region   料斗
                    // 料斗
                    for (int j0 = 0; j0 < Each; j0++)
                    {
                        // 料斗
                        ccTank ccTank2 = new ccTank();
                        // Station buckets carry no title, and row j0 places bucket 0 at the top of
                        // the column.
                        ccTank2.BucketTitle = false;
                        ccTank2.OutsideCornerRadius = new CornerRadius(3, 3, 0, 3);
                        ccTank2.InsideCornerRadius = new CornerRadius(1.5);

                        // 最后一站的外框
                        if (i0 == StationNumber)
                        {
                            ccTank2.OutsideThickness = new System.Windows.Thickness(0, 2, 2, 1);
                            ccTank2.InsideThickness = new System.Windows.Thickness(0, 2, 2, 2);
                        }
                        else
                        {
                            ccTank2.OutsideThickness = new System.Windows.Thickness(0, 2, 0, 1);
                            ccTank2.InsideThickness = new System.Windows.Thickness(0, 2, 1, 2);
                        }

                        // 两包情况下最后一包的外框
                        if (j0 == Each - 1)
                        {
                            // The last bucket of a station overrides the borders set above with
                            // top 1 and bottom 2, against bottom 1 for the tiles above it, so
                            // stacked tiles share a 2-wide edge. With Each = 1 the single bucket
                            // is also the last and ends with top 1, bottom 2.
                            if (i0 == StationNumber)
                            {
                                ccTank2.OutsideThickness = new System.Windows.Thickness(0, 1, 2, 2);
                                ccTank2.InsideThickness = new System.Windows.Thickness(0, 2, 2, 2);
                            }
                            else
                            {
                                ccTank2.OutsideThickness = new System.Windows.Thickness(0, 1, 0, 2);
                                ccTank2.InsideThickness = new System.Windows.Thickness(0, 2, 1, 2);
                            }
                        }

                        ccTank2.RowLineWidth3 = 1;
                        ccTank2.RowContentWidth4 = 2;
                        ccTank2.ShowBucketLock = System.Windows.Visibility.Visible;
                        // TankNo is the 1-based bucket number across all stations: (i0 - 1) * Each
                        // + j0 + 1. For Each 2, station 3 and j0 1 this is 4 + 2 = 6. The
                        // TankShowAttributes index used below is the same value minus one, 5 here.
                        ccTank2.TankNo = (((i0 - 1) * Each) + (j0 + 1)).ToString();

                        // The continue and break texts come from resources W1311 and W1312, so
                        // they follow language switches.
                        ccTank2.SetResourceReference(ccTank.ContinueProperty, "W1311");
                        ccTank2.SetResourceReference(ccTank.BreakProperty, "W1312");

                        // Start, stop, manual and the two error actions are bound to command
                        // objects at ArrStation[i].Tanks[j], so the tile's buttons run whatever
                        // those paths supply.
                        ccTank2.SetBinding(ccTank.CommandStartProperty, string.Format("ArrStation[{0}].Tanks[{1}].ClickCommandStart", i0 - 1, j0));
                        ccTank2.SetBinding(ccTank.CommandStopProperty, string.Format("ArrStation[{0}].Tanks[{1}].ClickCommandStop", i0 - 1, j0));
                        ccTank2.SetBinding(ccTank.CommandManualProperty, string.Format("ArrStation[{0}].Tanks[{1}].ClickCommandManual", i0 - 1, j0));

                        ccTank2.SetBinding(ccTank.CommandErrorContinueProperty, string.Format("ArrStation[{0}].Tanks[{1}].ClickErrorContinue", i0 - 1, j0));
                        ccTank2.SetBinding(ccTank.CommandErrorDischargeProperty, string.Format("ArrStation[{0}].Tanks[{1}].ClickErrorDischarge", i0 - 1, j0));

                        ccTank2.SetBinding(ccTank.TotalElapsedMillisecondsProperty, string.Format("ArrStation[{0}].Tanks[{1}].TotalElapsedMilliseconds", i0 - 1, j0));
                        ccTank2.SetBinding(ccTank.ElapsedMillisecondsProperty, string.Format("ArrStation[{0}].Tanks[{1}].ElapsedMilliseconds", i0 - 1, j0));

                        ccTank2.SetBinding(ccTank.FlowProperty, string.Format("ArrStation[{0}].Tanks[{1}].Flow", i0 - 1, j0));
                        // Frequency, ActualWeight, Weight and TareWeight come from the station's
                        // Parameter, not the bucket, so every bucket in one station shows the same
                        // scale values.
                        ccTank2.SetBinding(ccTank.FrequencyProperty, string.Format("ArrStation[{0}].Parameter.Frequency", i0 - 1));
                        ccTank2.SetBinding(ccTank.ActualWeightProperty, string.Format("ArrStation[{0}].Parameter.ActualWeight", i0 - 1));
                        ccTank2.SetBinding(ccTank.WeightProperty, string.Format("ArrStation[{0}].Parameter.Weight", i0 - 1));
                        ccTank2.SetBinding(ccTank.TareWeightProperty, string.Format("ArrStation[{0}].Parameter.TareWeight", i0 - 1));
                        ccTank2.SetBinding(ccTank.SpeedProperty, string.Format("ArrStation[{0}].Tanks[{1}].Speed", i0 - 1, j0));
                        ccTank2.SetBinding(ccTank.ActualValueProperty, string.Format("ArrStation[{0}].Tanks[{1}].ActualValue", i0 - 1, j0));
                        ccTank2.SetBinding(ccTank.MeasurementProperty, string.Format("ArrStation[{0}].Tanks[{1}].Running", i0 - 1, j0));
                        // The bucket's Running flag feeds Measurement and is also appended to the
                        // three summary MultiBindings, which is what makes their input count 4 +
                        // Each.
                        multiBindingLoadAndDischargeStatus.Bindings.Add(new Binding(string.Format("ArrStation[{0}].Tanks[{1}].Running", i0 - 1, j0)));
                        multiBinding2.Bindings.Add(new Binding(string.Format("ArrStation[{0}].Tanks[{1}].Running", i0 - 1, j0)));
                        multiBinding.Bindings.Add(new Binding(string.Format("ArrStation[{0}].Tanks[{1}].Running", i0 - 1, j0)));

                        ccTank2.SetBinding(ccTank.BucketTypeProperty, string.Format("ArrStation[{0}].Tanks[{1}].ReadControlAddress.FeedMode", i0 - 1, j0));
                        // Material number, stock, lock state and low level come from the flat
                        // TankShowAttributes list indexed (i0 - 1) * Each + j0.
                        ccTank2.SetBinding(ccTank.MaterialNoProperty, string.Format("TankShowAttributes[{0}].MaterialNo", (i0 - 1) * Each + j0));
                        // ConfirmOverproof is copied once from MachineAttribute rather than bound,
                        // so later changes do not reach existing tiles.
                        ccTank2.ConfirmOverproof = MachineAttribute.ConfirmOverproof;
                        ccTank2.SetBinding(ccTank.OverproofProperty, string.Format("ArrStation[{0}].Tanks[{1}].ReadControlAddress.AlarmOverproof", i0 - 1, j0));

                        Binding bindingStock = new Binding(string.Format("TankShowAttributes[{0}].Stock", (i0 - 1) * Each + j0));
                        bindingStock.StringFormat = "N1";
                        ccTank2.SetBinding(ccTank.MaterialStockProperty, bindingStock);

                        ccTank2.SetBinding(ccTank.BucketUnLockProperty, string.Format("TankShowAttributes[{0}].BucketNoLock", (i0 - 1) * Each + j0));

                        ccTank2.SetResourceReference(ccTank.HelixProperty, "Helix");
                        ccTank2.SetResourceReference(ccTank.pulleyProperty, "pulley");
                        ccTank2.SetResourceReference(ccTank._LockProperty, "_lock");
                        ccTank2.SetResourceReference(ccTank.UnlockProperty, "Unlock");


                        // The set weight is two-way, so a value entered in the tank tile is
                        // written back to Tanks[j].Parameter.SetValue.
                        Binding SetWeight = new Binding(string.Format("ArrStation[{0}].Tanks[{1}].Parameter.SetValue", i0 - 1, j0));
                        SetWeight.Mode = BindingMode.TwoWay;
                        ccTank2.SetBinding(ccTank.SetWeightProperty, SetWeight);
                        // Station tiles use a fixed content width of "75" instead of the
                        // TankWoBatchContentWidth resource used by the header tile.
                        ccTank2.ViewContentWidth = "75";

                        multiBinding1.Bindings.Add(new Binding(string.Format("ArrStation[{0}].Tanks[{1}].ReadControlAddress.AlarmOverproof", i0 - 1, j0)));

                        // 料仓低料位
                        ccTank2.SetBinding(ccTank.LowLevelProperty, string.Format("TankShowAttributes[{0}].LowLevel", (i0 - 1) * Each + j0));

                        Grid.SetColumn(ccTank2, i0);
                        Grid.SetRow(ccTank2, j0);
                        GridTanksBody.Children.Add(ccTank2);
                    }
                    #endregion

                    // 第二站位的批次上秤报警
                    multiBinding1.Converter = new MultiBoolConvert();
                    multiBinding1.ConverterParameter = "BatchAlarm";
                    ccWoBatch2.SetBinding(ccWoBatch.ScaleAlarmProperty, multiBinding1);

                    // 目标料斗的工单重量的显示
                    multiBindingLoadAndDischargeStatus.Converter = new IListSum();
                    multiBindingLoadAndDischargeStatus.ConverterParameter = "S";
                    ccWoBatch2.SetBinding(ccWoBatch.SetTotalValueProperty, multiBindingLoadAndDischargeStatus);

                    // 目标料斗的合计实重显示
                    multiBinding.Converter = new IListSum();
                    multiBinding.ConverterParameter = "A";
                    ccWoBatch2.SetBinding(ccWoBatch.ActualTotalValueProperty, multiBinding);

                    // 批次的吨数报警
                    multiBinding2.Converter = new IListSum();
                    // "BA" feeds BatchAlarm from the same inputs that feed the two totals.
                    multiBinding2.ConverterParameter = "BA";
                    ccWoBatch2.SetBinding(ccWoBatch.BatchAlarmProperty, multiBinding2);

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }

        }

        /// <summary>
        /// 语言切换
        /// 依赖于初始化变量的值
        /// </summary>
        public override void IChangeLanguage()
        {
            // Applies the host's translations by adding a new dictionary at the end of the merged
            // dictionaries, where it wins lookups over the internal language dictionary. It needs
            // resourceLanguage from InitLoadLanguage, so it does nothing before OnApplyTemplate or
            // without a matching device service. With no LanguageDic, only the removal step runs.
            try
            {
                if (this.resourceLanguage != null && systemConfig != null && this.systemConfig.ContainsKey("Language"))
                {
                    // 移除内部应用的图片资源
                    var ThemeDictionaryOld = GetThemeDictionary("ControllerResourcesDictionary_" +
                        this.systemConfig["Language"]);

                    // A dictionary added by an earlier call carries the marker key
                    // ControllerResourcesDictionary_ followed by the language, e.g.
                    // ControllerResourcesDictionary_en. It is removed so repeated calls replace
                    // the override rather than stack copies.
                    if (ThemeDictionaryOld != null)
                    {
                        Application.Current.Resources.MergedDictionaries.Remove(ThemeDictionaryOld);
                    }


                    if (this.LanguageDic != null)
                    {
                        // 主程序提供更优先切换语言,删除内部应用的图片资源
                        // 获取当前语言类型
                        Hashtable newResource = this.LanguageDic[this.systemConfig["Language"]];

                        if (newResource != null)
                        {
                            // The new dictionary starts with the marker entry; within this class
                            // only its key is ever used, to find the dictionary again on the next
                            // call.
                            ResourceDictionary ThemeDictionaryNew = new ResourceDictionary();

                            // 原应用词典遍历
                            ThemeDictionaryNew.Add("ControllerResourcesDictionary_" + this.systemConfig["Language"], "ChangeLanguage");
                            // Walks every key of the internal language dictionary. A key the host
                            // translated takes the host's value, and if it is also an alarm code,
                            // the AlarmLanguage entry is updated too. Untranslated keys keep their
                            // internal value, except ControllerResourcesDictionary, which is not
                            // copied. For example, a host entry for A0048 replaces that text,
                            // while a key absent from newResource is copied unchanged.
                            foreach (var key in resourceLanguage.Keys)
                            {
                                if (newResource.ContainsKey(key.ToString()))
                                {
                                    ThemeDictionaryNew.Add(key, newResource[key.ToString()]);

                                    if (this.AlarmLanguage.ContainsKey(key.ToString()))
                                    {
                                        this.AlarmLanguage[key.ToString()] = newResource[key.ToString()].ToString();
                                    }
                                }
                                else
                                {
                                    if (key.ToString() != "ControllerResourcesDictionary")
                                    {
                                        ThemeDictionaryNew.Add(key, resourceLanguage[key.ToString()]);
                                    }
                                }
                            }

                            // Appended last so its entries take precedence for the same keys.
                            // References set with SetResourceReference behave like DynamicResource
                            // and pick up the new values.
                            Application.Current.Resources.MergedDictionaries.Add(ThemeDictionaryNew);

                            // Stations is notified only after the resources and AlarmLanguage hold
                            // the new texts.
                            this.WoBatchStation.ChangeLanguage();
                        }                   
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
            }
        }

        private void ChangeLanguage(string Language)
        {
            var current = GetThemeDictionary(Language);
        }

        private void InitLoadLanguage()
        {
            try
            {
                // Takes the merged dictionary that contains the key ControllerResourcesDictionary,
                // the same instance that stays in the application resources, and extends it with
                // alarm texts. Each alarm-group device with both a LanguageCode and a Description
                // adds a code-to-description entry. Existing keys are left alone, so the first
                // device with a given code wins and texts already present are kept.
                this.resourceLanguage = GetThemeDictionary("ControllerResourcesDictionary");
                if (AlarmGroup != null && AlarmGroup.Devices != null && AlarmLanguage != null && resourceLanguage != null)
                {
                    foreach (var device in AlarmGroup.Devices)
                    {
                        if (!string.IsNullOrWhiteSpace(device.LanguageCode) && !string.IsNullOrWhiteSpace(device.Description))
                        {
                            if (!AlarmLanguage.ContainsKey(device.LanguageCode))
                            {
                                AlarmLanguage.Add(device.LanguageCode, device.Description);
                            }

                            if (!resourceLanguage.Contains(device.LanguageCode))
                            {
                                resourceLanguage.Add(device.LanguageCode, device.Description);
                            }
                        }  
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Exception);
            }
        }

        private ResourceDictionary GetThemeDictionary(string LanguageType)
        {
            // Returns the first merged application dictionary that contains the key, or null. It
            // is used with ControllerResourcesDictionary for the internal language dictionary and
            // with the per-language marker key for the override.
            return (from dict in Application.Current.Resources.MergedDictionaries
                    where dict.Contains(LanguageType)
                    select dict).FirstOrDefault();
        }

        /// <summary>
        /// 点击报警按钮，弹出报警页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void P_ErrorButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens a non-modal, topmost AlarmList over the station grid. Its Left and Top are
                // the grid's offset inside PART_Body, and its size is the grid's rendered size
                // converted by Convert.ToInt64, which rounds to whole units. Each click opens a
                // new window.
                System.Windows.Point location = p_GridWoBatchsBody.TranslatePoint(new System.Windows.Point(0, 0), p_Body);

                AlarmList alarmList = new AlarmList(systemConfig);
                // The alarm DataGrid shows Stations' AlarmMsg.AlarmLists directly through its
                // DataContext.
                alarmList.dgAlarmList.DataContext = WoBatchStation.AlarmMsg.AlarmLists;
                alarmList.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                alarmList.Left = location.X;
                alarmList.Top = location.Y;
                alarmList.Topmost = true;
                alarmList.Height = System.Convert.ToInt64(p_GridWoBatchsBody.ActualHeight);
                alarmList.Width = System.Convert.ToInt64(p_GridWoBatchsBody.ActualWidth);
                alarmList.Show();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Exception);
            }
        }

        /// <summary>
        /// Dialog most recently opened by ReadThread.
        /// </summary>
        WMsgBox wMsgBoxDog;

        /// <summary>
        /// 厂内试机
        /// </summary>
        private void ReadThread(object obj)
        {
            // Runs on the background thread started in OnApplyTemplate. It checks once right away,
            // then again after each sleep in the loop. If WoBatchStation was never built, the
            // first assignment throws, the outer catch logs it and the thread ends.
            try
            {
                object isWarning = CheckDog?.Invoke(false);
                // Only an exact false hides the lock. With false, the inner test is true, isFalse
                // is false and the result is Collapsed. With true, null or a missing CheckDog, the
                // inner test is false, isFalse is true and the result is Visible.
                bool isFalse = !(isWarning != null && (bool)isWarning == false);
                WoBatchStation.SystemState.FactoryDog = isFalse ? Visibility.Visible : Visibility.Collapsed;

                while (true)
                {
                    // The inner try keeps the loop alive: a failure in one pass is logged and the
                    // next sleep begins.
                    try
                    {
                        // 1800000 30分钟
                        Thread.Sleep(1800000);
                        // 厂内试机
                        isWarning = CheckDog?.Invoke(false);
                        isFalse = !(isWarning != null && (bool)isWarning == false);
                        WoBatchStation.SystemState.FactoryDog = isFalse ? Visibility.Visible : Visibility.Collapsed;

                        if (isFalse)
                        {
                            // The dialog has to be created on the UI thread, so it goes through
                            // the Dispatcher. Invoke waits until the modal dialog is closed, so
                            // the next sleep starts only after the operator dismisses it.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                wMsgBoxDog = new WMsgBox("系统状态", "厂内试机中");
                                wMsgBoxDog.ShowDialog();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Exception);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Exception);
            }
        }
    }
}
