namespace MenuAuthority.Common
{
    /// <summary>
    /// The project's one settings class (FormSystem.Common.Veltevex) under 014's name: the same
    /// settings, user and menu tables, with the WPF menu bar that D_Api builds.
    /// </summary>
    public class Veltevex : FormSystem.Common.Veltevex
    {
        // Held as object: a field of a WPF type would keep the class from loading where WPF is absent.
        static object menuRoot;

        public static System.Windows.Controls.Menu mRootWPF
        {
            get { return (System.Windows.Controls.Menu)menuRoot; }
            set { menuRoot = value; }
        }
    }
}
