/*
 * A single boolean with a change event. The setter raises ValueChange only when the value actually
 * flips, passing the index fixed at construction, so one handler can serve several StateValue
 * instances.
 */
using System;

namespace Opc.Ua.Reference.Client.Handshake
{
    /// <summary>
    /// 数据值
    /// </summary>
    public class StateValue
    {
        /// <summary>
        /// Set once by the constructor and reported with every change.
        /// </summary>
        private int AttributeIndex { get; }
        public delegate void ValueChangeEventArgs(int AttributeIndex, bool Value);

        public event ValueChangeEventArgs ValueChange;
        /// <summary>
        /// 0:数据值
        /// </summary>
        private bool _Value = false;
        public StateValue(int Index)
        {
            AttributeIndex = Index;
        }
        public bool Value
        {
            get
            {
                return _Value;
            }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    ValueChange?.Invoke(AttributeIndex, value);
                }
            }
        }
    }
}
