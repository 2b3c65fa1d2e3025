using MenuAuthority.DAL;

namespace MenuAuthority.BLL
{
    /// <summary>The screens' access to D_User.</summary>
    public class B_User : D_User
    {
    }
}
