using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Linq;
using System.Windows;

/// <summary>
/// Gestion de l'envoi de messages vers une application en fenêtre (message window 'HWND_MESSAGE')
/// </summary>
namespace NorbeTro.Zalmetix
{
	static class ApplicationNotifier
	{
		public enum WM : uint
		{
			/// <summary>
			/// Codes start at 0x400 (WM_USER), so they only mean something to the two applications.
			/// Both sides must agree on every value.
			/// </summary>
			PODO_STARTED					= 0x400,	// 1024  - Telderex démarre
			PODO_CLOSED						= 0x401,	// 1025  - Telderex se ferme
			PODO_FOREGROUND					= 0x402,	// 1026  - Telderex doit être placée au premier plan
			PODO_USER_CONNECTED				= 0x403,	// 1027  - Opérateur [Podologue ou Patient] connecté
			PODO_USER_DISCONNECTED			= 0x404,	// 1028  - Opérateur [Podologue ou Patient] déconnecté
			ANAEL_PRET						= 0x441,	// 1089  - Anael est opérationnel
			LOGICIEL_NON_DISPO				= 0x442,	// 1090  - Telderex n'est pas démarré
			EXPORT_DATA_ECHEC    			= 0x443,	// 1091  - L'export de la SequenceDePose a échoué. [wParam=0 si le chemin d'export est absent, wParam=1 si le dossier n'existe pas, wParam=2 si erreur d'écriture du fichier XML
			EXPORT_DATA_OK       			= 0x444,	// 1092  - L'export du fichier XML de la SequenceDePose s'est passé normalement
			DEMANDE_LECTURE_CV	 			= 0x445,	// 1093  - Demande de lecture des données de la séquence passée en paramètre
			ACTIVER_APP						= 0x446,	// 1094  - Mettre Anaël au premier-plan
			ANAEL_FERME						= 0x447,	// 1095  - Anaël se ferme
			PODO_USER_NOT_PATIENT_FORM		= 0x450,    // 1104
			PODO_BUSY						= 0x451,    // 1105  - TELDEREX occupé
			DEMANDE_LECTURE_CV_CAPRON		= 0x452,    // 1106  - Demande de lecture des données d'une séquence Caprona passée en paramètre
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern bool PostMessage(HandleRef hWnd, uint Msg, IntPtr wParam, IntPtr lParam);


		static string AnaelProcessName = "Anael";


		// N'appelle pas directement PostMessage pour ne pas provoquer d'erreur si le processus Anael est fermé: utiliser PostMessageSafe
		private static bool PostMessageSafe(HandleRef hWnd, uint msg, IntPtr wParam, IntPtr lParam)
		{
			// Nothing is caught here; Notifier catches any exception.
			return PostMessage(hWnd, msg, wParam, lParam);
		}


		private static Process GetProcess()
		{
			try
			{
				// First throws when no process matches; the catch turns that into a warning box
				// and null. Contains matches any process whose name includes "Anael", and the
				// first one listed wins.
				var process = Process.GetProcesses().First(p => p.ProcessName.Contains(AnaelProcessName));
				return process;
			}
			catch (Exception)
			{
				MessageBox.Show("Impossible de récupérer le process '" + AnaelProcessName + "'.");
				return null;
			}
		}


		/// <summary>
		/// Notifier Anaël
		/// </summary>
		/// <param name="wm">Message à envoyer</param>
		/// <param name="formhandle">Dépend du message</param>
		/// <returns></returns>
		public static bool Notifier(WM wm, IntPtr formhandle)
		{
			var p = GetProcess();
			if (p == null) return false;

			bool retour;
			try
			{
				// HandleRef keeps the Process object alive until the call returns.
				// MainWindowHandle is IntPtr.Zero when the process has no main window.
				if (p.MainWindowHandle == IntPtr.Zero) return false;
				var service_message = new HandleRef(p, p.MainWindowHandle);
				// PostMessage queues the message and returns at once, so true means only that it
				// was queued, not that it was handled. formhandle travels as wParam and lParam is
				// always zero.
				retour = PostMessageSafe(service_message, (uint)wm, formhandle, IntPtr.Zero);
			}
			catch (Exception)
			{
				retour = false;
			}
			return retour;
		}


		/// <summary>
		/// Notifier Anaël
		/// </summary>
		/// <param name="wm">Message à envoyer</param>
		/// <returns></returns>
		public static bool Notifier(WM wm)
		{
			// Sends wParam as zero.
			return Notifier(wm, IntPtr.Zero);
		}
	}
}
