/*
 * Plain data holder for one shift row, with no behaviour or validation.
 */
namespace FormSystem.Model
{
    /// <summary>Shift (t_BAS_Shifts).</summary>
    public class ShiftsModel
    {
        public string GUID { get; set; }
        public string ShiftNo { get; set; }
        public string Notes { get; set; }
    }
}
