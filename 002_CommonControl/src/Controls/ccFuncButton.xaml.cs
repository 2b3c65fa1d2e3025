using System.Windows;
using System.Windows.Controls;

namespace CommonControl
{
    /// <summary>
    /// The function buttons of the controller display: Reset, order cut (ZhongZhi), jump (ChaDan)
    /// and auto/manual (AM, its image following the AM flag). A click raises ccClick with the
    /// button.
    /// </summary>
    public partial class ccFuncButton : UserControl
    {
        public delegate void OnClickEventArgs(FuncButtonEnum FuncButton);

        public event OnClickEventArgs ccClick;

        public ccFuncButton()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        /// <summary>The line is in automatic mode.</summary>
        public static readonly DependencyProperty AMProperty = DependencyProperty.Register("AM", typeof(bool), typeof(ccFuncButton), new PropertyMetadata(false));

        public bool AM { get { return (bool)GetValue(AMProperty); } set { SetValue(AMProperty, value); } }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ccClick?.Invoke((FuncButtonEnum)((Button)sender).Tag);
        }
    }
}
