namespace MenuAuthority.FormsStyle2
{
    public partial class frm_UserFingerManage : frm_template
    {
    }
}
