/// <summary>
/// Static helpers that move text between the console or a formatted number and a CharBuffer. Each
/// first calls the buffer's dic with the field width, then overwrites the start of the buffer with
/// the text. Numeric fields use custom .NET format patterns, are right-aligned with spaces, and are
/// filled with asterisks when the text does not fit.
/// </summary>
internal sealed class ConsoleWriter {
    public ConsoleWriter() {
    }
    /// <summary>
    /// Despite its name, this reads one line from standard input. End of input gives an empty
    /// string, and longer lines are cut to length.
    /// </summary>
    public static void WriteConsoleLine(CharBuffer buffer, int length) {
        string line = System.Console.ReadLine() ?? string.Empty;
        if (line.Length > length) {
            line = line.Substring(0, length);
        }
        buffer.dic(length);
        StringHelpers.OverwriteBufferStartWithString(buffer, line);
    }
    public static void WriteIntegerPadded(CharBuffer buffer, int value, int width, int minDigits) {
        buffer.dic(width);
        string text;
        // The pattern is width '#' characters with the first minDigits set to '0', then reversed
        // so the zeros sit at the right. Width 5 and minDigits 2 give "###00", so 7 prints as "
        // 07". minDigits must not exceed width.
        char[] pattern = new char[width];
        int index;
        for (index = 0; index < pattern.Length; index++) {
            pattern[index] = '#';
        }
        int digit;
        for (digit = 0; digit < minDigits; digit++) {
            pattern[digit] = '0';
        }
        System.Array.Reverse(pattern);
        string format = new string(pattern);
        text = value.ToString(format);
        if (text.Length > width) {
            text = new string('*', width);
        } else {
            text = new string(' ', width - text.Length) + text;
        }
        StringHelpers.OverwriteBufferStartWithString(buffer, text);
    }
    public static void WriteFloatPadded(CharBuffer buffer, float value, int width, int decimals) {
        buffer.dic(width);
        string text = string.Empty;
        // The field needs room for the decimals, the point and at least one more character;
        // otherwise it is all asterisks.
        if (width <= decimals + 2) {
            text = new string('*', width);
        } else {
            char[] pattern = new char[width];
            int index;
            for (index = 0; index < pattern.Length; index++) {
                pattern[index] = '#';
            }
            int digit;
            for (digit = 0; digit < decimals; digit++) {
                pattern[digit] = '0';
            }
            // Width 8 with decimals 2 reverses to "#####.00", so 3.14159 prints as "    3.14" and
            // 0.5 as ".50", because '#' prints no lone zero.
            pattern[decimals] = '.';
            System.Array.Reverse(pattern);
            string format = new string(pattern);
            text = value.ToString(format);
        }
        if (text.Length > width) {
            text = new string('*', width);
        } else {
            text = new string(' ', width - text.Length) + text;
        }
        StringHelpers.OverwriteBufferStartWithString(buffer, text);
    }
    public static bool TryReadFloat(CharBuffer buffer, int length, int scale, out float result) {
        string text = buffer.axs(1, length).ToString();
        float parsed;
        bool success = float.TryParse(text, out parsed);
        result = parsed;
        // Unless the text contains the looked-up string, the parsed value is scaled down by
        // 10^scale, so "1234" with scale 2 gives 12.34. A failed parse yields 0 and false.
        if (!text.Contains(ResourceStrings.Lookup(1472305422))) {
            result = result * (float)System.Math.Pow(10d, -scale);
        }
        return success;
    }
    public static void WriteTimestamps(CharBuffer dateBuffer, CharBuffer timeBuffer) {
        // A single DateTime.Now reading feeds both buffers, so the date and time come from the
        // same instant.
        System.DateTime now = System.DateTime.Now;
        dateBuffer.dic(8);
        timeBuffer.dic(10);
        StringHelpers.OverwriteBufferStartWithString(dateBuffer, now.ToString(ResourceStrings.Lookup(1472305414)));
        StringHelpers.OverwriteBufferStartWithString(timeBuffer, now.ToString(ResourceStrings.Lookup(1472305431)));
    }
}
