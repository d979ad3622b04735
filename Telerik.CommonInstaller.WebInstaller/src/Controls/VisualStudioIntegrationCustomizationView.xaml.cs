/*
 * Code-behind for the Visual Studio integration customization control; its constructor only builds
 * the XAML-defined layout through InitializeComponent.
 */
namespace Telerik.CommonInstaller.WebInstaller.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for VisualStudioIntegrationCustomizationView.xaml
	/// </summary>
	public partial class VisualStudioIntegrationCustomizationView : UserControl
	{
		public VisualStudioIntegrationCustomizationView()
		{
			this.InitializeComponent();
		}
	}
}
