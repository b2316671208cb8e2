/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;
using MAWorks.Data;
using MAWorks.Presentation;

namespace MAWorks.Presentation.MainArea.ChartTab.Lines
{
	/// <summary>
	/// TimeLine.xaml の相互作用ロジック
	/// </summary>
	public partial class TimeLine : System.Windows.Controls.UserControl
	{
		public TimeLine()
		{
			// Builds the XAML content; without this call the control is empty and its named
			// elements stay null.
			this.InitializeComponent();
		}
	}
}
