// Stand-in for TX Text Control's TXTextControl.DocumentLinkEventArgs.
using System;

namespace TXTextControl
{
    public class DocumentLinkEventArgs : EventArgs
    {
        public DocumentLink DocumentLink { get; set; }
    }
}
