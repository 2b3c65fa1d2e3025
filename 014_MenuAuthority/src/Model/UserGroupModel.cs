/*
 * Holds a user group's number, names and notes; IsValid is an int, not a bool.
 */
namespace MenuAuthority.Model
{
    public class UserGroupModel
    {
        public string GroupNo { get; set; }
        public string GroupName { get; set; }
        public string GroupNameText { get; set; }
        public string Notes { get; set; }
        public int IsValid { get; set; }
    }
}
