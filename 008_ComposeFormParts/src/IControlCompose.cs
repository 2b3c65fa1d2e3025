using System.Windows.Controls;

namespace ComposeFormParts
{
    /// <summary>
    /// WPF user control base whose language and menu-login hooks do nothing until a derived control
    /// overrides them.
    /// </summary>
    public class IControlCompose: System.Windows.Controls.UserControl
    {
        public IControlCompose()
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
