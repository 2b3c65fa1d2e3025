/*
 * Plain data holder for one channel's parameter row, with no behaviour.
 */
namespace FormSystem.Model
{
    /// <summary>Channel parameters (t_BAS_MachineParameter).</summary>
    public class MachineParametersModel
    {
        public int id { get; set; }
        /// <summary>
        /// Every value after id is nullable, so each can stay unset on its own.
        /// </summary>
        public decimal? Speed2 { get; set; }
        public decimal? Speed3 { get; set; }
        public decimal? Inching { get; set; }
        public decimal? DropDiff { get; set; }
        public decimal? Tolerance { get; set; }
    }
}
