/*
 * Exposes a hopper cell's display values, images, layout sizes and five commands as dependency
 * properties, so the cell's XAML and the caller can bind to them. Every property is registered
 * through one helper with a default value and no change callback, and the CLR wrappers only call
 * GetValue and SetValue. Values come in through bindings the caller sets on the cell and reach the
 * cell's own parts through LayoutRoot's DataContext. The five ICommand properties carry actions
 * out to the caller, and the class itself raises no events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CommonControl
{
    /// <summary>
    /// A hopper cell of the controller display: number, material, stock and low level, feed mode
    /// and door lock, the set weight (editable), what it has dosed, its speed, flow and times, its
    /// Start/Stop/Manual buttons and, after an overshoot, Continue/Discharge. With BucketTitle it
    /// is the header cell that shows the titles instead.
    /// </summary>
    public partial class ccTank : UserControl
    {
        /// <summary>
        /// The constructor takes no parameters, so the cell can be created from XAML.
        /// InitializeComponent must run first so that LayoutRoot exists before its DataContext is
        /// set.
        /// </summary>
        public ccTank()
        {
            InitializeComponent();
            // The cell's own parts bind to these properties; the cell itself keeps the caller's
            // DataContext for the bindings set on it.
            LayoutRoot.DataContext = this;
        }

        /// <summary>
        /// Registers a property owned by ccTank with the given default. Leaving out value gives
        /// default(T), so strings, images and commands start null, numbers start at 0, flags start
        /// false, and CornerRadius and Thickness start all zero. No callback or coercion is
        /// attached, so a change only reaches whatever binds to the property.
        /// </summary>
        static DependencyProperty Register<T>(string name, T value = default(T))
        {
            return DependencyProperty.Register(name, typeof(T), typeof(ccTank), new PropertyMetadata(value));
        }

        /// <summary>
        /// Each registered name must equal the CLR property name below, because XAML attributes and
        /// bindings find the dependency property by that name.
        /// </summary>
        public static readonly DependencyProperty TankNoProperty = Register<string>("TankNo");
        public static readonly DependencyProperty MaterialNoProperty = Register<string>("MaterialNo");
        /// <summary>
        /// MaterialStock, like the other text values, is a string, so any rounding or unit is the
        /// caller's choice; the cell parses none of them.
        /// </summary>
        public static readonly DependencyProperty MaterialStockProperty = Register<string>("MaterialStock");
        public static readonly DependencyProperty BarrelTypeProperty = Register<string>("BarrelType");
        /// <summary>
        /// ViewContentWidth is also kept as text, and the class itself never reads it.
        /// </summary>
        public static readonly DependencyProperty ViewContentWidthProperty = Register<string>("ViewContentWidth");
        public static readonly DependencyProperty ContinueProperty = Register<string>("Continue");
        public static readonly DependencyProperty BreakProperty = Register<string>("Break");
        /// <summary>
        /// The five commands default to null. The hopper model in this document offers five
        /// matching RelayCommands (ClickCommandStart, ClickCommandStop, ClickCommandManual,
        /// ClickErrorContinue, ClickErrorDischarge), and its Start and Manual commands can execute
        /// only outside automatic mode.
        /// </summary>
        public static readonly DependencyProperty CommandStartProperty = Register<ICommand>("CommandStart");
        public static readonly DependencyProperty CommandStopProperty = Register<ICommand>("CommandStop");
        public static readonly DependencyProperty CommandManualProperty = Register<ICommand>("CommandManual");
        public static readonly DependencyProperty CommandErrorContinueProperty = Register<ICommand>("CommandErrorContinue");
        public static readonly DependencyProperty CommandErrorDischargeProperty = Register<ICommand>("CommandErrorDischarge");
        /// <summary>
        /// The two times are long milliseconds, the same type as the hopper model's
        /// ElapsedMilliseconds and TotalElapsedMilliseconds, so they pass through a binding without
        /// conversion; for example, 2.5 s at the present speed arrives as 2500.
        /// </summary>
        public static readonly DependencyProperty TotalElapsedMillisecondsProperty = Register<long>("TotalElapsedMilliseconds");
        public static readonly DependencyProperty ElapsedMillisecondsProperty = Register<long>("ElapsedMilliseconds");
        /// <summary>
        /// Flow is a double. The hopper model computes it as net weight over total seconds, so 12
        /// over 4 s gives 3, and it gives 0 before any time has passed.
        /// </summary>
        public static readonly DependencyProperty FlowProperty = Register<double>("Flow");
        public static readonly DependencyProperty FrequencyProperty = Register<int>("Frequency");
        /// <summary>
        /// ActualWeight, Weight, TareWeight, ActualValue and SetWeight are separate doubles, and
        /// the cell keeps no relation between them; it does not derive a net value from Weight and
        /// TareWeight.
        /// </summary>
        public static readonly DependencyProperty ActualWeightProperty = Register<double>("ActualWeight");
        public static readonly DependencyProperty WeightProperty = Register<double>("Weight");
        public static readonly DependencyProperty TareWeightProperty = Register<double>("TareWeight");
        /// <summary>
        /// Speed takes the hopper model's int stage value, for example 1 while the big screw runs.
        /// </summary>
        public static readonly DependencyProperty SpeedProperty = Register<int>("Speed");
        public static readonly DependencyProperty ActualValueProperty = Register<double>("ActualValue");
        /// <summary>The hopper doses (its Running).</summary>
        public static readonly DependencyProperty MeasurementProperty = Register<bool>("Measurement");
        /// <summary>The feed mode: screw (true) or belt.</summary>
        public static readonly DependencyProperty BucketTypeProperty = Register<bool>("BucketType");
        /// <summary>
        /// Overproof and ConfirmOverproof are independent flags, and setting one does not change
        /// the other.
        /// </summary>
        public static readonly DependencyProperty OverproofProperty = Register<bool>("Overproof");
        public static readonly DependencyProperty BucketUnLockProperty = Register<bool>("BucketUnLock");
        public static readonly DependencyProperty LowLevelProperty = Register<bool>("LowLevel");
        /// <summary>
        /// The four image sources start null, so they hold no image until the caller supplies one.
        /// </summary>
        public static readonly DependencyProperty HelixProperty = Register<ImageSource>("Helix");
        public static readonly DependencyProperty pulleyProperty = Register<ImageSource>("pulley");
        public static readonly DependencyProperty _LockProperty = Register<ImageSource>("_Lock");
        public static readonly DependencyProperty UnlockProperty = Register<ImageSource>("Unlock");
        public static readonly DependencyProperty SetWeightProperty = Register<double>("SetWeight");
        /// <summary>
        /// BucketTitle defaults to false, so a cell is a hopper cell unless the caller marks it as
        /// the header.
        /// </summary>
        public static readonly DependencyProperty BucketTitleProperty = Register<bool>("BucketTitle");
        /// <summary>An overshoot waits for the operator's Continue or Discharge.</summary>
        public static readonly DependencyProperty ConfirmOverproofProperty = Register<bool>("ConfirmOverproof");
        /// <summary>
        /// The corner radii and thicknesses stay all zero until the caller sets them.
        /// </summary>
        public static readonly DependencyProperty OutsideCornerRadiusProperty = Register<CornerRadius>("OutsideCornerRadius");
        public static readonly DependencyProperty InsideCornerRadiusProperty = Register<CornerRadius>("InsideCornerRadius");
        public static readonly DependencyProperty OutsideThicknessProperty = Register<Thickness>("OutsideThickness");
        public static readonly DependencyProperty InsideThicknessProperty = Register<Thickness>("InsideThickness");
        /// <summary>The height of the line under the hopper number, in pixels.</summary>
        public static readonly DependencyProperty RowLineWidth3Property = Register<double>("RowLineWidth3");
        /// <summary>The share of the height that the values and buttons take (the title rows take 1 each).</summary>
        public static readonly DependencyProperty RowContentWidth4Property = Register<double>("RowContentWidth4");
        /// <summary>
        /// This is the only property that does not start at its type's default: it starts
        /// Collapsed, so whatever binds to it starts collapsed until the caller sets Visible.
        /// </summary>
        public static readonly DependencyProperty ShowBucketLockProperty = Register("ShowBucketLock", Visibility.Collapsed);

        /// <summary>
        /// The wrappers only call GetValue and SetValue. Bindings and XAML set the dependency
        /// property directly and skip the wrappers, so logic placed in a setter would not run on
        /// binding updates.
        /// </summary>
        public string TankNo { get { return (string)GetValue(TankNoProperty); } set { SetValue(TankNoProperty, value); } }
        public string MaterialNo { get { return (string)GetValue(MaterialNoProperty); } set { SetValue(MaterialNoProperty, value); } }
        public string MaterialStock { get { return (string)GetValue(MaterialStockProperty); } set { SetValue(MaterialStockProperty, value); } }
        public string BarrelType { get { return (string)GetValue(BarrelTypeProperty); } set { SetValue(BarrelTypeProperty, value); } }
        public string ViewContentWidth { get { return (string)GetValue(ViewContentWidthProperty); } set { SetValue(ViewContentWidthProperty, value); } }
        public string Continue { get { return (string)GetValue(ContinueProperty); } set { SetValue(ContinueProperty, value); } }
        public string Break { get { return (string)GetValue(BreakProperty); } set { SetValue(BreakProperty, value); } }
        public ICommand CommandStart { get { return (ICommand)GetValue(CommandStartProperty); } set { SetValue(CommandStartProperty, value); } }
        public ICommand CommandStop { get { return (ICommand)GetValue(CommandStopProperty); } set { SetValue(CommandStopProperty, value); } }
        public ICommand CommandManual { get { return (ICommand)GetValue(CommandManualProperty); } set { SetValue(CommandManualProperty, value); } }
        public ICommand CommandErrorContinue { get { return (ICommand)GetValue(CommandErrorContinueProperty); } set { SetValue(CommandErrorContinueProperty, value); } }
        public ICommand CommandErrorDischarge { get { return (ICommand)GetValue(CommandErrorDischargeProperty); } set { SetValue(CommandErrorDischargeProperty, value); } }
        /// <summary>
        /// Each cast must match the type passed to Register, because reading a long property as an
        /// int would throw InvalidCastException on unboxing.
        /// </summary>
        public long TotalElapsedMilliseconds { get { return (long)GetValue(TotalElapsedMillisecondsProperty); } set { SetValue(TotalElapsedMillisecondsProperty, value); } }
        public long ElapsedMilliseconds { get { return (long)GetValue(ElapsedMillisecondsProperty); } set { SetValue(ElapsedMillisecondsProperty, value); } }
        public double Flow { get { return (double)GetValue(FlowProperty); } set { SetValue(FlowProperty, value); } }
        public int Frequency { get { return (int)GetValue(FrequencyProperty); } set { SetValue(FrequencyProperty, value); } }
        public double ActualWeight { get { return (double)GetValue(ActualWeightProperty); } set { SetValue(ActualWeightProperty, value); } }
        public double Weight { get { return (double)GetValue(WeightProperty); } set { SetValue(WeightProperty, value); } }
        public double TareWeight { get { return (double)GetValue(TareWeightProperty); } set { SetValue(TareWeightProperty, value); } }
        public int Speed { get { return (int)GetValue(SpeedProperty); } set { SetValue(SpeedProperty, value); } }
        public double ActualValue { get { return (double)GetValue(ActualValueProperty); } set { SetValue(ActualValueProperty, value); } }
        public bool Measurement { get { return (bool)GetValue(MeasurementProperty); } set { SetValue(MeasurementProperty, value); } }
        public bool BucketType { get { return (bool)GetValue(BucketTypeProperty); } set { SetValue(BucketTypeProperty, value); } }
        public bool Overproof { get { return (bool)GetValue(OverproofProperty); } set { SetValue(OverproofProperty, value); } }
        public bool BucketUnLock { get { return (bool)GetValue(BucketUnLockProperty); } set { SetValue(BucketUnLockProperty, value); } }
        public bool LowLevel { get { return (bool)GetValue(LowLevelProperty); } set { SetValue(LowLevelProperty, value); } }
        public ImageSource Helix { get { return (ImageSource)GetValue(HelixProperty); } set { SetValue(HelixProperty, value); } }
        public ImageSource pulley { get { return (ImageSource)GetValue(pulleyProperty); } set { SetValue(pulleyProperty, value); } }
        public ImageSource _Lock { get { return (ImageSource)GetValue(_LockProperty); } set { SetValue(_LockProperty, value); } }
        public ImageSource Unlock { get { return (ImageSource)GetValue(UnlockProperty); } set { SetValue(UnlockProperty, value); } }
        public double SetWeight { get { return (double)GetValue(SetWeightProperty); } set { SetValue(SetWeightProperty, value); } }
        public bool BucketTitle { get { return (bool)GetValue(BucketTitleProperty); } set { SetValue(BucketTitleProperty, value); } }
        public bool ConfirmOverproof { get { return (bool)GetValue(ConfirmOverproofProperty); } set { SetValue(ConfirmOverproofProperty, value); } }
        public CornerRadius OutsideCornerRadius { get { return (CornerRadius)GetValue(OutsideCornerRadiusProperty); } set { SetValue(OutsideCornerRadiusProperty, value); } }
        public CornerRadius InsideCornerRadius { get { return (CornerRadius)GetValue(InsideCornerRadiusProperty); } set { SetValue(InsideCornerRadiusProperty, value); } }
        public Thickness OutsideThickness { get { return (Thickness)GetValue(OutsideThicknessProperty); } set { SetValue(OutsideThicknessProperty, value); } }
        public Thickness InsideThickness { get { return (Thickness)GetValue(InsideThicknessProperty); } set { SetValue(InsideThicknessProperty, value); } }
        public double RowLineWidth3 { get { return (double)GetValue(RowLineWidth3Property); } set { SetValue(RowLineWidth3Property, value); } }
        public double RowContentWidth4 { get { return (double)GetValue(RowContentWidth4Property); } set { SetValue(RowContentWidth4Property, value); } }
        public Visibility ShowBucketLock { get { return (Visibility)GetValue(ShowBucketLockProperty); } set { SetValue(ShowBucketLockProperty, value); } }
    }
}
