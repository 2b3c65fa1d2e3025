using MenuAuthority.DAL;

namespace MenuAuthority.BLL
{
    /// <summary>The screens' access to D_Management.</summary>
    public class B_Management : D_Management
    {
    }
}
