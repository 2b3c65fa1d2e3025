/*
 * Exposes a station batch cell's values, alarm flags, meter images and layout sizes as dependency
 * properties, so the cell's XAML and the caller can bind to them. Every property goes through one
 * registration helper with the type's default value and no callback, and the CLR wrappers only
 * call GetValue and SetValue. Values come in through bindings the caller sets on the cell and
 * reach the cell's own parts through LayoutRoot's DataContext; nothing is computed here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonControl
{
    /// <summary>
    /// A station's batch cell of the controller display: work order, batch, set value, the
    /// scale's reading, set and weighed totals, the batch alarm and the scale alarm (meter image).
    /// The header cell (no scale image) shows the titles.
    /// </summary>
    public partial class ccWoBatch : UserControl
    {
        /// <summary>
        /// The constructor takes no parameters so the cell can be created from XAML, and
        /// InitializeComponent has to run before LayoutRoot is used.
        /// </summary>
        public ccWoBatch()
        {
            InitializeComponent();
            // The cell's own parts bind to these properties; the cell itself keeps the caller's
            // DataContext for the bindings set on it.
            LayoutRoot.DataContext = this;
        }

        /// <summary>
        /// Unlike ccTank's helper, this one has no default-value parameter, so each property starts
        /// at default(T): text, images and the brush start null, flags start false and sizes start
        /// at zero.
        /// </summary>
        static DependencyProperty Register<T>(string name)
        {
            return DependencyProperty.Register(name, typeof(T), typeof(ccWoBatch), new PropertyMetadata(default(T)));
        }

        /// <summary>
        /// Each registered name must match the wrapper name below, because bindings find the
        /// dependency property by that name.
        /// </summary>
        public static readonly DependencyProperty WorkOrderNoProperty = Register<string>("WorkOrderNo");
        public static readonly DependencyProperty BatchProperty = Register<string>("Batch");
        /// <summary>
        /// The set value, the scale reading and both totals are strings, so their number format and
        /// unit are the caller's choice. The cell does not add up the totals or compare the reading
        /// with the set value.
        /// </summary>
        public static readonly DependencyProperty SettingValueProperty = Register<string>("SettingValue");
        public static readonly DependencyProperty ScaleRealValueProperty = Register<string>("ScaleRealValue");
        public static readonly DependencyProperty SetTotalValueProperty = Register<string>("SetTotalValue");
        public static readonly DependencyProperty ActualTotalValueProperty = Register<string>("ActualTotalValue");
        /// <summary>
        /// BatchAlarm and ScaleAlarm are separate flags, and neither one sets or clears the other.
        /// </summary>
        public static readonly DependencyProperty BatchAlarmProperty = Register<bool>("BatchAlarm");
        public static readonly DependencyProperty ScaleAlarmProperty = Register<bool>("ScaleAlarm");
        /// <summary>
        /// Meter and MeterRed are two separate image sources that both start null, and the class
        /// itself does not switch between them.
        /// </summary>
        public static readonly DependencyProperty MeterProperty = Register<ImageSource>("Meter");
        public static readonly DependencyProperty MeterRedProperty = Register<ImageSource>("MeterRed");
        public static readonly DependencyProperty ViewContentWidthProperty = Register<string>("ViewContentWidth");
        /// <summary>
        /// The corner radii and thicknesses stay all zero until the caller sets them.
        /// </summary>
        public static readonly DependencyProperty OutsideCornerRadiusProperty = Register<CornerRadius>("OutsideCornerRadius");
        public static readonly DependencyProperty InsideCornerRadiusProperty = Register<CornerRadius>("InsideCornerRadius");
        public static readonly DependencyProperty OutsideThicknessProperty = Register<Thickness>("OutsideThickness");
        public static readonly DependencyProperty InsideThicknessProperty = Register<Thickness>("InsideThickness");
        /// <summary>The share of the width that the values take.</summary>
        public static readonly DependencyProperty RowContentWidth2Property = Register<double>("RowContentWidth2");
        /// <summary>
        /// ScaleImageVisibility is a bool rather than a Visibility, so it starts false.
        /// </summary>
        public static readonly DependencyProperty ScaleImageVisibilityProperty = Register<bool>("ScaleImageVisibility");
        /// <summary>The cell keeps a column for the scale's meter.</summary>
        public static readonly DependencyProperty TitleScaleProperty = Register<bool>("TitleScale");
        /// <summary>
        /// ScaleDefaultBrush stays null until the caller supplies a brush.
        /// </summary>
        public static readonly DependencyProperty ScaleDefaultBrushProperty = Register<Brush>("ScaleDefaultBrush");

        /// <summary>
        /// Bindings and XAML skip these wrappers and set the dependency property directly, so a
        /// setter must not carry logic. Each cast must also match the type passed to Register.
        /// </summary>
        public string WorkOrderNo { get { return (string)GetValue(WorkOrderNoProperty); } set { SetValue(WorkOrderNoProperty, value); } }
        public string Batch { get { return (string)GetValue(BatchProperty); } set { SetValue(BatchProperty, value); } }
        public string SettingValue { get { return (string)GetValue(SettingValueProperty); } set { SetValue(SettingValueProperty, value); } }
        public string ScaleRealValue { get { return (string)GetValue(ScaleRealValueProperty); } set { SetValue(ScaleRealValueProperty, value); } }
        public string SetTotalValue { get { return (string)GetValue(SetTotalValueProperty); } set { SetValue(SetTotalValueProperty, value); } }
        public string ActualTotalValue { get { return (string)GetValue(ActualTotalValueProperty); } set { SetValue(ActualTotalValueProperty, value); } }
        public bool BatchAlarm { get { return (bool)GetValue(BatchAlarmProperty); } set { SetValue(BatchAlarmProperty, value); } }
        public bool ScaleAlarm { get { return (bool)GetValue(ScaleAlarmProperty); } set { SetValue(ScaleAlarmProperty, value); } }
        public ImageSource Meter { get { return (ImageSource)GetValue(MeterProperty); } set { SetValue(MeterProperty, value); } }
        public ImageSource MeterRed { get { return (ImageSource)GetValue(MeterRedProperty); } set { SetValue(MeterRedProperty, value); } }
        public string ViewContentWidth { get { return (string)GetValue(ViewContentWidthProperty); } set { SetValue(ViewContentWidthProperty, value); } }
        public CornerRadius OutsideCornerRadius { get { return (CornerRadius)GetValue(OutsideCornerRadiusProperty); } set { SetValue(OutsideCornerRadiusProperty, value); } }
        public CornerRadius InsideCornerRadius { get { return (CornerRadius)GetValue(InsideCornerRadiusProperty); } set { SetValue(InsideCornerRadiusProperty, value); } }
        public Thickness OutsideThickness { get { return (Thickness)GetValue(OutsideThicknessProperty); } set { SetValue(OutsideThicknessProperty, value); } }
        public Thickness InsideThickness { get { return (Thickness)GetValue(InsideThicknessProperty); } set { SetValue(InsideThicknessProperty, value); } }
        public double RowContentWidth2 { get { return (double)GetValue(RowContentWidth2Property); } set { SetValue(RowContentWidth2Property, value); } }
        public bool ScaleImageVisibility { get { return (bool)GetValue(ScaleImageVisibilityProperty); } set { SetValue(ScaleImageVisibilityProperty, value); } }
        public bool TitleScale { get { return (bool)GetValue(TitleScaleProperty); } set { SetValue(TitleScaleProperty, value); } }
        public Brush ScaleDefaultBrush { get { return (Brush)GetValue(ScaleDefaultBrushProperty); } set { SetValue(ScaleDefaultBrushProperty, value); } }
    }
}
