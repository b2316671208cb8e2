/*
 * A user control with no logic of its own; construction only builds its XAML-defined layout.
 */
namespace MAWorks.Presentation.InfoArea
{
    using System.Windows.Controls;

    /// <summary>
    /// CMSTS用コントロールクラス
    /// </summary>
    public partial class CmstsTabContentControl : UserControl
    {
        public CmstsTabContentControl()
        {
            InitializeComponent();
        }
    }
}
