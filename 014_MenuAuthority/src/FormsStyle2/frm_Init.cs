namespace MenuAuthority.FormsStyle2
{
    public partial class frm_Init : frm_template
    {
    }
}
