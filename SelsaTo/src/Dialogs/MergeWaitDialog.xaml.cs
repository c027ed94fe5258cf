/*
 * Shows a wait window during a merge that refuses to close unless CloseDialog is called, and
 * removes the title-bar system menu once loaded. Window_Closing cancels every close request while
 * m_bMayClose is false. CloseDialog sets the flag and then closes, and the handler clears the flag
 * again, so each call lets exactly one close through.
 */
using SelsaTo.Core;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

namespace SelsaTo.Dialogs
{
	/// <summary>
	/// Logique d'interaction pour MergeWaitDialog.xaml
	/// </summary>
	public partial class MergeWaitDialog : Window
	{
		#region Fields (1) 

		private const int GWL_STYLE = -16;
		private const int WS_SYSMENU = 0x80000;

		/// <summary>
		/// Set only by CloseDialog and reset by Window_Closing after it allows a close.
		/// </summary>
		private bool m_bMayClose;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Initialise une nouvelle instance de <see cref="MergeWaitDialog"/>
		///  </summary>
		public MergeWaitDialog()
		{
			this.InitializeComponent();
			LocalizeDialog();
		}


		#endregion Constructors 
		#region Methods (4) 


		// Public Methods (1) 

		/// <summary>
		/// Ferme la boîte de dialogue <see cref="MergeWaitDialog"/>
		/// </summary>
		public void CloseDialog()
		{
			m_bMayClose = true;
			Close();
		}

		// Private Methods (3) 

		private void LocalizeDialog()
		{
			this.Title = Core.Resources.MERGE_WAIT_DLG_TITLE;
			m_lblMerging.Content = Core.Resources.MERGE_WAIT_DLG_LBL_MERGING;
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (!m_bMayClose)
			{
				e.Cancel = true;
			}
			else
			{
				m_bMayClose = false;
			}
		}

		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			IntPtr h = new WindowInteropHelper(this).Handle;
			// Clears the WS_SYSMENU bit from the current style, which removes the system menu and
			// its close box; this runs on load because the native handle exists by then.
			Core.NativeMethods.PInvoke.SetWindowLong(h, GWL_STYLE, 
				Core.NativeMethods.PInvoke.GetWindowLong(h, GWL_STYLE) & ~WS_SYSMENU);
		}

		#endregion Methods 
	}
}
