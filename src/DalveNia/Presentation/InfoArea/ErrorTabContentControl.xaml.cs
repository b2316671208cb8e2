using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DalveNia.Presentation.InfoArea
{
    /// <summary>
    /// Interaction logic for ErrorTabContentControl.xaml
    /// </summary>
    public partial class ErrorTabContentControl : UserControl
    {
        public ErrorTabContentControl()
        {
            InitializeComponent();
        }
    }
}
