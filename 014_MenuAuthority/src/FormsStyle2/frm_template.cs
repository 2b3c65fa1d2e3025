using MenuAuthority.Common;

namespace MenuAuthority.FormsStyle2
{
    /// <summary>
    /// Base of the 014 screens: the 008 base form (glossary translation and rights) in the current
    /// language, sharing its glossary with Veltevex, with a word lookup that answers null when the
    /// glossary has no word, and a callback the screen's opener listens to.
    /// </summary>
    public class frm_template : ComponentParts.IFrmTemp
    {
        public delegate void DelegEventCommon(string[] p);

        /// <summary>Raised by the screen (DoDelegEventCommon) when its work is saved.</summary>
        public event DelegEventCommon delegEventCommon;

        public frm_template()
        {
            Veltevex.rdServer = rdServer;
            Veltevex.rhdb14 = rhdb14;
            Veltevex.rhdb15 = rhdb15;
            // The language the menu last chose.
            if (!string.IsNullOrEmpty(Veltevex.Language)) FrmLanguage = Veltevex.Language;
        }

        /// <summary>The word for the code in the form's language, null when there is none.</summary>
        protected new string GetWordTextByCode(string wordCode)
        {
            string word = base.GetWordTextByCode(wordCode);
            return string.IsNullOrEmpty(word) ? null : word;
        }

        public void DoDelegEventCommon(string[] p)
        {
            if (delegEventCommon != null) delegEventCommon(p);
        }
    }
}
