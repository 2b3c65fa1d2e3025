/*
 * Holds one translation entry pairing a control name and code with a language code and that
 * language's text.
 */
using System.Runtime.CompilerServices;

namespace MenuAuthority.Model
{
    public class WordCodeModel
    {
        public string ControlName { get; set; } // 控件名
        public string Code { get; set; } // 代码
        public string LanguageCode { get; set; } // 语言代码
        public string LanguageText { get; set; } // 语言译码
    }
}
