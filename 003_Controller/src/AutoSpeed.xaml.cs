/*
 * Shows a six-station batching bench with two tanks per station, bound to a Stations engine that
 * is fed from a local Redis server. The constructor opens databases 0, 1 and 2. Window_Loaded
 * reads DeviceService.xml, builds the Stations object and makes it the data context.
 * InitLoadStations then builds one header column plus one column per station, and each control
 * binds by index into ArrStation. The buttons either drive the engine (run, reset, barrel entry,
 * conveyor) or write device settings and seed records straight into Redis. GetXML must run before
 * any lookup in deviceServices, because that list stays null until it does.
 */
using CommonControl;
using ControllerLib.Business.Component;
using ControllerLib.Business.Convert;
using RedisService.DeviceItem;
using RedisService.Redis;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Controller
{
    /// <summary>
    /// AutoSpeed.xaml 的交互逻辑
    /// </summary>
    public partial class AutoSpeed : Window
    {
        /// <summary>
        /// Sets how many station columns InitLoadStations adds after the header column, and is
        /// passed to Stations; with 6, each grid ends with 7 columns.
        /// </summary>
        private readonly int StationNumber = 6;
        /// <summary>
        /// Tanks per station: one tank row per value of j in InitLoadStations, and the header gets
        /// a second title tank only when this equals 2.
        /// </summary>
        private readonly int Each = 2;

        /// <summary>
        /// Stays null until Window_Loaded creates it; the run, barrel, conveyor and function
        /// buttons all call into it.
        /// </summary>
        private Stations WoBatchStation;
        private RedisServer RServer;
        /// <summary>
        /// CRedis (database 0) receives the device setting hashes from XML_Click, TIRedis (database
        /// 1) receives the PORT hash, and PLCRedis (database 2) receives the per-device strings
        /// seeded by BtnReset_Click.
        /// </summary>
        private RedisDatabaseEx PLCRedis;
        private RedisDatabaseEx TIRedis;
        private RedisDatabaseEx CRedis;
        private Thread thread;

        int k = 1;
        public AutoSpeed()
        {
            InitializeComponent();
            // All handles come from this one server object on the local host; Window_Loaded also
            // takes databases 14 and 15 from it.
            RServer = new RedisServer("127.0.0.1");
            CRedis = RServer.GetDataBase(0);
            TIRedis = RServer.GetDataBase(1);
            PLCRedis = RServer.GetDataBase(2);

        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The bench runs the engine on service "1" of DeviceService.xml with the program's
            // settings, then lays out its stations.
            GetXML();
            // Copies every appSettings entry into a new string dictionary, so Stations gets a
            // snapshot of the key/value pairs as they are at load time.
            var systemConfig = ConfigurationManager.AppSettings.AllKeys.ToDictionary(k => k, k => ConfigurationManager.AppSettings[k]);
            // First throws InvalidOperationException if DeviceService.xml has no service named
            // "1"; the two empty dictionaries and databases 14 and 15 are passed to the engine as
            // they are.
            WoBatchStation = new Stations(StationNumber, Each, PLCRedis, TIRedis, deviceServices.First(n => n.Name == "1"), systemConfig,
                new Dictionary<string, string>(), RServer.GetDataBase(14), RServer.GetDataBase(15), new Dictionary<string, string>());
            // The paths built in InitLoadStations all start at ArrStation, so they resolve against
            // this Stations object through the inherited data context.
            GridStationBody.DataContext = WoBatchStation;
            InitLoadStations();
        }
        private List<DeviceService> deviceServices;
        private void WriteThread(object Value)
        {

        }

        /// <summary>
        /// Column 0 of both grids holds caption controls and columns 1..StationNumber hold the live
        /// ones. Border thickness follows one pattern: edges shared by neighbours are 0 or 1 so
        /// lines are not doubled, and the outer edges of the block are 2.
        /// </summary>
        private void InitLoadStations()
        {
            ccTank ct;
            ct = new ccTank();
            // The header tank carries caption text in its data properties, and BucketTitle marks
            // it as a title rather than a live tank.
            ct.TankNo = "桶号";
            ct.MaterialNo = "原料编号";
            ct.MaterialStock = "原料存量";
            ct.BarrelType = "下料类型";
            ct.BucketTitle = true;
            ct.OutsideCornerRadius = new CornerRadius(3, 3, 0, 3);
            ct.InsideCornerRadius = new CornerRadius(1.5);
            ct.OutsideThickness = new Thickness(2, 2, 0, 2);
            ct.InsideThickness = new Thickness(2, 2, 1, 2);
            ct.RowLineWidth3 = 1.0;
            ct.RowContentWidth4 = 2.0;

            Grid.SetColumn(ct, 0);
            Grid.SetRow(ct, 0);
            GridTanksBody.Children.Add(ct);

            // Row 0 of the tank grid; a second row is added below only when Each is 2.
            GridTanksBody.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });
            // Header column of the tank grid; the station columns are added inside the loop.
            GridTanksBody.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            if (Each == 2)
            {
                // With two header tanks stacked, the first one's bottom edge drops to 1 and the
                // second one's top edge is 1, so their shared line totals 2 like the outer edges.
                ct.OutsideThickness = new Thickness(2, 2, 0, 1);
                ccTank ct1 = new ccTank();
                ct1.TankNo = "桶号";
                ct1.MaterialNo = "原料编号";
                ct1.MaterialStock = "原料存量";
                ct1.BarrelType = "下料类型";
                ct1.BucketTitle = true;
                ct1.OutsideCornerRadius = new CornerRadius(3, 3, 0, 3);
                ct1.InsideCornerRadius = new CornerRadius(1.5);
                ct1.OutsideThickness = new Thickness(2, 1, 0, 2);
                ct1.InsideThickness = new Thickness(2, 2, 1, 2);
                ct1.RowLineWidth3 = 1.0;
                ct1.RowContentWidth4 = 2.0;

                Grid.SetColumn(ct1, 0);
                Grid.SetRow(ct1, 1);
                GridTanksBody.Children.Add(ct1);

                GridTanksBody.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Star)
                });
            }

            // Header batch control in column 0 with captions and no scale image.
            ccWoBatch cs = new ccWoBatch();
            cs.SettingValue = "设定值";
            cs.ScaleRealValue = "表头读数";
            cs.WorkOrderNo = "工单编号";
            cs.Batch = "批次";
            cs.SetTotalValue = "设定总重";
            cs.ActualTotalValue = "实际总重";
            cs.OutsideCornerRadius = new CornerRadius(3, 3, 0, 3);
            cs.OutsideThickness = new Thickness(2, 2, 0, 2);
            cs.InsideCornerRadius = new CornerRadius(1.5);
            cs.InsideThickness = new Thickness(2, 2, 1, 2);
            cs.RowContentWidth2 = 2.0;
            cs.ScaleImageVisibility = false;
            cs.ScaleDefaultBrush = new SolidColorBrush(Colors.White);

            Grid.SetColumn(cs, 0);
            Grid.SetRow(cs, 0);
            GridWoBatchsBody.Children.Add(cs);

            GridWoBatchsBody.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            // Column i holds station i while the binding index i - 1 addresses ArrStation from
            // zero: station 1 in column 1 binds ArrStation[0], and station 6 binds ArrStation[5].
            for (int i = 1; i <= StationNumber; i++)
            {
                // Each pass adds one column to both grids, so the tank columns stay aligned with
                // the batch columns above them.
                GridWoBatchsBody.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });

                GridTanksBody.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                ccWoBatch ucb = new ccWoBatch();
                ucb.ScaleImageVisibility = true;
                ucb.TitleScale = true;
                ucb.OutsideCornerRadius = new CornerRadius(3, 3, 3, 3);
                // Outer left and right edges are 0 between stations; only the last station (below)
                // gets a right outer edge of 2 to close the row.
                ucb.OutsideThickness = new Thickness(0, 2, 0, 2);
                ucb.InsideCornerRadius = new CornerRadius(1.5);
                ucb.InsideThickness = new Thickness(1, 2, 1, 2);
                ucb.RowContentWidth2 = 2;

                if (i == StationNumber)
                {
                    ucb.InsideThickness = new Thickness(1, 2, 2, 2);
                    ucb.OutsideThickness = new Thickness(0, 2, 2, 2);
                }

                // Paths are formatted with the zero-based station index, so each control reads
                // only its own station.
                ucb.SetBinding(ccWoBatch.WorkOrderNoProperty, string.Format("ArrStation[{0}].Parameter.WorkOrderNo", i - 1));
                ucb.SetBinding(ccWoBatch.BatchProperty, string.Format("ArrStation[{0}].Parameter.CurrentBatch", i - 1));


                // These three bindings are shared by the three multi-bindings below; each one
                // hands IListSum the station's formula models, Number and Each, with a different
                // parameter for each target property.
                Binding FormulaModels = new Binding(string.Format("ArrStation[{0}].FormulaModels", i - 1));
                Binding Number = new Binding(string.Format("ArrStation[{0}].Number", i - 1));
                Binding EachBinding = new Binding(string.Format("ArrStation[{0}].Each", i - 1));
                MultiBinding _BBS = new MultiBinding();
                // N1 shows one decimal with group separators, so a result of 1234.56 appears as
                // 1,234.6 under an en-US culture.
                _BBS.StringFormat = "N1";
                _BBS.Bindings.Add(FormulaModels);
                _BBS.Bindings.Add(Number);
                _BBS.Bindings.Add(EachBinding);
                _BBS.Converter = new IListSum();
                _BBS.ConverterParameter = "S";
                ucb.SetBinding(ccWoBatch.SetTotalValueProperty, _BBS);


                MultiBinding _ABS = new MultiBinding();
                _ABS.StringFormat = "N1";
                _ABS.Bindings.Add(FormulaModels);
                _ABS.Bindings.Add(Number);
                _ABS.Bindings.Add(EachBinding);
                _ABS.Converter = new IListSum();
                _ABS.ConverterParameter = "A";
                ucb.SetBinding(ccWoBatch.ActualTotalValueProperty, _ABS);

                // No StringFormat here, so the converter's result for "BA" goes to BatchAlarm
                // unformatted.
                MultiBinding _BA = new MultiBinding();
                _BA.Bindings.Add(FormulaModels);
                _BA.Bindings.Add(Number);
                _BA.Bindings.Add(EachBinding);
                _BA.Converter = new IListSum();
                _BA.ConverterParameter = "BA";
                ucb.SetBinding(ccWoBatch.BatchAlarmProperty, _BA);



                // Scale reading and set value come from the station's Parameter and are both shown
                // with one decimal.
                Binding Actual = new Binding(string.Format("ArrStation[{0}].Parameter.ActualWeight", i - 1));
                Actual.StringFormat = "N1";
                Binding Set = new Binding(string.Format("ArrStation[{0}].Parameter.SetValue", i - 1));
                Set.StringFormat = "N1";

                ucb.SetBinding(ccWoBatch.ScaleRealValueProperty, Actual);
                ucb.SetBinding(ccWoBatch.SettingValueProperty, Set);
                // Starts with the station's ReweighingOverproof; the tank loop then adds each
                // tank's AlarmOverproof, so with Each at 2 it has 3 inputs before its converter is
                // set.
                MultiBinding _Alarm = new MultiBinding();
                _Alarm.Bindings.Add(new Binding(string.Format("ArrStation[{0}].Alarm.ReweighingOverproof", i - 1)));
                Grid.SetColumn(ucb, i);
                Grid.SetRow(ucb, 0);
                GridWoBatchsBody.Children.Add(ucb);
                // j is both the tank index within the station and the row in the tank grid.
                for (int j = 0; j < Each; j++)
                {
                    ccTank uct = new ccTank();
                    uct.BucketTitle = false;
                    uct.OutsideCornerRadius = new CornerRadius(3, 3, 0, 3);
                    uct.InsideCornerRadius = new CornerRadius(1.5);

                    if (i == StationNumber)
                    {
                        uct.OutsideThickness = new Thickness(0, 2, 2, 1);
                        uct.InsideThickness = new Thickness(0, 2, 2, 2);
                    }
                    else
                    {
                        uct.OutsideThickness = new Thickness(0, 2, 0, 1);
                        uct.InsideThickness = new Thickness(0, 2, 1, 2);
                    }

                    // The first tank keeps a bottom edge of 1 and the last gets a top edge of 1
                    // with a bottom edge of 2; with Each at 2, tank 0 and tank 1 meet on a line
                    // that totals 2.
                    if (j == Each - 1)
                    {
                        if (i == StationNumber)
                        {
                            uct.OutsideThickness = new Thickness(0, 1, 2, 2);
                            uct.InsideThickness = new Thickness(0, 2, 2, 2);
                        }
                        else
                        {
                            uct.OutsideThickness = new Thickness(0, 1, 0, 2);
                            uct.InsideThickness = new Thickness(0, 2, 1, 2);
                        }
                    }
                    uct.RowLineWidth3 = 1.0;
                    uct.RowContentWidth4 = 2.0;
                    uct.ShowBucketLock = Visibility.Visible;
                    // Numbers tanks consecutively from 1 with a fixed step of 2 per station:
                    // station 3, tank index 1 gives 2*2+1+1 = 6, and station 6, tank 1 gives 12.
                    uct.TankNo = (((i - 1) * 2) + j + 1).ToString();


                    // Start, stop and manual commands come from the tank object in ArrStation, so
                    // clicks on the tank control run that tank's commands in the engine.
                    uct.SetBinding(ccTank.CommandStartProperty, string.Format("ArrStation[{0}].Tanks[{1}].ClickCommandStart", i - 1, j));
                    uct.SetBinding(ccTank.CommandStopProperty, string.Format("ArrStation[{0}].Tanks[{1}].ClickCommandStop", i - 1, j));
                    uct.SetBinding(ccTank.CommandManualProperty, string.Format("ArrStation[{0}].Tanks[{1}].ClickCommandManual", i - 1, j));

                    uct.SetBinding(ccTank.TotalElapsedMillisecondsProperty, string.Format("ArrStation[{0}].Tanks[{1}].TotalElapsedMilliseconds", i - 1, j));
                    uct.SetBinding(ccTank.ElapsedMillisecondsProperty, string.Format("ArrStation[{0}].Tanks[{1}].ElapsedMilliseconds", i - 1, j));
                    uct.SetBinding(ccTank.FlowProperty, string.Format("ArrStation[{0}].Tanks[{1}].Flow", i - 1, j));

                    // Frequency and the three weights bind to the station's Parameter rather than
                    // the tank's, so both tanks of a station show the same scale values.
                    uct.SetBinding(ccTank.FrequencyProperty, string.Format("ArrStation[{0}].Parameter.Frequency", i - 1));
                    uct.SetBinding(ccTank.ActualWeightProperty, string.Format("ArrStation[{0}].Parameter.ActualWeight", i - 1));
                    uct.SetBinding(ccTank.WeightProperty, string.Format("ArrStation[{0}].Parameter.Weight", i - 1));
                    uct.SetBinding(ccTank.TareWeightProperty, string.Format("ArrStation[{0}].Parameter.TareWeight", i - 1));

                    uct.SetBinding(ccTank.SpeedProperty, string.Format("ArrStation[{0}].Tanks[{1}].Speed", i - 1, j));
                    uct.SetBinding(ccTank.ActualValueProperty, string.Format("ArrStation[{0}].Tanks[{1}].ActualValue", i - 1, j));

                    // TwoWay, so a set weight entered in the tank control is written back to that
                    // tank's Parameter.SetValue; the other bindings here keep each property's
                    // default mode.
                    Binding _SetWeight = new Binding(string.Format("ArrStation[{0}].Tanks[{1}].Parameter.SetValue", i - 1, j));
                    _SetWeight.Mode = BindingMode.TwoWay;
                    uct.SetBinding(ccTank.SetWeightProperty, _SetWeight);


                    // Adds this tank's alarm to the station's alarm inputs collected in _Alarm.
                    _Alarm.Bindings.Add(new Binding(string.Format("ArrStation[{0}].Tanks[{1}].ReadControlAddress.AlarmOverproof", i - 1, j)));

                    Grid.SetColumn(uct, i);
                    Grid.SetRow(uct, j);
                    GridTanksBody.Children.Add(uct);

                }
                // The converter is attached only after all tank inputs are added; MultiBoolConvert
                // with "BatchAlarm" combines them into ScaleAlarm.
                _Alarm.Converter = new MultiBoolConvert();
                _Alarm.ConverterParameter = "BatchAlarm";
                ucb.SetBinding(ccWoBatch.ScaleAlarmProperty, _Alarm);
            }


        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Ends the whole process, including any foreground threads, rather than only closing
            // this window.
            Environment.Exit(0);
        }

        private void UpDownON_Click(object sender, RoutedEventArgs e)
        {
            // Writes fields "23" and "26" of the PORT hash in database 1 with the literal values
            // shown.
            TIRedis.UpdateHashValue("PORT", "23", "T,1,6");
            TIRedis.UpdateHashValue("PORT", "26", "I,1,6");
        }

        private void UpDownOFF_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Stores two fixed parameter sets in database 0 field by field as text, then reloads
        /// DeviceService.xml. The first set goes to hash "2" and the second to hash "1". Numbers
        /// are written through ToString, so a BaudRate of 9600 is stored as "9600".
        /// </summary>
        private void XML_Click(object sender, RoutedEventArgs e)
        {
            List<DeviceConnect> list = new List<DeviceConnect>();
            DeviceParameter dp = new DeviceParameter();
            dp.Name = "Fatek";
            dp.Model = 0;
            dp.Protocol = 0;
            dp.IP = "192.168.111";
            dp.Port = 500;
            dp.StationNO = 1;
            dp.PortName = "COM1";
            dp.BaudRate = 9600;
            dp.Parity = 0;
            dp.DataBits = 8;
            dp.StopBits = 1;
            dp.PlcModel = 0;
            CRedis.UpdateHashValue("2", "Name", dp.Name);
            CRedis.UpdateHashValue("2", "Model", dp.Model.ToString());
            CRedis.UpdateHashValue("2", "Protocol", dp.Protocol.ToString());
            CRedis.UpdateHashValue("2", "IP", dp.IP);
            CRedis.UpdateHashValue("2", "Port", dp.Port.ToString());
            CRedis.UpdateHashValue("2", "StationNO", dp.StationNO.ToString());
            CRedis.UpdateHashValue("2", "PortName", dp.PortName.ToString());
            CRedis.UpdateHashValue("2", "BaudRate", dp.BaudRate.ToString());
            CRedis.UpdateHashValue("2", "Parity", dp.Parity.ToString());
            CRedis.UpdateHashValue("2", "DataBits", dp.DataBits.ToString());
            CRedis.UpdateHashValue("2", "StopBits", dp.StopBits.ToString());
            CRedis.UpdateHashValue("2", "PlcModel", dp.PlcModel.ToString());
            list.Add(new DeviceConnect()
            {
                Key = 1,
                DeviceParameters = dp,
            }); ;
            // A new object is created so the first entry already in list keeps its own values.
            dp = new DeviceParameter();
            dp.Name = "Table";
            dp.Model = 100;
            dp.Protocol = 0;
            dp.IP = "192.168.114";
            dp.Port = 0;
            dp.StationNO = 1;
            dp.PortName = "COM1";
            dp.BaudRate = 9600;
            dp.Parity = 0;
            dp.DataBits = 8;
            dp.StopBits = 1;
            dp.PlcModel = 0;
            list.Add(new DeviceConnect()
            {
                Key = 2,
                DeviceParameters = dp,
            }); ;
            CRedis.UpdateHashValue("1", "Name", dp.Name);
            CRedis.UpdateHashValue("1", "Model", dp.Model.ToString());
            CRedis.UpdateHashValue("1", "Protocol", dp.Protocol.ToString());
            CRedis.UpdateHashValue("1", "IP", dp.IP);
            CRedis.UpdateHashValue("1", "Port", dp.Port.ToString());
            CRedis.UpdateHashValue("1", "StationNO", dp.StationNO.ToString());
            CRedis.UpdateHashValue("1", "PortName", dp.PortName.ToString());
            CRedis.UpdateHashValue("1", "BaudRate", dp.BaudRate.ToString());
            CRedis.UpdateHashValue("1", "Parity", dp.Parity.ToString());
            CRedis.UpdateHashValue("1", "DataBits", dp.DataBits.ToString());
            CRedis.UpdateHashValue("1", "StopBits", dp.StopBits.ToString());
            CRedis.UpdateHashValue("1", "PlcModel", dp.PlcModel.ToString());
            // Reloads the device list from the XML file; the Redis writes above do not change that
            // file.
            GetXML();
        }

        /// <summary>
        /// Deserializes DeviceService.xml from the executable's base directory into a new list on
        /// every call, so edits to the file are picked up on the next reload.
        /// </summary>
        private void GetXML()
        {
            string xmlPath = AppDomain.CurrentDomain.BaseDirectory + "DeviceService.xml";
            deviceServices = XMLConvert.XMLFileConvertClass<List<DeviceService>>(xmlPath);
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BtnRun_Click(object sender, RoutedEventArgs e)
        {
            WoBatchStation.SystemRun();
        }
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the XML so the reset uses the current file contents, not the ones read at
            // load time.
            GetXML();
            // FirstOrDefault returns null when no service is named "1", and the next line then
            // throws NullReferenceException.
            DeviceService deviceService = deviceServices.Where(n => n.Name == "1").FirstOrDefault();
            // Clears every key in the service's database before reseeding it, so no stale device
            // record survives.
            RServer.RemoveAllKey(deviceService.IP, deviceService.DBIndex);
            // Milliseconds since 1970-01-01, taken from the local clock; it is computed once, so
            // every device written in this click gets the same stamp.
            TimeSpan ts = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            long Millisecond = (long)ts.TotalMilliseconds;
            foreach (Group g in deviceService.Groups)
            {
                foreach (Device d in g.Devices)
                {
                    // The first three fields are single-digit enum codes, followed by "00",
                    // DataType left-aligned in 2, "0", an empty argument padded to two spaces,
                    // four left-aligned 20-wide fields, the timestamp in 13 and ReadMillisecond in
                    // 7. That is 110 characters when every value fits; longer values are not cut
                    // and push the later fields right.
                    string val = string.Format("{0:0}{1:0}{2:0}00{3,-2}0{4,-2}{5,-20}{6,-20}{7,-20}{8,-20}{9,-13}{10,-7}"
                            , (int)TransferMode.In
                            , (int)ConnectState.ON
                            , (int)NotifyPlcRead.NO
                            , d.DataType
                            , ""
                            , d.Address
                            , d.ComCode
                            , d.ComAddr
                            , d.PLCAddr
                            , Millisecond
                            , d.ReadMillisecond
                        );
                    // Overwrites the string stored under the device's key in database 2.
                    PLCRedis.UpdateStringValue(d.Key, val);
                }
            }
        }
        private void IntoBarrel_Click(object sender, RoutedEventArgs e)
        {
            // Passes false to MIntoBarrel; the First button below calls the same method with true.
            WoBatchStation.MIntoBarrel(false);
        }
        private void First_Click(object sender, RoutedEventArgs e)
        {
            WoBatchStation.MIntoBarrel(true);
        }
        private void China_Click(object sender, RoutedEventArgs e)
        {
            WoBatchStation.MConveyor();
        }

        /// <summary>
        /// Only 运行 acts, by starting the engine; every other value is ignored.
        /// </summary>
        private void ccSRun_ccClick(SRunEnum sRun)
        {
            switch (sRun)
            {
                case SRunEnum.运行:
                    WoBatchStation.SystemRun();
                    break;
            }
        }

        private void btnRun_ccRunStateChange(SRunEnum sRun)
        {

        }

        /// <summary>
        /// CLEAN resets the engine and UNIT calls AM; any other button value does nothing.
        /// </summary>
        private void FunBtn_ccClick(FuncButtonEnum FuncButton)
        {
            switch (FuncButton)
            {
                case FuncButtonEnum.CLEAN: WoBatchStation.Reset(); break;
                case FuncButtonEnum.UNIT:
                    WoBatchStation.AM(); break;
            }
        }
    }
}
