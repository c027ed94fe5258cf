/*
 * Writes labelled lines and banners for reports. WriteSection sends the line to the given writer
 * with a trailing suffix and echoes it to the console without that suffix.
 */
using devDept.Meshing;
using System;
using System.IO;

internal static class ReportWriter
{
    public static void WriteSection(StreamWriter writer, string title, string value, int level)
    {
        // Reading Length throws on a null title or value before anything is written.
        _ = title.Length;
        _ = value.Length;
        string line = ResourceStrings.Lookup(1472305006) + title + ResourceStrings.Lookup(1472305692) + value + ResourceStrings.Lookup(1472305045);
        writer.Write(line + ResourceStrings.Lookup(1472300953));
        Console.WriteLine(line);
    }

    public static void WriteHeader(string title, string subtitle, int width)
    {
        _ = title.Length;
        _ = subtitle.Length;
        string text = title;
        // The banner prints the title through TextFormatter at the given width; the subtitle is
        // only read for its length.
        Console.WriteLine(ResourceStrings.Lookup(1472305091));
        Console.WriteLine(ResourceStrings.Lookup(1472305144));
        Console.WriteLine(TextFormatter.Format(text, 0, width, ResourceStrings.Lookup(1472309289)));
        Console.WriteLine(ResourceStrings.Lookup(1472305091));
    }
}
