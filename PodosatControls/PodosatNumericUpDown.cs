namespace PodosatControls
{
    /// <summary>The number box under the name the XAML of the screens uses; it is the TelderexNumericUpDown.</summary>
    public class PodosatNumericUpDown : TelderexNumericUpDown
    {
    }
}
