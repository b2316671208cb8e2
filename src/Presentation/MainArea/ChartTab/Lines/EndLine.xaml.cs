/*
 * WPF user control; its constructor just builds the visuals its XAML markup declares.
 */
using System.Windows.Controls;

namespace MAWorks.Presentation.MainArea.ChartTab.Lines
{
    public partial class EndLine : UserControl
    {
        public EndLine()
        {
            InitializeComponent();
        }
    }
}
