/*
 * Holds process-wide machine settings as static properties with fixed defaults, which every caller
 * reads and changes in common.
 */
namespace ControllerLib.Business.Component
{
    public static class MachineAttribute
    {
        public static bool ContinuousProduction { get; set; } = true;
        public static int MachineID { get; set; } = 1;
        public static bool TotalCheck { get; set; } = true;
        public static bool ConfirmOverproof { get; set; } = false;
    }
}
