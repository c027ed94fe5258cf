using System;
using System.IO;
using System.Windows;

namespace PodosatLogManager
{
    /// <summary>The program's log file and its message boxes.</summary>
    public static class LogManager
    {
        /// <summary>Folder of the log files, one file a day.</summary>
        public static string LogFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Podosat7", "Logs");

        public static string LogFilePath => Path.Combine(LogFolder, DateTime.Now.ToString("yyyy-MM-dd") + ".log");

        /// <summary>Writes a line to the day's log file.</summary>
        public static void WriteLog(string text)
        {
            Directory.CreateDirectory(LogFolder);
            File.AppendAllText(LogFilePath, DateTime.Now.ToString("HH:mm:ss") + " " + text + Environment.NewLine);
        }

        /// <summary>Logs an error of the method named; tells the user where showMessage is set.</summary>
        public static void ParseError(Exception ex, string method, bool showMessage = true)
        {
            try
            {
                WriteLog(method + ": " + ex);
            }
            catch (IOException)
            {
            }
            if (showMessage)
            {
                ShowErrorMessage();
            }
        }

        public static void ShowErrorMessage()
        {
            MessageBox.Show("Une erreur inattendue s'est produite. Veuillez consulter les fichiers journaux.", "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>A message to the user; with showConfirmation, a question answered Yes or No.</summary>
        public static MessageBoxResult TorravexMessageBox(this string text, string caption, bool showConfirmation = false)
        {
            return MessageBox.Show(text, caption, showConfirmation ? MessageBoxButton.YesNo : MessageBoxButton.OK, showConfirmation ? MessageBoxImage.Question : MessageBoxImage.Information);
        }

        public static MessageBoxResult CapronMessageBox(string text, string caption, bool yesNo = false)
        {
            return TorravexMessageBox(text, caption, yesNo);
        }
    }
}
