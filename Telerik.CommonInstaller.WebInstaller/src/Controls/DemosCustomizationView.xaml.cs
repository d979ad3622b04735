/*
 * Code-behind for the demos customization control; its constructor only loads the XAML-defined
 * layout through InitializeComponent.
 */
namespace Telerik.CommonInstaller.WebInstaller.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for DemosCustomizationView.xaml
	/// </summary>
	public partial class DemosCustomizationView : UserControl
	{
		public DemosCustomizationView()
		{
			this.InitializeComponent();
		}
	}
}
