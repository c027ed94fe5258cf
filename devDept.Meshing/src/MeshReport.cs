/*
 * Prints a summary of a tetrahedral meshing result held in a Tetramesh.data_type record, with
 * every label and format text fetched through ResourceStrings.Lookup. WriteReport writes a section
 * heading to a caller-supplied StreamWriter and then sends each summary line both to the console
 * and to that writer. PrintReport writes a shorter console-only version with its own label keys
 * and default number formatting. Both end with timing lines, a speed figure only when the speed is
 * below the single-precision maximum, and at most one error or warning line. The class also keeps
 * a cached label and two text fields that PrependAffixes grows from the front.
 */
using System;
using System.IO;
using devDept.Meshing;

internal static class MeshReport
{
  /// <summary>
  /// Looked up once, when the class is first used; GetLabel returns this cached text and does not
  /// query the resources again.
  /// </summary>
  private static string version = ResourceStrings.Lookup(1472304427);
  /// <summary>
  /// Public and mutable, so any caller can read or replace it; it starts empty and PrependAffixes
  /// only ever adds text at its front.
  /// </summary>
  public static string Prefix = string.Empty;
  private static string warranty = string.Empty;
  public static string GetLabel()
  {
    return version;
  }
  /// <summary>
  /// Each call puts its arguments in front of what was already stored, so calling with "B" and then
  /// with "A" leaves "AB"; a null argument makes String.Insert throw.
  /// </summary>
  public static void PrependAffixes(string cop, string war)
  {
    Prefix = Prefix.Insert(0, cop);
    warranty = warranty.Insert(0, war);
    return;
  }

