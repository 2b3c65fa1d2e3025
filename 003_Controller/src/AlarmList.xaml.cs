using System.Collections.Generic;
using System.Windows;

namespace Controller
{
    /// <summary>
    /// The alarm list that the controller display opens over its stations; its grid dgAlarmList
    /// shows the alarms the caller hands it as DataContext.
    /// </summary>
    public partial class AlarmList : Window
    {
        public AlarmList(Dictionary<string, string> systemConfig)
        {
            InitializeComponent();
        }
    }
}
