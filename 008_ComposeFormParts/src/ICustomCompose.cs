/*
 * WPF UserControl with empty overridable methods for logging in through an IMenuCompose and for
 * changing language.
 */
using System.Windows.Controls;

namespace ComponentParts
{
    public class ICustomCompose: System.Windows.Controls.UserControl
    {
        public ICustomCompose()
        {
        }
        public virtual void IMenuLogin(IMenuCompose IMenuAuth)
        {

        }

        public virtual void IChangeLanguage()
        {
            
        }
    }
}
