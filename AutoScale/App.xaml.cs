using System;
using System.Windows;

namespace AutoScale
{
    public partial class App : Application
    {
        /// <summary>
        /// The controller engine's I/O loops and the display's dongle check run on foreground
        /// threads that never end, so the program ends with its window.
        /// </summary>
        void App_Exit(object sender, ExitEventArgs e)
        {
            Environment.Exit(e.ApplicationExitCode);
        }
    }
}
