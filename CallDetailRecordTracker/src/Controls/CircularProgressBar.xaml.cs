/*
 * Loads the spinner markup; InitializeComponent builds the canvas and assigns the SpinnerRotate
 * field.
 */
using System.Windows;
using System.Windows.Controls;

namespace CallDetailRecordTracker.Controls
{
	/// <summary>
	/// Interaction logic for CircularProgressBar.xaml
	/// </summary>
	public partial class CircularProgressBar : UserControl
	{
		public CircularProgressBar()
		{
			InitializeComponent();
		}
	}
}
