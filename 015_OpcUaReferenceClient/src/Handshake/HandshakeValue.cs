/*
 * Holds the five boolean signals of one handshake and raises ValueChange only when a setter
 * actually flips a value. Each property reports a fixed index: 0 SinglePoint, 1 Start, 2 Request,
 * 3 Receive, 4 Complete. Subscribers switch on that number, not on the property.
 */
namespace Opc.Ua.Reference.Client.Handshake
{
    /// <summary>
    /// 握手数据值
    /// </summary>
    public class HandshakeValue
    {
        /// <summary>
        /// 1：启动
        /// </summary>
        private bool _Start = false;
        /// <summary>
        /// 2：请求
        /// </summary>
        private bool _Request = false;
        /// <summary>
        /// 3：接收
        /// </summary>
        private bool _Receive = false;
        /// <summary>
        /// 4：完成
        /// </summary>
        private bool _Complete = false;
        /// <summary>
        /// 0：独立点位
        /// </summary>
        private bool _SinglePoint = false;
        /// <summary>
        /// Handlers get the changed property's index and its new value; the index is the only way
        /// to tell which property changed.
        /// </summary>
        public delegate void ValueChangeEventArgs(int AttributeIndex, bool Value);

        public event ValueChangeEventArgs ValueChange;

        public bool Start
        {
            get
            {
                return _Start;
            }
            set
            {
                // Assigning the current value again does nothing, so repeatedly writing an
                // unchanged reading never re-fires ValueChange.
                if (_Start != value)
                {
                    // The field is updated before the event is raised, so a handler reading Start
                    // already sees the new value.
                    _Start = value;
                    ValueChange?.Invoke(1, value);
                }
            }
        }
        public bool Request
        {
            get
            {
                return _Request;
            }
            set
            {
                if (_Request != value)
                {
                    _Request = value;
                    ValueChange?.Invoke(2, value);
                }
            }
        }
        public bool Receive
        {
            get
            {
                return _Receive;
            }
            set
            {
                if (_Receive != value)
                {
                    _Receive = value;
                    ValueChange?.Invoke(3, value);
                }
            }
        }
        public bool Complete
        {
            get
            {
                return _Complete;
            }
            set
            {
                if (_Complete != value)
                {
                    _Complete = value;
                    ValueChange?.Invoke(4, value);
                }
            }
        }
        public bool SinglePoint
        {
            get
            {
                return _SinglePoint;
            }
            set
            {
                if (_SinglePoint != value)
                {
                    _SinglePoint = value;
                    ValueChange?.Invoke(0, value);
                }
            }
        }
    }
}
