/*
 * Code-behind for a WPF user control whose only logic builds its XAML-defined content when
 * constructed.
 */
namespace MAWorks.Presentation.MainArea.ChartTab.Lines {
    using System.Windows.Controls;

    /// <summary>
    /// TargetTimeLine
    /// </summary>
    public partial class TargetTimeLine : UserControl {

        public TargetTimeLine() {
            InitializeComponent();
        }
    }
}
