using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using ComponentParts;

namespace AutoScale
{
    /// <summary>
    /// The operator station: the menu and login of D_Api, the controller display (the part
    /// "Controller") as its content, and the parts that run by themselves (the label printer).
    /// </summary>
    public partial class MainWindow : Window
    {
        // The parts (Controller.dll, Printer.dll) lie beside the program.
        readonly PartsHost host = new PartsHost(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory));

        public MainWindow()
        {
            InitializeComponent();
            host.Api.GenerateMenu(ref menu);

            ICustomCompose display = host.Parts.GetExports<ICustomCompose, IDictionary<string, object>>()
                .Single(p => (string)p.Metadata["name"] == "Controller").Value;
            content.Content = display;
            host.Api.LanMenuClick = language => display.IChangeLanguage();

            host.StartActions();
            Loaded += (sender, e) => host.Api.Login();
        }
    }
}
