/*
 * Declares a delegate type for callbacks that receive a tank number, a change kind and a string
 * value.
 */
using ControllerLib.Business.Model.CommonEnum;

namespace ControllerLib.Business.Model
{
    /// <summary>
    /// 事件
    /// </summary>
    public class CommonEvent
    {
        public delegate void BarcodeTankNoEventArgs(int TankNo, TankChangeTypeEnum tankChangeTypeEnum, string Value);
    }
}
