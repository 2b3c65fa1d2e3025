/*
 * Holds one configuration record as plain get/set properties: a group code and item that locate a
 * setting, its value, a display title, a language word code and a serial number. Nothing is
 * checked or converted, so unset strings stay null and the id stays 0.
 */
namespace AutoScale.Model
{
    public class AppConfigModel
    {
        /// <summary>
        /// Each backing field is read and written only through its matching property, with no
        /// validation.
        /// </summary>
        private int _id;
        private string _groupcode;
        private string _configitem;
        private string _configvalue;
        private string _configtitle;
        private string _languagewordcode;
        //配置项定义表记录流水号
        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 配置分组
        /// </summary>
        public string GroupCode
        {
            set { _groupcode = value; }
            get { return _groupcode; }
        }
        /// <summary>
        /// 配置参数
        /// </summary>
        public string ConfigItem
        {
            set { _configitem = value; }
            get { return _configitem; }
        }
        /// <summary>
        /// 配置参数值
        /// </summary>
        public string ConfigValue
        {
            // Kept as a string whatever kind of setting it holds; no parsing happens here.
            set { _configvalue = value; }
            get { return _configvalue; }
        }
        /// <summary>
        /// 配置项名称
        /// </summary>
        public string ConfigTitle
        {
            set { _configtitle = value; }
            get { return _configtitle; }
        }
        /// <summary>
        /// 多语言单词编码
        /// </summary>
        public string LanguageWordCode
        {
            set { _languagewordcode = value; }
            get { return _languagewordcode; }
        }
        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNumber { get; set; }
    }
}
