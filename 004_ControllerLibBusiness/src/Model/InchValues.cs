/*
 * Plain holder pairing a jog state and a group with a live weight kept as Decimal.
 */
using System;

namespace ControllerLib.Business.Model
{
    public class InchValues
    {
        public int RNum { get; set; }
        public int InchOn { get; set; }
        /// <summary>
        /// 实时重量
        /// </summary>
        public Decimal Weight { get; set; }
        /// <summary>
        /// 组
        /// </summary>
        public string HGroup { get; set; }

    }
}
