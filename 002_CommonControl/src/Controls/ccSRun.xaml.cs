/*
 * Turns six bound flags into one run state and turns button clicks into run commands. The
 * constructor builds a MultiBinding over the flags, each sourced from the control itself. Its
 * converter yields State, and the converter's own event is passed on as ccRunStateChange. The
 * Pause flag also sets the pause button's caption through its change callback, and the pause click
 * reads the same flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CommonControl.UserClass;

namespace CommonControl
{
    /// <summary>
    /// The line's run buttons. The state shown (State, SRunEnum) follows the flags Auto, Ready,
    /// Running, Pause, Error and Scram; each change of them raises ccRunStateChange. The buttons
    /// raise ccClick: Start, Pause (PauseCancel while paused) and ReturnToChar (the manual window).
    /// </summary>
    public partial class ccSRun : UserControl
    {
        public delegate void OnClickEventArgs(SRunEnum sRun);

        public event OnClickEventArgs ccClick;

        public event OnClickEventArgs ccRunStateChange;

        public ccSRun()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
            // The converter's event is forwarded, so listeners subscribe to the control, and the
            // null check lets the control run with no listener.
            var toState = new BoolMultiConvertEnum();
            toState.ccRunStateChange += sRun => ccRunStateChange?.Invoke(sRun);
            var state = new MultiBinding { Converter = toState };
            // MultiBinding hands values to the converter in the order the bindings are added, so
            // the order of this list is part of the converter's contract.
            foreach (string flag in new[] { "Auto", "Ready", "Running", "Pause", "Error", "Scram" })
                state.Bindings.Add(new Binding(flag) { Source = this });
            // State is bound, not stored: a direct SetValue on State would replace this binding
            // with a local value.
            SetBinding(StateProperty, state);
        }

        static DependencyProperty Register<T>(string name, PropertyChangedCallback changed = null)
        {
            return DependencyProperty.Register(name, typeof(T), typeof(ccSRun), new PropertyMetadata(default(T), changed));
        }

        public static readonly DependencyProperty AutoProperty = Register<bool>("Auto");
        public static readonly DependencyProperty ReadyProperty = Register<bool>("Ready");
        public static readonly DependencyProperty RunningProperty = Register<bool>("Running");
        public static readonly DependencyProperty PauseProperty = Register<bool>("Pause",
            (d, e) => ((ccSRun)d).btnPause.Content = (bool)e.NewValue ? "取消暂停" : "暂停");
        public static readonly DependencyProperty ErrorProperty = Register<bool>("Error");
        public static readonly DependencyProperty ScramProperty = Register<bool>("Scram");
        public static readonly DependencyProperty StateProperty = Register<SRunEnum>("State");

        public bool Auto { get { return (bool)GetValue(AutoProperty); } set { SetValue(AutoProperty, value); } }
        public bool Ready { get { return (bool)GetValue(ReadyProperty); } set { SetValue(ReadyProperty, value); } }
        public bool Running { get { return (bool)GetValue(RunningProperty); } set { SetValue(RunningProperty, value); } }
        public bool Pause { get { return (bool)GetValue(PauseProperty); } set { SetValue(PauseProperty, value); } }
        public bool Error { get { return (bool)GetValue(ErrorProperty); } set { SetValue(ErrorProperty, value); } }
        public bool Scram { get { return (bool)GetValue(ScramProperty); } set { SetValue(ScramProperty, value); } }
        public SRunEnum State { get { return (SRunEnum)GetValue(StateProperty); } set { SetValue(StateProperty, value); } }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            ccClick?.Invoke(SRunEnum.Start);
        }

        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            // Pause is read at click time, so a click while paused asks to cancel the pause.
            ccClick?.Invoke(Pause ? SRunEnum.PauseCancel : SRunEnum.Pause);
        }

        private void Manual_Click(object sender, RoutedEventArgs e)
        {
            ccClick?.Invoke(SRunEnum.ReturnToChar);
        }
    }
}
