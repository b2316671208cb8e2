using System.Windows.Controls;

namespace DalveNia.Presentation.MainArea.ChartTab.Lines
{
    public partial class EndLine : UserControl
    {
        public EndLine()
        {
            InitializeComponent();
        }
    }
}
