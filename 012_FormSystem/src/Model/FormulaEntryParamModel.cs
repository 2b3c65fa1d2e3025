/*
 * Data holder that joins a formula entry (type, material, formula code and version, weight) with
 * one parameter row for a machine: three speeds, tolerance, drop difference and inching value.
 * Every member is a get/set pair over a private field with no checks, so any value is stored as
 * given.
 */
namespace FormSystem.Model
{
    public class FormulaEntryParamModel
    {
        #region Model
        private int _EntryID;
        /// <summary>
        /// String fields start as empty strings, so a fresh instance returns "" rather than null
        /// until a caller assigns null.
        /// </summary>
        private string _FormulaType = string.Empty;
        private string _MaterialNo = string.Empty;
        private string _MFormulaGUID = string.Empty;
        private string _FormulaCode = string.Empty;
        private string _FormulaVersion = string.Empty;
        /// <summary>
        /// Times are kept as text; no parsing or format check happens here, so callers must agree
        /// on the format.
        /// </summary>
        private string _UpdateTime = string.Empty;
        private string _CreateTime = string.Empty;
        /// <summary>
        /// Decimal and int fields default to zero when not set.
        /// </summary>
        private decimal _MaterialWeight;
        private int _ParamID;
        private decimal _Speed1;
        private decimal _Speed2;
        private decimal _Speed3;
        private decimal _Tolerance;
        private decimal _DropDiff;
        private decimal _Inching;
        private int _MachineID;
        /// <summary>
        /// EntryID and ParamID are independent values; nothing here ties one to the other.
        /// </summary>
        public int EntryID
        {
            set { _EntryID = value; }
            get { return _EntryID; }
        }
        public int ParamID
        {
            set { _ParamID = value; }
            get { return _ParamID; }
        }
        public int MachineID
        {
            set { _MachineID = value; }
            get { return _MachineID; }
        }
        public string FormulaType
        {
            set { _FormulaType = value; }
            get { return _FormulaType; }
        }
        public string MaterialNo
        {
            set { _MaterialNo = value; }
            get { return _MaterialNo; }
        }
        public string MFormulaGUID
        {
            set { _MFormulaGUID = value; }
            get { return _MFormulaGUID; }
        }
        public string FormulaCode
        {
            set { _FormulaCode = value; }
            get { return _FormulaCode; }
        }
        public string FormulaVersion
        {
            set { _FormulaVersion = value; }
            get { return _FormulaVersion; }
        }
       
        public string UpdateTime
        {
            set { _UpdateTime = value; }
            get { return _UpdateTime; }
        }
        public string CreateTime
        {
            set { _CreateTime = value; }
            get { return _CreateTime; }
        }
        public decimal MaterialWeight
        {
            set { _MaterialWeight = value; }
            get { return _MaterialWeight; }
        }
        public decimal Speed1
        {
            set { _Speed1 = value; }
            get { return _Speed1; }
        }
        public decimal Speed2
        {
            set { _Speed2 = value; }
            get { return _Speed2; }
        }
        public decimal Speed3
        {
            set { _Speed3 = value; }
            get { return _Speed3; }
        }
        public decimal Tolerance
        {
            set { _Tolerance = value; }
            get { return _Tolerance; }
        }
        public decimal DropDiff
        {
            set { _DropDiff = value; }
            get { return _DropDiff; }
        }
        public decimal Inching
        {
            set { _Inching = value; }
            get { return _Inching; }
        }
        /// <summary>
        /// Unlike the other string members, this auto-property has no initializer, so it is null
        /// until assigned.
        /// </summary>
        public string BucketNo { set; get; }
        #endregion Model
    }
}
