using System.Windows.Controls;

namespace DalveNia.Presentation.InfoArea
{
    public partial class AlarmTabContentControl : UserControl
    {
        public AlarmTabContentControl()
        {
            InitializeComponent();
        }
    }
}
