/*
 * Reads and writes flat vectors of doubles, ints and uints as text: a count followed by a marker
 * string, then space-separated values, possibly over several lines. Each reader clears the target
 * and collects parsed tokens line by line. It stops when the count taken from the header is
 * reached or the stream ends, then appends the values to the vector. The writers emit the count
 * and marker, perLine values per line, and a closing string. Token filtering uses delegates cached
 * in TokenFilters that drop the empty strings left by splitting.
 */
using devDept.Meshing;
using System.Collections.Generic;
using System;

internal static partial class VectorTextIO
{
    /// <summary>
    /// Reads a header line followed by whitespace-separated values. It returns 0 when the count
    /// matches rows*columns and -1 otherwise. Values are collected into a list and then pushed
    /// into vector.
    /// </summary>
    public static int ReadDoubleVector(System.IO.StreamReader reader, devDept.Meshing.dense1D vector)
    {
        string line;
        int rows = 0;
        int columns = 0;
        System.Collections.Generic.List<double> values;
        char[] separators;
        double value = 0d;
        // The target is cleared first, so on return it holds only what this call read.
        vector.clear();
        values = new System.Collections.Generic.List<double>();
        // A null reader reads nothing: rows and columns stay 0, so the count check passes and 0 is
        // returned with an empty vector.
        if (reader != null)
        {
            while ((line = reader.ReadLine()) != null)
            {
                if (line != string.Empty)
                {
                    // Values on a header line are never parsed; only lines without the header
                    // marker supply values.
                    if (line.Contains(ResourceStrings.GetString(1472306879)))
                    {
                        var header = System.Text.RegularExpressions.Regex.Split(line, ResourceStrings.GetString(1472306871));
                        // Only the column count is taken from the header; rows is one when
                        // nothing follows the marker.
                        columns = System.Convert.ToInt32(header[0]);
                        // The split must yield at least two parts or header[1] throws. If the
                        // second part is not empty rows stays 0, so the expected count is 0 and
                        // the check below stops reading right after the header with no values.
                        if (header[1] == string.Empty)
                        {
                            rows = 1;
                        }
                        // A header line that also holds the closing marker ends reading at once.
                        if (line.Contains(ResourceStrings.GetString(1472306889)))
                        {
                            break;
                        }
                    }
                    else
                    {
                        separators = new char[2] {'\r', ' '};
                        foreach (var token in System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(line.Split(separators), TokenFilters.DoubleSpaceTokenFilter ?? (TokenFilters.DoubleSpaceTokenFilter = new System.Func<string, bool>(TokenFilters.Instance.KeepDoubleSpaceToken)))))
                        {
                            // ConvertFrom without a culture parses with the current culture, so
                            // the decimal separator follows it; a token that is not a number makes
                            // it throw.
                            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(double));
                            if (converter.CanConvertFrom(token.GetType()))
                            {
                                value = (double) converter.ConvertFrom(token);
                            }
                            values.Add(value);
                        }
                    }
                    // Reading stops only when the count equals rows * columns exactly. Example:
                    // expecting 3 and meeting a line of 4 values gives 4, which never matches, so
                    // reading runs to the end of the stream and -1 is returned.
                    if (values.Count == rows * columns)
                    {
                        break;
                    }
                }
            }
            // Values are appended even when the count is wrong, so a -1 result still leaves them
            // in vector.
            foreach (var item in values)
            {
                vector.push_back(item);
            }
        }
        if (values.Count != rows * columns)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Same format, stopping rule and return values as ReadDoubleVector, parsing each token as
    /// uint; a negative or too-large token makes the converter throw.
    /// </summary>
    public static int ReadUintVector(System.IO.StreamReader reader, devDept.Meshing.dense1D_uint vector)
    {
        string line;
        int rows = 0;
        int columns = 0;
        System.Collections.Generic.List<uint> values;
        char[] separators;
        uint value = 0u;
        vector.clear();
        values = new System.Collections.Generic.List<uint>();
        if (reader != null)
        {
            while ((line = reader.ReadLine()) != null)
            {
                if (line != string.Empty)
                {
                    if (line.Contains(ResourceStrings.GetString(1472306879)))
                    {
                        var header = System.Text.RegularExpressions.Regex.Split(line, ResourceStrings.GetString(1472306871));
                        columns = System.Convert.ToInt32(header[0]);
                        if (header[1] == string.Empty)
                        {
                            rows = 1;
                        }
                        if (line.Contains(ResourceStrings.GetString(1472306889)))
                        {
                            break;
                        }
                    }
                    else
                    {
                        separators = new char[2] {'\r', ' '};
                        foreach (var token in System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(line.Split(separators), TokenFilters.UintSpaceTokenFilter ?? (TokenFilters.UintSpaceTokenFilter = new System.Func<string, bool>(TokenFilters.Instance.KeepUintSpaceToken)))))
                        {
                            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(uint));
                            if (converter.CanConvertFrom(token.GetType()))
                            {
                                value = (uint) converter.ConvertFrom(token);
                            }
                            values.Add(value);
                        }
                    }
                    if (values.Count == rows * columns)
                    {
                        break;
                    }
                }
            }
            foreach (var item in values)
            {
                vector.push_back(item);
            }
        }
        if (values.Count != rows * columns)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Unlike ReadDoubleVector, values may follow the header on the same line and the result is
    /// always 0, so only the vector's size shows a short read.
    /// </summary>
    public static int ReadDoubleVectorWithLabel(System.IO.StreamReader reader, devDept.Meshing.dense1D vector, string label)
    {
        string line;
        string[] tokens;
        System.Collections.Generic.List<double> values;
        char[] closingSeparators;
        char[] separators;
        int expected = 0;
        double value = 0d;
        vector.clear();
        values = new System.Collections.Generic.List<double>();
        if (reader != null)
        {
            while ((line = reader.ReadLine()) != null)
            {
                if (line != string.Empty)
                {
                    if (line.Contains(ResourceStrings.GetString(1472306879)))
                    {
                        // The expected count is the header's first field alone.
                        expected = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Split(line, ResourceStrings.GetString(1472306871))[0]);
                    }
                    separators = new char[2] {'\r', ' '};
                    if (line.Contains(ResourceStrings.GetString(1472306879)))
                    {
                        // The header line is cut at its first '[' and only the text after it is
                        // parsed, so that line must contain '[' or the index throws.
                        line = line.Split(new char[1] {'['})[1];
                    }
                    if (line.Contains(ResourceStrings.GetString(1472306889)))
                    {
                        // On a line with the closing marker, ']' is a separator too, so a bracket
                        // after the last value does not end up in a token.
                        closingSeparators = new char[3] {'\r', ' ', ']'};
                        tokens = line.Split(closingSeparators);
                        tokens = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(tokens, TokenFilters.DoubleBracketTokenFilter ?? (TokenFilters.DoubleBracketTokenFilter = new System.Func<string, bool>(TokenFilters.Instance.KeepDoubleBracketToken))));
                    }
                    else
                    {
                        tokens = line.Split(separators);
                        tokens = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(tokens, TokenFilters.DoubleSpaceTokenFilterPlain ?? (TokenFilters.DoubleSpaceTokenFilterPlain = new System.Func<string, bool>(TokenFilters.Instance.KeepDoubleSpaceTokenPlain))));
                    }
                    foreach (var token in tokens)
                    {
                        var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(double));
                        if (converter.CanConvertFrom(token.GetType()))
                        {
                            value = (double) converter.ConvertFrom(token);
                            values.Add(value);
                        }
                        else
                        {
                            var number = System.Convert.ToInt32(token);
                            values.Add(number);
                        }
                    }
                    // With no header before the values expected stays 0, so reading stops at a
                    // non-empty line that yields no value while nothing has been read yet, and
                    // otherwise only at the end of the stream.
                    if (values.Count == expected)
                    {
                        break;
                    }
                }
            }
            foreach (var item in values)
            {
                vector.push_back(item);
            }
        }
        return 0;
    }

    /// <summary>
    /// Integer counterpart of ReadDoubleVectorWithLabel, with the same header, bracket and stopping
    /// rules, and it also always returns 0.
    /// </summary>
    public static int ReadIntVectorWithLabel(System.IO.StreamReader reader, devDept.Meshing.dense1D_int vector, string label)
    {
        string line;
        string[] tokens;
        System.Collections.Generic.List<int> values;
        char[] closingSeparators;
        char[] separators;
        int expected = 0;
        int value = 0;
        vector.clear();
        values = new System.Collections.Generic.List<int>();
        if (reader != null)
        {
            while ((line = reader.ReadLine()) != null)
            {
                if (line != string.Empty)
                {
                    if (line.Contains(ResourceStrings.GetString(1472306879)))
                    {
                        expected = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Split(line, ResourceStrings.GetString(1472306871))[0]);
                    }
                    separators = new char[2] {'\r', ' '};
                    if (line.Contains(ResourceStrings.GetString(1472306879)))
                    {
                        line = line.Split(new char[1] {'['})[1];
                    }
                    if (line.Contains(ResourceStrings.GetString(1472306889)))
                    {
                        closingSeparators = new char[3] {'\r', ' ', ']'};
                        tokens = line.Split(closingSeparators);
                        tokens = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(tokens, TokenFilters.IntBracketTokenFilter ?? (TokenFilters.IntBracketTokenFilter = new System.Func<string, bool>(TokenFilters.Instance.KeepIntBracketToken))));
                    }
                    else
                    {
                        tokens = line.Split(separators);
                        tokens = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(tokens, TokenFilters.IntSpaceTokenFilter ?? (TokenFilters.IntSpaceTokenFilter = new System.Func<string, bool>(TokenFilters.Instance.KeepIntSpaceToken))));
                    }
                    foreach (var token in tokens)
                    {
                        // Parsing uses the current culture; a token with a decimal part or outside
                        // the int range makes the converter throw.
                        var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(int));
                        if (converter.CanConvertFrom(token.GetType()))
                        {
                            value = (int) converter.ConvertFrom(token);
                            values.Add(value);
                        }
                        else
                        {
                            var number = System.Convert.ToInt32(token);
                            values.Add(number);
                        }
                    }
                    if (values.Count == expected)
                    {
                        break;
                    }
                }
            }
            foreach (var item in values)
            {
                vector.push_back(item);
            }
        }
        return 0;
    }

    /// <summary>
    /// Takes the vector first and the reader second. The header's first two fields are multiplied
    /// for the expected count, so fields 3 and 4 give 12; 0 is returned only when exactly that many
    /// values were read, and a null reader or a short stream gives -1.
    /// </summary>
    public static int ReadUintVectorFromStream(devDept.Meshing.dense1D_uint vector, System.IO.StreamReader reader)
    {
        string line;
        uint position = 0;
        uint expected;
        char[] separators;
        uint value = 0;
        expected = 0;
        vector.clear();
        if (reader != null)
        {
            while ((line = reader.ReadLine()) != null)
            {
                if (line != string.Empty)
                {
                    if (line.Contains(ResourceStrings.GetString(1472306889)))
                    {
                        // Trim removes ']' only at the ends of the line, so a closing bracket
                        // right after the last value never reaches the parser.
                        line = line.Trim(new char[1] {']'});
                    }
                    if (line.Contains(ResourceStrings.GetString(1472306879)))
                    {
                        var header = System.Text.RegularExpressions.Regex.Split(line, ResourceStrings.GetString(1472306871));
                        // Both header fields must be numeric here, unlike ReadUintVector, where
                        // the second is only tested for being empty.
                        expected = System.Convert.ToUInt32(header[0]) * System.Convert.ToUInt32(header[1]);
                    }
                    else
                    {
                        separators = new char[2] {'\r', ' '};
                        foreach (var token in System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(line.Split(separators), TokenFilters.UintTokenFilter ?? (TokenFilters.UintTokenFilter = new System.Func<string, bool>(TokenFilters.Instance.KeepUintToken)))))
                        {
                            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(uint));
                            if (converter.CanConvertFrom(token.GetType()))
                            {
                                value = (uint) converter.ConvertFrom(token);
                            }
                            // Inserting at a running position appends values in file order;
                            // position counts values across all lines.
                            vector.insert(position, value);
                            position++;
                        }
                    }
                    // Checked after every non-empty line, the header included; a header whose
                    // product is 0 stops reading right there, and 0 is returned.
                    if (vector.size() == expected)
                    {
                        break;
                    }
                }
            }
            if (vector.size() == expected)
            {
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// perLine must be at least 1: with 0, remaining &gt;= perLine stays true and remaining never
    /// drops. Example: 7 values with perLine 3 give two full lines of three, each ended by the
    /// line-break string, then one value, then the closing string.
    /// </summary>
    public static void WriteUintVector(System.IO.StreamWriter writer, devDept.Meshing.dense1D_uint vector, string format, uint perLine)
    {
        uint position;
        // The header written here uses the same marker string that the readers search for to find
        // a header line.
        var remaining = vector.size();
        position = vector.begin();
        writer.Write(remaining.ToString() + ResourceStrings.GetString(1472306879));
        // When format equals the resource string, each value goes through ToString with a format
        // string and then string.Format; otherwise plain ToString is used. Every value is followed
        // by the separator string, the last one on a line included.
        if (format == ResourceStrings.GetString(1472306729))
        {
            while (remaining >= perLine)
            {
                remaining -= perLine;
                for (var column = 0u; column < perLine; column++)
                {
                    var item = vector.getAt(position);
                    writer.Write(string.Format(ResourceStrings.GetString(1472306881), item.ToString(ResourceStrings.GetString(1472306907))) + ResourceStrings.GetString(1472301108));
                    position++;
                }
                writer.Write(ResourceStrings.GetString(1472300953));
            }
            // Post-decrement makes this loop write exactly the leftover values, one in the 7-by-3
            // example.
            while (remaining-- > 0u)
            {
                var item = vector.getAt(position);
                writer.Write(string.Format(ResourceStrings.GetString(1472306881), item.ToString(ResourceStrings.GetString(1472306907))) + ResourceStrings.GetString(1472301108));
                position++;
            }
        }
        else
        {
            while (remaining >= perLine)
            {
                remaining -= perLine;
                for (var column = 0u; column < perLine; column++)
                {
                    writer.Write(vector.getAt(position).ToString() + ResourceStrings.GetString(1472301108));
                    position++;
                }
                writer.Write(ResourceStrings.GetString(1472300953));
            }
            while (remaining-- > 0u)
            {
                writer.Write(vector.getAt(position).ToString() + ResourceStrings.GetString(1472301108));
                position++;
            }
        }
        // An empty vector still gets its header and closing string, with no value lines.
        writer.Write(ResourceStrings.GetString(1472306942));
    }

    /// <summary>
    /// Same layout, format switch and perLine rule as WriteUintVector, for int values.
    /// </summary>
    public static void WriteIntVector(System.IO.StreamWriter writer, devDept.Meshing.dense1D_int vector, string format, uint perLine)
    {
        uint position;
        var remaining = vector.size();
        position = vector.begin();
        writer.Write(remaining.ToString() + ResourceStrings.GetString(1472306879));
        if (format == ResourceStrings.GetString(1472306729))
        {
            while (remaining >= perLine)
            {
                remaining -= perLine;
                for (var column = 0u; column < perLine; column++)
                {
                    var item = vector.getAt(position);
                    writer.Write(string.Format(ResourceStrings.GetString(1472306881), item.ToString(ResourceStrings.GetString(1472306907))) + ResourceStrings.GetString(1472301108));
                    position++;
                }
                writer.Write(ResourceStrings.GetString(1472300953));
            }
            while (remaining-- > 0u)
            {
                var item = vector.getAt(position);
                writer.Write(string.Format(ResourceStrings.GetString(1472306881), item.ToString(ResourceStrings.GetString(1472306907))) + ResourceStrings.GetString(1472301108));
                position++;
            }
        }
        else
        {
            while (remaining >= perLine)
            {
                remaining -= perLine;
                for (var column = 0u; column < perLine; column++)
                {
                    writer.Write(vector.getAt(position).ToString() + ResourceStrings.GetString(1472301108));
                    position++;
                }
                writer.Write(ResourceStrings.GetString(1472300953));
            }
            while (remaining-- > 0u)
            {
                writer.Write(vector.getAt(position).ToString() + ResourceStrings.GetString(1472301108));
                position++;
            }
        }
        writer.Write(ResourceStrings.GetString(1472306942));
    }

    /// <summary>
    /// Same layout and perLine rule for doubles; in the plain branch ToString uses the current
    /// culture, as the readers' parsing does.
    /// </summary>
    public static void WriteDoubleVector(System.IO.StreamWriter writer, devDept.Meshing.dense1D vector, string format, uint perLine)
    {
        uint position;
        var remaining = vector.size();
        position = vector.begin();
        writer.Write(remaining.ToString() + ResourceStrings.GetString(1472306879));
        if (format == ResourceStrings.GetString(1472306729))
        {
            while (remaining >= perLine)
            {
                remaining -= perLine;
                for (var column = 0u; column < perLine; column++)
                {
                    var item = vector.getAt(position);
                    writer.Write(string.Format(ResourceStrings.GetString(1472306881), item.ToString(ResourceStrings.GetString(1472306907))) + ResourceStrings.GetString(1472301108));
                    position++;
                }
                writer.Write(ResourceStrings.GetString(1472300953));
            }
            while (remaining-- > 0u)
            {
                var item = vector.getAt(position);
                writer.Write(string.Format(ResourceStrings.GetString(1472306881), item.ToString(ResourceStrings.GetString(1472306907))) + ResourceStrings.GetString(1472301108));
                position++;
            }
        }
        else
        {
            while (remaining >= perLine)
            {
                remaining -= perLine;
                for (var column = 0u; column < perLine; column++)
                {
                    writer.Write(vector.getAt(position).ToString() + ResourceStrings.GetString(1472301108));
                    position++;
                }
                writer.Write(ResourceStrings.GetString(1472300953));
            }
            while (remaining-- > 0u)
            {
                writer.Write(vector.getAt(position).ToString() + ResourceStrings.GetString(1472301108));
                position++;
            }
        }
        writer.Write(ResourceStrings.GetString(1472306942));
    }

    /// <summary>
    /// Writes the same header and perLine layout to the console, breaking lines with WriteLine, and
    /// ends with the closing marker the readers test for; perLine must be at least 1 here too.
    /// </summary>
    public static void PrintUintVector(devDept.Meshing.dense1D_uint vector, uint perLine)
    {
        var remaining = vector.size();
        var position = vector.begin();
        System.Console.Write(remaining.ToString() + ResourceStrings.GetString(1472306879));
        while (remaining >= perLine)
        {
            remaining -= perLine;
            for (var column = 0u; column < perLine; column++)
            {
                System.Console.Write(vector.getAt(position).ToString() + ResourceStrings.GetString(1472301108));
                position++;
            }
            System.Console.WriteLine();
        }
        while (remaining-- > 0u)
        {
            System.Console.Write(vector.getAt(position).ToString() + ResourceStrings.GetString(1472301108));
            position++;
        }
        System.Console.WriteLine(ResourceStrings.GetString(1472306889));
    }

    [System.Serializable]
    private sealed partial class TokenFilters
    {
        /// <summary>
        /// Each delegate is created on first use by the ?? in the reader that needs it and is then
        /// reused from its static field.
        /// </summary>
        public static System.Func<string, bool> DoubleSpaceTokenFilter;
        public static System.Func<string, bool> UintSpaceTokenFilter;
        public static System.Func<string, bool> DoubleBracketTokenFilter;
        public static System.Func<string, bool> DoubleSpaceTokenFilterPlain;
        public static System.Func<string, bool> IntBracketTokenFilter;
        public static System.Func<string, bool> IntSpaceTokenFilter;
        public static System.Func<string, bool> UintTokenFilter;
        /// <summary>
        /// Single instance that serves as the target of every cached delegate.
        /// </summary>
        public static readonly TokenFilters Instance = new TokenFilters();

        // Splitting a line on each separator leaves empty tokens between repeated separators;
        // every filter drops them and keeps the rest.
        public bool KeepDoubleSpaceToken(string token) => token != string.Empty;
        public bool KeepUintSpaceToken(string token) => token != string.Empty;
        public bool KeepDoubleBracketToken(string token) => token != string.Empty;
        public bool KeepDoubleSpaceTokenPlain(string token) => token != string.Empty;
        public bool KeepIntBracketToken(string token) => token != string.Empty;
        public bool KeepIntSpaceToken(string token) => token != string.Empty;
        public bool KeepUintToken(string token) => token != string.Empty;
    }
}
