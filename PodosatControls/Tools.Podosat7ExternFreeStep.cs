using P7DataCenter;
using P7DataCenter.CustomClasses;

namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>The patient at work.</summary>
        public static PatientVM CurrentPatient { get; set; }

        /// <summary>The appointment at work.</summary>
        public static VAppointment CurrentAppointment { get; set; }
    }
}
