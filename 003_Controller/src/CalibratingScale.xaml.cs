/*
 * Shows a scale-calibration window for a station object passed in by the caller. The constructor
 * binds the data grid and the result text to that station, then builds one checkbox column for
 * each scale parameter that is not marked empty, each two-way bound by list index to that
 * parameter's Calibrating flag. The start button copies the typed bucket weight and the tolerance
 * into the station's system state and then calls its calibration run, but only while the
 * emergency-stop flag is clear. Closing the window sets the calibrating scale number back to zero.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Common;
using ControllerLib.Business.Component;

namespace Controller
{
    /// <summary>
    /// CalibratingScale.xaml 的交互逻辑
    /// </summary>
    public partial class CalibratingScale : Window
    {
        private Stations WoBatchStation { get; }

        /// <summary>
        /// 狗秤容差
        /// </summary>
        private float AutoCheckScaleTolerance = 0.5f;

        public CalibratingScale(Stations WoBatchStation  , float AutoCheckScaleTolerance)
        {
            InitializeComponent();
            this.AutoCheckScaleTolerance = AutoCheckScaleTolerance;
            this.WoBatchStation = WoBatchStation;
            // Both data contexts are set before the checkbox columns are built, and the grid gets
            // its own context inside the build step.
            dgCalibrating.DataContext = WoBatchStation.calibratingModels;
            tbCheckResult.DataContext = WoBatchStation;
            InitLoadCalibratingScale();
        }

        /// <summary> 
        /// 初始化窗口样式
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Failures in the window style helpers are only logged, so the window still opens with
            // the default title bar.
            try
            {
                // 禁用最小化功能
                WindowFormHelper.DisableMinimize(this);
                // 去掉窗口标题栏中的图标
                WindowFormHelper.RemoveIcon(this);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }


        /// <summary>
        /// 初始化校秤选项
        /// </summary>
        private void InitLoadCalibratingScale()
        {
            try
            {
                if (WoBatchStation.StationParameters != null)
                {
                    ScaleSelectGrid.DataContext = WoBatchStation.StationParameters;
                    // The binding path uses the list index i, not the column number: with
                    // parameters 0, 1 and 2 where 1 is empty, columns 0 and 1 bind to [0] and [2].
                    for (int i = 0; i < WoBatchStation.StationParameters.Count(); i++)
                    {
                        if (!WoBatchStation.StationParameters[i].EmptyScale)
                        {
                            ScaleSelectGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            CheckBox chechbox = new CheckBox();
                            chechbox.Content = WoBatchStation.StationParameters[i].Number.ToString();
                            Binding binding = new Binding($"[{i}].Calibrating");
                            binding.Mode = BindingMode.TwoWay;
                            chechbox.SetBinding(CheckBox.IsCheckedProperty, binding);
                            ScaleSelectGrid.Children.Add(chechbox);
                            // Places the checkbox in the column just added, which is always the
                            // last one.
                            Grid.SetColumn(chechbox, ScaleSelectGrid.ColumnDefinitions.Count - 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs on every close, whether or not a calibration was started.
            WoBatchStation.SystemState.CalibratingScaleNO = 0;
        }

        /// <summary>
        /// 校秤开始按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnScaleCheckStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // While the emergency stop is set, the click does nothing and shows no message.
                if (!WoBatchStation.SystemState.Scram)
                {
                    // Blank text keeps whatever calibrating value the state already holds.
                    if (!string.IsNullOrWhiteSpace(tbBucketWeight.Text))
                    {
                        // Text that passes the character filter but is not a number, such as
                        // "1..2", makes float.Parse throw, and the catch below shows its message.
                        WoBatchStation.SystemState.CalibratingValue = float.Parse(tbBucketWeight.Text);
                    }

                    WoBatchStation.SystemState.Tolerance = AutoCheckScaleTolerance;

                    WoBatchStation?.CalibratingRun();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 重量输入限制为 数字 或 .
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbBucketWeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9.]+");
                // Any typed character other than a digit or a dot marks the event handled, so it
                // is not inserted.
                e.Handled = re.IsMatch(e.Text);
            }
            catch (Exception ex)
            {
               MessageBox.Show(ex.Message);
            }
        }
    }
}
