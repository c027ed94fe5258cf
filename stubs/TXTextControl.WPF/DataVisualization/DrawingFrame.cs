// Stand-in for TX Text Control's TXTextControl.DataVisualization.DrawingFrame.
namespace TXTextControl.DataVisualization
{
    public class DrawingFrame : FrameBase
    {
    }
}
