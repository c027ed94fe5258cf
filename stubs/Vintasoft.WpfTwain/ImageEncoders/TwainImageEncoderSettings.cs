// Stand-in for Vintasoft.WpfTwain's TwainImageEncoderSettings: the settings of an image encoder.
namespace Vintasoft.WpfTwain.ImageEncoders
{
    public class TwainImageEncoderSettings
    {
    }
}
