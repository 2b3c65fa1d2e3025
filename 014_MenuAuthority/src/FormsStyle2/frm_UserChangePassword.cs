namespace MenuAuthority.FormsStyle2
{
    public partial class frm_UserChangePassword : frm_template
    {
    }
}
