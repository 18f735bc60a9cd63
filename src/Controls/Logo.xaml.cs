using System.Windows.Controls;

namespace SymeTra.Controls
{
	/// <summary>
	/// Interaction logic for Logo.xaml
	/// </summary>
	public partial class Logo : UserControl
	{
		/// <summary>
		/// Only loads its XAML; this control has no behaviour of its own.
		/// </summary>
		public Logo()
		{
			this.InitializeComponent();
		}

	}
}
