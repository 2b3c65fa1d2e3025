/*
 * WinForms form that only stores state: a language code and a list of permission strings, each a
 * plain settable property, plus an overridable OperationComplete event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ComponentParts
{
    public class IFormManageCompose: Form
    {
        /// <summary>
        /// Nothing in this class raises it, and it starts with no handlers.
        /// </summary>
        public virtual event Action<string> OperationComplete = null;
        private string _FrmLanguage;
        private List<string> _FrmAutoList = new List<string>();

        public IFormManageCompose()
        {

        }

        public List<string> FrmAutoList
        {
            get
            {
                return _FrmAutoList;
            }
            set
            {
                this._FrmAutoList = value;
            }
        }

        public string FrmLanguage
        {
            get
            {
                return _FrmLanguage;
            }
            set
            {
                _FrmLanguage = value;
            }
        }
    }
}
