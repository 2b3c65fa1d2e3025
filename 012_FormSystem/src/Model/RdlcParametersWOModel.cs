namespace FormSystem.Model
{
    /// <summary>
    /// Parameters of the work-order sheet (Reports/WorkOrder.rdlc), each sent as the report
    /// parameter of its name; B_BatchReport.GetRdlcParameters gives their values.
    /// </summary>
    public class RdlcParametersWOModel
    {
        public string WOBeginTime { get; set; }
        public string WOFinishTime { get; set; }
        public string FormulaCreateTime { get; set; }
    }
}