  // Save result summary
  public static void WriteReport(Tetramesh.data_type sta, StreamWriter fp)
  {
    // Every read of buf comes after it has been reassigned, so these 256 characters never reach
    // the output.
    string buf = new string('\0', 256);    // emulation of a C-string variable

    // The heading goes to the file only; the console copy below starts directly with the counts.
    ReportWriter.WriteSection(fp, ResourceStrings.Lookup(1472305602), ConnectivityBuilder.GetResourceKey(), 40);

    // The node, edge and face lines each pair an "out" count with an "in" count from the record,
    // joined by the same separator text and closed by the same ending text.
    Console.Write(ResourceStrings.Lookup(1472305653) + sta.hard_nodes_out.ToString() + ResourceStrings.Lookup(1472305692) + sta.hard_nodes_in.ToString() + ResourceStrings.Lookup(1472305687));
    Console.Write(ResourceStrings.Lookup(1472305707) + sta.hard_edges_out.ToString() + ResourceStrings.Lookup(1472305692) + sta.hard_edges_in.ToString() + ResourceStrings.Lookup(1472305687));
    Console.Write(ResourceStrings.Lookup(1472305714) + sta.hard_faces_out.ToString() + ResourceStrings.Lookup(1472305692) + sta.hard_faces_in.ToString() + ResourceStrings.Lookup(1472305687));
    Console.Write(ResourceStrings.Lookup(1472305749) + sta.nods.ToString() + ResourceStrings.Lookup(1472300953));
    Console.Write(ResourceStrings.Lookup(1472305788) + sta.nefs.ToString() + ResourceStrings.Lookup(1472300953));
    // Prints how many entries the unenforced-boundary list holds, not the IDs themselves.
    Console.Write(ResourceStrings.Lookup(1472305799) + sta.unenforced_boundary_IDs.size().ToString() + ResourceStrings.Lookup(1472300953));
    Console.Write(ResourceStrings.Lookup(1472305838) + ((System.UInt32)(sta.subdomains)).ToString() + ResourceStrings.Lookup(1472300953));
    // The volume is first turned into text with a numeric format looked up from resources, and
    // that text is then placed into a second looked-up format string.
    buf = string.Format(ResourceStrings.Lookup(1472305880), sta.volume.ToString(ResourceStrings.Lookup(1472303156)));
    Console.Write(buf + ResourceStrings.Lookup(1472300953));
    var buf1 = string.Format(ResourceStrings.Lookup(1472305933), sta.Qmin.ToString(ResourceStrings.Lookup(1472303156)));
    // The minimum quality and the best achievable minimum quality are built as two pieces and
    // joined into a single line.
    var buf2 = string.Format(ResourceStrings.Lookup(1472305937) + sta.best_achievable_min_quality.ToString(ResourceStrings.Lookup(1472303156)) + ResourceStrings.Lookup(1472304462));
    buf = buf1 + buf2;
    Console.Write(buf + ResourceStrings.Lookup(1472300953));
    Console.Write(ResourceStrings.Lookup(1472305978) + sta.Steiner_nodes.ToString() + ResourceStrings.Lookup(1472300953));
    // Each time is narrowed to float before ToString, so it prints with single precision: a double
    // such as 1.23456789012 shows about seven significant digits.
    Console.Write(ResourceStrings.Lookup(1472304454) + ((float)(sta.front_time)).ToString() + ResourceStrings.Lookup(1472306037));
    Console.Write(ResourceStrings.Lookup(1472304489) + ((float)(sta.refine_time)).ToString() + ResourceStrings.Lookup(1472306037));
    Console.Write(ResourceStrings.Lookup(1472304496) + ((float)(sta.optim_time)).ToString() + ResourceStrings.Lookup(1472306037));
    // The file receives the same text as the console block above, in the same order.
    fp.Write(ResourceStrings.Lookup(1472305653) + sta.hard_nodes_out.ToString() + ResourceStrings.Lookup(1472305692) + sta.hard_nodes_in.ToString() + ResourceStrings.Lookup(1472305687));
    fp.Write(ResourceStrings.Lookup(1472305707) + sta.hard_edges_out.ToString() + ResourceStrings.Lookup(1472305692) + sta.hard_edges_in.ToString() + ResourceStrings.Lookup(1472305687));
    fp.Write(ResourceStrings.Lookup(1472305714) + sta.hard_faces_out.ToString() + ResourceStrings.Lookup(1472305692) + sta.hard_faces_in.ToString() + ResourceStrings.Lookup(1472305687));
    fp.Write(ResourceStrings.Lookup(1472305749) + sta.nods.ToString() + ResourceStrings.Lookup(1472300953));
    fp.Write(ResourceStrings.Lookup(1472305788) + sta.nefs.ToString() + ResourceStrings.Lookup(1472300953));
    fp.Write(ResourceStrings.Lookup(1472305799) + sta.unenforced_boundary_IDs.size().ToString() + ResourceStrings.Lookup(1472300953));
    fp.Write(ResourceStrings.Lookup(1472305838) + ((System.UInt32)(sta.subdomains)).ToString() + ResourceStrings.Lookup(1472300953));
    buf = string.Format(ResourceStrings.Lookup(1472305880), sta.volume.ToString(ResourceStrings.Lookup(1472303156)));
    // Unlike the console copy, the volume and quality lines end with WriteLine, so the file gets
    // the writer's newline rather than the looked-up ending text.
    fp.WriteLine(buf);
    buf1 = string.Format(ResourceStrings.Lookup(1472305933), sta.Qmin.ToString(ResourceStrings.Lookup(1472303156)));
    buf2 = string.Format(ResourceStrings.Lookup(1472305937) + sta.best_achievable_min_quality.ToString(ResourceStrings.Lookup(1472303156)) + ResourceStrings.Lookup(1472304462));
    buf = buf1 + buf2;
    fp.WriteLine(buf);
    fp.Write(ResourceStrings.Lookup(1472305978) + sta.Steiner_nodes.ToString() + ResourceStrings.Lookup(1472300953));
    fp.Write(ResourceStrings.Lookup(1472304454) + ((float)(sta.front_time)).ToString() + ResourceStrings.Lookup(1472306037));
    fp.Write(ResourceStrings.Lookup(1472304489) + ((float)(sta.refine_time)).ToString() + ResourceStrings.Lookup(1472306037));
    fp.Write(ResourceStrings.Lookup(1472304496) + ((float)(sta.optim_time)).ToString() + ResourceStrings.Lookup(1472306037));
    // When speed is not below this value, which includes NaN and infinity, the speed figure is
    // left out and only the total time is written, with a different closing text.
    if (sta.speed < 3.4028234663852886E+38)    // FLT_MAX
    {
      Console.Write(ResourceStrings.Lookup(1472304539) + ((float)(sta.total_time)).ToString() + ResourceStrings.Lookup(1472304546) + ((float)(sta.speed)).ToString() + ResourceStrings.Lookup(1472306153));
      fp.Write(ResourceStrings.Lookup(1472304539) + ((float)(sta.total_time)).ToString() + ResourceStrings.Lookup(1472304546) + ((float)(sta.speed)).ToString() + ResourceStrings.Lookup(1472306153));
    }
    else
    {
      Console.Write(ResourceStrings.Lookup(1472304539) + ((float)(sta.total_time)).ToString() + ResourceStrings.Lookup(1472306174));
      fp.Write(ResourceStrings.Lookup(1472304539) + ((float)(sta.total_time)).ToString() + ResourceStrings.Lookup(1472306174));
    }
    // Only one of the two lines is written: if both codes are nonzero, only the error code appears
    // with msg1 and msg2, and if both are zero, neither line appears.
    if (sta.error_code != 0)
    {
      int t1 = (int)sta.error_code;
      Console.Write(ResourceStrings.Lookup(1472306183) + t1.ToString() + ResourceStrings.Lookup(1472305692) + sta.msg1 + ResourceStrings.Lookup(1472306197));
      Console.Write(sta.msg2 + ResourceStrings.Lookup(1472300953));
      fp.Write(ResourceStrings.Lookup(1472306183) + t1.ToString() + ResourceStrings.Lookup(1472305692) + sta.msg1 + ResourceStrings.Lookup(1472306197));
      fp.Write(sta.msg2 + ResourceStrings.Lookup(1472300953));
    }
    else if (sta.warning_code != 0)
    {
      int t1 = (int)sta.warning_code;
      Console.Write(ResourceStrings.Lookup(1472306223) + t1.ToString() + ResourceStrings.Lookup(1472305692) + sta.msg1 + ResourceStrings.Lookup(1472306197));
      Console.Write(sta.msg2 + ResourceStrings.Lookup(1472300953));
      fp.Write(ResourceStrings.Lookup(1472306223) + t1.ToString() + ResourceStrings.Lookup(1472305692) + sta.msg1 + ResourceStrings.Lookup(1472306197));
      fp.Write(sta.msg2 + ResourceStrings.Lookup(1472300953));
    }
    return;
  }

