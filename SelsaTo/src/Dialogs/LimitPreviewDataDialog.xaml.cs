using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using TXTextControl;

namespace SelsaTo.Dialogs
{
	/// <summary>
	/// Logique d'interaction pour LimitPreviewDataDialog.xaml
	/// </summary>
	public partial class LimitPreviewDataDialog : Window
	{
		#region Methods
		public LimitPreviewDataDialog()
		{
			this.InitializeComponent();
		}

		private void BtnOK_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes the modal window. Cancel closes through IsCancel
			// instead.
			DialogResult = true;
		}

		/// <summary>
		/// Affiche cet objet de boîte de dialogue
		/// </summary>
		/// <param name="owner"> Objet <see cref="Window"/> parent</param>
		/// <returns> Toujours 0</returns>
		static internal int Show(Window owner)
		{
			LimitPreviewDataDialog oDialog = new LimitPreviewDataDialog();
			// Copied from the owner so right-to-left layouts match the parent window.
			oDialog.FlowDirection = owner.FlowDirection;
			oDialog.Owner = owner;
			oDialog.ShowDialog();
			// The ShowDialog result is ignored, so callers get 0 for OK and Cancel alike.
			return 0;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}

		#endregion
	}
}
