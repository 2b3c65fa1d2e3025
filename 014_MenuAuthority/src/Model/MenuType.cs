namespace MenuAuthority.Model
{
    /// <summary>The Type of a menu row: the WPF menu shows types from 1 on; 9 is a language item.</summary>
    public enum MenuType
    {
        Menu = 1,
        Language = 9
    }
}
