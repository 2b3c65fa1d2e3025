/*
 * Plain holder of string values, one per control: big and small run, low speed, leakproof, jog,
 * vibrate and jog frequency, the last three also having separate on and off values. It has no
 * logic or validation, so any property left unset stays null.
 */
namespace ControllerLib.Business.Model
{
    public class ControlAddress
    {
        public string BigRun { get; set; }      // 大粉开关
        public string LowSpeed { get; set; }    // 低速开关
        public string SmallRun { get; set; }    // 小粉开关
        public string Leakproof { get; set; }   // 微漏开关
        public string InchRun { get; set; }     // 点动开关
        public string Vibrate { get; set; }     // 震动开关
        public string VibrateON { get; set; }   // 震动开关开
        public string VibrateOFF { get; set; }  // 震动开关关
        public string InchON { get; set; }      // 点动开关开
        public string InchOFF { get; set; }     // 点动开关关
        public string FrequencyInchRun { get; set; }    // 点动频率
        public string FrequencyInchRunON { get; set; }  // 点动频率开
        public string FrequencyInchRunOFF { get; set; } // 点动频率关
    }
}
