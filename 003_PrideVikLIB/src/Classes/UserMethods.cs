using System;
using System.Windows;
using PodosatLogManager;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// The library's logging and message boxes, as the program's LogManager does them.
    /// </summary>
    public static class UserMethods
    {
        public static void ParseError(this Exception ex, string method, bool showMessage = true) => LogManager.ParseError(ex, method, showMessage);

        public static MessageBoxResult TorravexMessageBox(string text, string caption = "Torravex Podologie", bool showConfirmation = false) => LogManager.TorravexMessageBox(text, caption, showConfirmation);

        public static void LogMessage(string method, string text) => LogManager.WriteLog(method + ": " + text);
    }
}