  // Display result summary: minimal information
  public static void PrintReport(Tetramesh.data_type sta)
  {
    // The console-only version starts with WriteHeader and takes no writer.
    ReportWriter.WriteHeader(ResourceStrings.Lookup(1472305602), ConnectivityBuilder.GetResourceKey(), 40);

    Console.Write(ResourceStrings.Lookup(1472304566) + sta.hard_nodes_out.ToString() + ResourceStrings.Lookup(1472305692) + sta.hard_nodes_in.ToString() + ResourceStrings.Lookup(1472305687));
    Console.Write(ResourceStrings.Lookup(1472304597) + sta.hard_edges_out.ToString() + ResourceStrings.Lookup(1472305692) + sta.hard_edges_in.ToString() + ResourceStrings.Lookup(1472305687));
    Console.Write(ResourceStrings.Lookup(1472304632) + sta.hard_faces_out.ToString() + ResourceStrings.Lookup(1472305692) + sta.hard_faces_in.ToString() + ResourceStrings.Lookup(1472305687));
    Console.Write(ResourceStrings.Lookup(1472304671) + sta.nods.ToString() + ResourceStrings.Lookup(1472300953));
    Console.Write(ResourceStrings.Lookup(1472304674) + sta.nefs.ToString() + ResourceStrings.Lookup(1472300953));
    Console.Write(ResourceStrings.Lookup(1472304705) + sta.unenforced_boundary_IDs.size().ToString() + ResourceStrings.Lookup(1472300953));
    Console.Write(ResourceStrings.Lookup(1472304740) + ((System.UInt32)(sta.subdomains)).ToString() + ResourceStrings.Lookup(1472300953));
    // Volume and quality use the default ToString here, not the looked-up format that WriteReport
    // applies.
    Console.Write(ResourceStrings.Lookup(1472304779) + sta.volume.ToString() + ResourceStrings.Lookup(1472300953));
    Console.Write(ResourceStrings.Lookup(1472304814) + sta.Qmin.ToString() + ResourceStrings.Lookup(1472304845) + sta.best_achievable_min_quality.ToString() + ResourceStrings.Lookup(1472300953));
    Console.Write(ResourceStrings.Lookup(1472304857) + sta.Steiner_nodes.ToString() + ResourceStrings.Lookup(1472300953));
    Console.Write(ResourceStrings.Lookup(1472304892) + ((float)(sta.front_time)).ToString() + ResourceStrings.Lookup(1472306037));
    Console.Write(ResourceStrings.Lookup(1472304899) + ((float)(sta.refine_time)).ToString() + ResourceStrings.Lookup(1472306037));
    Console.Write(ResourceStrings.Lookup(1472304934) + ((float)(sta.optim_time)).ToString() + ResourceStrings.Lookup(1472306037));
    // The same threshold as WriteReport decides whether the speed figure is printed.
    if (sta.speed < 3.4028234663852886E+38)
    {    // FLT_MAX
      Console.Write(ResourceStrings.Lookup(1472304970) + ((float)(sta.total_time)).ToString() + ResourceStrings.Lookup(1472304546) + ((float)(sta.speed)).ToString() + ResourceStrings.Lookup(1472306153));
    }
    else
    {
      Console.Write(ResourceStrings.Lookup(1472304970) + ((float)(sta.total_time)).ToString() + ResourceStrings.Lookup(1472306174));
    }
    // As in WriteReport, a nonzero error code hides any warning.
    if (sta.error_code != 0)
    {
      int t1 = (int)sta.error_code;
      Console.Write(ResourceStrings.Lookup(1472306183) + t1.ToString() + ResourceStrings.Lookup(1472305692) + sta.msg1 + ResourceStrings.Lookup(1472306197));
      Console.Write(sta.msg2 + ResourceStrings.Lookup(1472300953));
    }
    else if (sta.warning_code != 0)
    {
      int t1 = (int)sta.warning_code;
      Console.Write(ResourceStrings.Lookup(1472306223) + t1.ToString() + ResourceStrings.Lookup(1472305692) + sta.msg1 + ResourceStrings.Lookup(1472306197));
      Console.Write(sta.msg2 + ResourceStrings.Lookup(1472300953));
    }
    return;
  }
}  // end of MeshReport
