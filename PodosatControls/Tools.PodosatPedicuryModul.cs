namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>The applications of the licence that the pedicure examination checks through OptionAvailable.</summary>
        public enum LicApplication
        {
            ExamPedicurie = 40
        }

        /// <summary>The tables of the licence that the pedicure examination checks through OptionAvailable.</summary>
        public enum LicDatabase
        {
            TableExamination_Spec = 41
        }

        /// <summary>The features of the licence that the pedicure examination checks through OptionAvailable.</summary>
        public enum LicFeature
        {
            ProfilManagement = 42
        }
    }
}
