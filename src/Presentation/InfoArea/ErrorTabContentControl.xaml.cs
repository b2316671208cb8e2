/*
 * Code-behind for a WPF user control whose content is defined entirely in its paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MAWorks.Presentation.InfoArea
{
    /// <summary>
    /// Interaction logic for ErrorTabContentControl.xaml
    /// </summary>
    public partial class ErrorTabContentControl : UserControl
    {
        public ErrorTabContentControl()
        {
            // Loads that XAML and connects its named elements; without this call the control stays
            // empty.
            InitializeComponent();
        }
    }
}
