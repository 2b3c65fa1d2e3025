namespace MIMETIA.Reference.Server
{
    using MIMETIA.Interface.SubEnum;

    /// <summary>
    /// 修飾
    /// </summary>
    internal class NodeValue
    {
        /// <summary>
        /// 是否在操作
        /// </summary>
        public bool IsOperation { get; set; }

        /// <summary>
        /// 讀取返回值Code
        /// </summary>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// 轉換段
        /// </summary>
        public object Value { get; set; }
    }
}
