using System.Collections.Generic;
using System.Windows;
using ControllerLib.Business.Component;

namespace Controller
{
    /// <summary>
    /// The manual window of the controller display (the run button in manual mode): the engine's
    /// manual moves, which it refuses in automatic mode or on an emergency stop.
    /// </summary>
    public partial class Manual : Window
    {
        private readonly Stations WoBatchStation;

        public Manual(Stations WoBatchStation, Dictionary<string, string> systemConfig)
        {
            InitializeComponent();
            this.WoBatchStation = WoBatchStation;
        }

        private void First_Click(object sender, RoutedEventArgs e)
        {
            WoBatchStation.MIntoBarrel(true);
        }

        private void IntoBarrel_Click(object sender, RoutedEventArgs e)
        {
            WoBatchStation.MIntoBarrel(false);
        }

        private void Conveyor_Click(object sender, RoutedEventArgs e)
        {
            WoBatchStation.MConveyor();
        }

        private void ScaleUpDown_Click(object sender, RoutedEventArgs e)
        {
            WoBatchStation.ScaleUpDown();
        }
    }
}
