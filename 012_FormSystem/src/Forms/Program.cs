using System;
using System.Windows.Forms;

namespace FormSystem.Forms
{
    static class Program
    {
        /// <summary>Opens the weighing-history screen (M013) with the settings of FormSystem.exe.config.</summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new frm_Rpt_WeighingRecord());
        }
    }
}
