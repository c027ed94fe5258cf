using System.Windows.Controls;
using System.Windows.Input;

namespace PodosatControls
{
    /// <summary>
    /// A show/hide switch (an eye): On means the guarded content is hidden. A click toggles On and
    /// raises Click with the switch.
    /// </summary>
    public class PodosatShowHide : ContentControl
    {
        public delegate void ClickHandler(object sender);

        public event ClickHandler Click;

        private bool on;

        public bool On
        {
            get => on;
            set { on = value; Content = on ? "👁" : "⊘"; }
        }

        public PodosatShowHide()
        {
            Cursor = Cursors.Hand;
            On = false;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Click?.Invoke(this);
        }
    }
}
