/*
 * Code-behind for the desktop shortcuts customization control; its constructor only builds the
 * XAML-defined visual tree through InitializeComponent.
 */
namespace Telerik.CommonInstaller.WebInstaller.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for DesktopShortcutsCustomizationView.xaml
	/// </summary>
	public partial class DesktopShortcutsCustomizationView : UserControl
	{
		public DesktopShortcutsCustomizationView()
		{
			this.InitializeComponent();
		}
	}
}
