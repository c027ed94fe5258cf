using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PodosatControls.Helpers
{
    /// <summary>Reads and writes keys of an .ini settings file ([section] lines, then key=value lines).</summary>
    public class IniFileHelper
    {
        public string Path { get; }

        public IniFileHelper(string path)
        {
            Path = path;
        }

        /// <summary>The value of the key in the section; empty where the file, section or key is missing.</summary>
        public string Read(string section, string key)
        {
            bool inSection = false;
            foreach (string line in File.Exists(Path) ? File.ReadAllLines(Path, Encoding.Default) : new string[0])
            {
                string trimmed = line.Trim();
                if (trimmed.StartsWith("["))
                {
                    inSection = trimmed.Equals("[" + section + "]", System.StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (inSection && eq > 0 && line.Substring(0, eq).Trim().Equals(key, System.StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(eq + 1).Trim();
                }
            }
            return string.Empty;
        }

        /// <summary>Sets the key of the section: replaces its line, or adds it (and the section) where missing.</summary>
        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = File.Exists(Path) ? new List<string>(File.ReadAllLines(Path, Encoding.Default)) : new List<string>();
            int start = lines.FindIndex(ro => ro.Trim().Equals("[" + section + "]", System.StringComparison.OrdinalIgnoreCase));
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                start = lines.Count - 1;
            }
            int end = start + 1;
            while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
            {
                string line = lines[end];
                int eq = line.IndexOf('=');
                if (eq > 0 && line.Substring(0, eq).Trim().Equals(key, System.StringComparison.OrdinalIgnoreCase))
                {
                    lines[end] = key + "=" + value;
                    File.WriteAllLines(Path, lines, Encoding.Default);
                    return;
                }
                end++;
            }
            // A new key goes after the section's last key, before any blank lines that end the section.
            while (end > start + 1 && lines[end - 1].Trim().Length == 0) end--;
            lines.Insert(end, key + "=" + value);
            File.WriteAllLines(Path, lines, Encoding.Default);
        }
    }
}
