/*
 * Data record tying one stored finger template string to a user through UserNo.
 */
namespace MenuAuthority.Model
{
    public class UserFingerModel
    {
        public int ID { get; set; }
        public string UserNo { get; set; }
        public int FingerFPID { get; set; }
        public string FingerTemplate { get; set; }
        public string Notes { get; set; }
    }
}
