/*
 * Plain data holder for one recipe header row, with no behaviour; callers fill and read each
 * property directly.
 */
namespace FormSystem.Model
{
    /// <summary>Recipe header (t_MFG_Formula).</summary>
    public class FormulaModel
    {
        public string GUID { get; set; }
        public string FormulaCode { get; set; }
        public string FormulaVersion { get; set; }
        public string FormulaName { get; set; }
        public string FormulaGroupNo { get; set; }
        /// <summary>
        /// MachineCode is the one integer key here; the other identifiers are strings.
        /// </summary>
        public int MachineCode { get; set; }
        public decimal MaterialTotalWeight { get; set; }
    }
}
