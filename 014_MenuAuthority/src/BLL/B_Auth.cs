using MenuAuthority.DAL;

namespace MenuAuthority.BLL
{
    /// <summary>The screens' access to D_Auth.</summary>
    public class B_Auth : D_Auth
    {
    }
}
