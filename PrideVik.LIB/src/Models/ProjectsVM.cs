/*
 * Holds one project's data for a view: its identifiers, patient and client fields, dates, paths to
 * left and right objects and their thumbnails, and two WPF Visibility values a view can bind to.
 */
using System;
using System.Windows;

namespace PrideVik.LIB.Models
{
    public class ProjectsVM
    {
        public string ID { get; set; }
        public string ClientID { get; set; }
        public string ProjectData { get; set; }
        public string ProjectStatus { get; set; }
        public string Patient { get; set; }
        public DateTime ProjectDate { get; set; }
        /// <summary>
        /// Nullable, unlike ProjectDate, so a project can carry no sent date.
        /// </summary>
        public DateTime? SentDate { get; set; }
        public string LeftObject { get; set; }
        public string RightObject { get; set; }
        public string PatientID { get; set; }
        public string ProjectNo { get; set; }
        public string ProjectDataPath { get; set; }
        public Visibility Visibility { get; set; }
        public Visibility CheckVisibility { get; set; }
        public string RightThumbnailPath { get; set; }
        public string LeftThumbnailPath { get; set; }
        public string Description { get; set; }
        public string Template { get; set; }
        public int ShoeSize { get; set; }
    }
}
