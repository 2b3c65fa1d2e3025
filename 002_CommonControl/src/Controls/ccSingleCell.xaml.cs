using System.Windows.Controls;

namespace CommonControl
{
    /// <summary>A single framed cell (the test bench's alarm cell); it shows its Content.</summary>
    public partial class ccSingleCell : UserControl
    {
        public ccSingleCell()
        {
            InitializeComponent();
        }
    }
}
