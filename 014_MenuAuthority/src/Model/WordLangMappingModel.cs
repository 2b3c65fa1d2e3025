/*
 * Links a control on a named form to a word code; it holds data only.
 */
using System.Runtime.CompilerServices;

namespace MenuAuthority.Model
{
    public class WordLangMappingModel
    {
        public string FormName { get; set; }
        public string ControlName{ get; set; }
        public string WordCode { get; set; }
    }
}
