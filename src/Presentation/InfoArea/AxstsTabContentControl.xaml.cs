/*
 * Code-behind for a WPF user control that only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MAWorks.Presentation.InfoArea
{
    /// <summary>
    /// Interaktionslogik für axstsTabContentControl.xaml
    /// </summary>
    public partial class AxstsTabContentControl : UserControl
    {
        public AxstsTabContentControl()
        {
            // Builds the XAML-defined child elements; without this call the control stays empty.
            InitializeComponent();
        }
    }
}
