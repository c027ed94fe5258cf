using System;
using PodosatLogManager;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// The library's logging and message boxes, as the program's LogManager does them.
    /// </summary>
    public static class UserMethods
    {
        public static void ParseError(this Exception ex, string method, bool showMessage = true) => LogManager.ParseError(ex, method, showMessage);

        /// <summary>The program's message box, answered as a WinForms DialogResult (the two enumerations share their values).</summary>
        public static System.Windows.Forms.DialogResult TorravexMessageBox(string text, string caption = "Torravex Podologie", bool showConfirmation = false) =>
            (System.Windows.Forms.DialogResult)LogManager.TorravexMessageBox(text, caption, showConfirmation);

        public static void LogMessage(string method, string text) => LogManager.WriteLog(method + ": " + text);
    }
}
