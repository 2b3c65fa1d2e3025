/*
 * Plain data holder for one work-group row, with no behaviour.
 */
namespace FormSystem.Model
{
    /// <summary>Work group (t_BAS_Groups).</summary>
    public class GroupsModel
    {
        public string GroupNo { get; set; }
        public string Notes { get; set; }
    }
}
