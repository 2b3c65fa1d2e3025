/*
 * Declares a WPF control whose static constructor points its default style key at its own type, so
 * a theme style supplies its look.
 */
using System.Windows;
using System.Windows.Controls;

namespace Controller
{
    public class ccTest : Control
    {
        static ccTest()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ccTest), new FrameworkPropertyMetadata(typeof(ccTest)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
