using System.Windows;

namespace NORDATIX
{
	/// <summary>
	/// A window for generating cam motions.
	/// </summary>
	public partial class CamGeneratorWindow
	{
		/// <summary>
		/// Constructor for <see cref="CamGeneratorWindow" />.	
		/// </summary>
		public CamGeneratorWindow()
		{
			// Loads the XAML markup; named controls stay null until this runs.
			InitializeComponent();
		}
	}
}
