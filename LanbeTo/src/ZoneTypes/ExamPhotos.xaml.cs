namespace LanbeTo.ZoneTypes
{
    /// <summary>
    /// A zone holding the first photo of an exam (picked from the exam photos tree), or left free: the
    /// schema zone, on the photos instead of the schemas.
    /// </summary>
    public class ExamPhotos : ExamSchemas
    {
        protected override bool Photo => true;
    }
}
