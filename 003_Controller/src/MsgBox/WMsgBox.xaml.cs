using System.Windows;

namespace ControllerLib.MsgBox
{
    /// <summary>The controller display's message box: a title, a text and OK.</summary>
    public partial class WMsgBox : Window
    {
        public WMsgBox(string title, string text)
        {
            InitializeComponent();
            Title = title;
            tbText.Text = text;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
