namespace MAWorks.Presentation.MainArea.ChartTab.Lines
{
    using System.Windows.Controls;

    /// <summary>
    /// HoldLine.xaml の相互作用ロジック
    /// </summary>
    public partial class HoldLine : UserControl
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public HoldLine()
        {
            InitializeComponent();
        }


    }
}
