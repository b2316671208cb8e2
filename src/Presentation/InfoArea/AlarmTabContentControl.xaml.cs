/*
 * WPF user control whose constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace MAWorks.Presentation.InfoArea
{
    public partial class AlarmTabContentControl : UserControl
    {
        public AlarmTabContentControl()
        {
            InitializeComponent();
        }
    }
}
