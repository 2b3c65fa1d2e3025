namespace ComponentParts
{
    /// <summary>词汇因语言别Code,控件名称,词条对应表</summary>
    public class WordLangMappingModel
    {
        /// <summary>窗体名称</summary>
        public string FormName { get; set; }
        /// <summary>窗体控件名称</summary>
        public string ControlName { get; set; }
        /// <summary>词汇表中词汇 词码</summary>
        public string WordCode { get; set; }
    }
}
