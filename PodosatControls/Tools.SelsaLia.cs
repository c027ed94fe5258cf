using System;

namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>The acquisition programs (satellites) that the acquisitions screen hosts.</summary>
        public enum Satellite
        {
            None,
            Sigma,
            FreeStep,
            IOS,
            Podograph,
            Visio,
            FButton,
            Orthesis,
            Atelier
        }

        /// <summary>The screens that a practitioner's current selection remembers.</summary>
        public enum Location
        {
            UnDefined,
            general,
            Acquisitions,
            AnatoolPage,
            VisioPage,
            FormulaAtelier
        }

        /// <summary>The options of the licence that the examinations check.</summary>
        public enum LicenceOptions
        {
            Examinations = 12,
            EditionDesExamens = 30
        }

        private static object satelliteViewer;

        /// <summary>The acquisition program's control last opened; it is kept (and shown again) while it is the last used.</summary>
        public static System.Windows.Controls.UserControl SatelliteViewer
        {
            get => (System.Windows.Controls.UserControl)satelliteViewer;
            set => satelliteViewer = value;
        }

        public static Satellite LastUsedSatellite { get; set; } = Satellite.None;

        public static Location CurrentLocation { get; set; } = Location.UnDefined;

        /// <summary>The computer's name, which the current selection is kept by.</summary>
        public static string PCName => Environment.MachineName;
    }
}
