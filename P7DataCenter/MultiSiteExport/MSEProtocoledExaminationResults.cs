namespace P7DataCenter.MultiSiteExport
{
    /// <summary>A protocoled examination's result as the multi-site export file (Database.json) holds it: the columns of ProtocoledExamResult.</summary>
    public class MSEProtocoledExaminationResults : ProtocoledExamResult
    {
    }
}
