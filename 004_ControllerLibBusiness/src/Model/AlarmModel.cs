namespace ControllerLib.Business.Model
{
    /// <summary>
    /// One alarm message. No property is validated, so strings stay null until the caller sets
    /// them, and ClientHandle starts at 0.
    /// </summary>
    public class AlarmModel
    {
        public int ClientHandle { get; set; }
        /// <summary>
        /// 报警语言代码
        /// </summary>
        public string LanguageCode { get; set; }
        /// <summary>
        /// 报警类型
        /// </summary>
        public string AlarmType { get; set; }
        /// <summary>
        /// 报警描述
        /// </summary>
        public string Description { get; set; }
    }
}
