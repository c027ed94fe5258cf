using System;
using System.Collections.Generic;
using System.IO;
using PodosatControls;
using TXTextControl;
using TXTextControl.WPF;

namespace SelsaTo.Core
{
    /// <summary>
    /// Opens documents into the editor and keeps what goes with the open document: its file, whether it has changes
    /// (dirty), and the list of files opened last. Questions and messages go to the screen through ShowMessageBox.
    /// </summary>
    public class FileHandler
    {
        /// <summary>A message or a yes/no question for the user; the screen answers in Answer.</summary>
        public class ShowMessageBoxEventArgs : EventArgs
        {
            public string Text { get; set; }
            public bool YesNo { get; set; }
            public bool Answer { get; set; }
        }

        /// <summary>A text that the user types in (e.g. a document's password); the screen answers in Input (null: cancelled).</summary>
        public class UserInputRequestedEventArgs : EventArgs
        {
            public string Title { get; set; }
            public string Label { get; set; }
            public string Input { get; set; }
        }

        private readonly TextControl textControl;
        private readonly List<string> recentFiles = new List<string>();
        private string documentFileName;
        private bool isDocumentDirty;

        public FileHandler(TextControl textControl)
        {
            this.textControl = textControl;
        }

        public event EventHandler<ShowMessageBoxEventArgs> ShowMessageBox;
        public event EventHandler DocumentDirtyChanged;
        public event EventHandler DocumentFileNameChanged;
        public event EventHandler RecentFileListChanged;
        public event EventHandler<UserInputRequestedEventArgs> UserInputRequested;

        public int MaxRecentFiles { get; set; } = 10;

        /// <summary>The open document's file; null for a new document.</summary>
        public string DocumentFileName
        {
            get { return documentFileName; }
            private set
            {
                documentFileName = value;
                DocumentFileNameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string DocumentTitle => documentFileName == null ? Tools.ProductName : Path.GetFileName(documentFileName);

        public bool IsDocumentDirty
        {
            get { return isDocumentDirty; }
            set
            {
                if (isDocumentDirty == value) return;
                isDocumentDirty = value;
                DocumentDirtyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The editor's format of a file, by its extension; null for a file the editor doesn't open.</summary>
        public static StreamType? StreamTypeOf(string fileName)
        {
            switch (Path.GetExtension(fileName ?? "").ToLowerInvariant())
            {
                case ".docx": return StreamType.WordprocessingML;
                case ".rtf": return StreamType.RichTextFormat;
                case ".txt": return StreamType.PlainText;
                default: return null;
            }
        }

        /// <summary>
        /// Opens the file into the editor, read-only or to edit, and puts it first in the recent files where asked. Changes
        /// of the document open are saved to its file first where the user says so. False where nothing was opened.
        /// </summary>
        public bool Open(string fileName, bool readOnly, bool addToRecentFiles)
        {
            if (!File.Exists(fileName))
            {
                Message(Resources.MSG_FILE_DOES_NOT_EXIST + " " + fileName, false);
                if (recentFiles.Contains(fileName) && Message(Resources.MSG_REMOVE_FILE_FROM_LIST, true))
                {
                    recentFiles.Remove(fileName);
                    RecentFileListChanged?.Invoke(this, EventArgs.Empty);
                }
                return false;
            }
            StreamType? streamType = StreamTypeOf(fileName);
            if (streamType == null)
            {
                Message(Resources.MSG_UNKNOWN_FILE_TYPE + " " + fileName, false);
                return false;
            }
            if (IsDocumentDirty && documentFileName != null && StreamTypeOf(documentFileName) != null
                && Message(Resources.SAVE_CHANGES_TO + " " + DocumentTitle, true))
            {
                textControl.Save(documentFileName, StreamTypeOf(documentFileName).Value);
            }

            textControl.Load(fileName, streamType.Value);
            textControl.EditMode = readOnly ? EditMode.ReadAndSelect : EditMode.Edit;
            DocumentFileName = fileName;
            IsDocumentDirty = false;
            if (addToRecentFiles)
            {
                recentFiles.Remove(fileName);
                recentFiles.Insert(0, fileName);
                if (recentFiles.Count > MaxRecentFiles) recentFiles.RemoveRange(MaxRecentFiles, recentFiles.Count - MaxRecentFiles);
                RecentFileListChanged?.Invoke(this, EventArgs.Empty);
            }
            return true;
        }

        private bool Message(string text, bool yesNo)
        {
            ShowMessageBoxEventArgs e = new ShowMessageBoxEventArgs { Text = text, YesNo = yesNo };
            ShowMessageBox?.Invoke(this, e);
            return e.Answer;
        }
    }
}
