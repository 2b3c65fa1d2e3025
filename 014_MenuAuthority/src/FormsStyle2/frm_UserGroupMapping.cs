namespace MenuAuthority.FormsStyle2
{
    public partial class frm_UserGroupMapping : frm_template
    {
    }
}
