/*
 * Wraps agenda rows for the Telerik ScheduleView. AppointmentListToMeetingAppointmentList turns
 * each VAppointment into a MeetingAppointment with its text, time span, color entry and background
 * brush. The properties with backing fields raise PropertyChanged so that bound templates refresh.
 * Copy and CopyFrom clone an appointment and carry two of the extra properties across.
 */
using P7DataCenter;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using PodosatControls;
using Appointment = Telerik.Windows.Controls.ScheduleView.Appointment;

namespace PodosatAgenda.Model {
    public class MeetingAppointment : Appointment {


        public string Practitioner { get; set; }

        public string Patient { get; set; }

        public string Status { get; set; }

        public string Type { get; set; }

        public string AppoID { get; set; }

        private System.Windows.Media.SolidColorBrush _bgColor;
        /// <summary>
        /// Change is detected by reference, so setting the same brush instance again raises no
        /// notification; AppointmentListToMeetingAppointmentList gives one shared instance to many
        /// appointments.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BgColor {
            get {
                return this._bgColor;
            }

            set {
                if (value != this._bgColor) {
                    this._bgColor = value;
                    this.OnPropertyChanged("BgColor");
                }
            }
        }


        private string indicatorImagePath;
        public string IndicatorImagePath {
            get { return indicatorImagePath; }
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set {
                indicatorImagePath = value;
                this.OnPropertyChanged("IndicatorImagePath");
            }
        }

        private string __contactImagePath;
        public string ContactImagePath {
            get { return __contactImagePath; }
            set {
                __contactImagePath = value;
                this.OnPropertyChanged("ContactImagePath");
            }
        }

        private string meetingRoom;
        public string MeetingRoom {
            get { return this.meetingRoom; }
            set {
                if (this.meetingRoom != value) {
                    this.meetingRoom = value;
                    this.OnPropertyChanged("MeetingRoom");
                }
            }
        }

        private string borderColor;
        public string BorderColor {
            get { return this.borderColor; }
            set {
                if (this.borderColor != value) {
                    this.borderColor = value;
                    this.OnPropertyChanged("BorderColor");
                }
            }
        }

        public override IAppointment Copy() {
            var meetingAppointment = new MeetingAppointment();
            meetingAppointment.CopyFrom(this);
            return meetingAppointment;
        }

        /// <summary>
        /// Base properties come from Appointment.CopyFrom; on top of them MeetingRoom and
        /// IndicatorImagePath are copied, and only when the source is itself a MeetingAppointment.
        /// </summary>
        public override void CopyFrom(IAppointment other) {
            base.CopyFrom(other);

            var meetingAppointment = other as MeetingAppointment;
            if (meetingAppointment != null) {
                this.MeetingRoom = meetingAppointment.MeetingRoom;
                this.IndicatorImagePath = meetingAppointment.IndicatorImagePath;
            }
        }

        /// <summary>
        /// Builds one MeetingAppointment per row, in list order; the positions of the type IDs in
        /// motifs index Tools.StaticColors.
        /// </summary>
        public static List<MeetingAppointment> AppointmentListToMeetingAppointmentList(List<VAppointment> list, List<string> motifs) {
            List<MeetingAppointment> ret = new List<MeetingAppointment>();
            MeetingAppointment ma;
            // Both brushes are created once per call and shared by every appointment it returns.
            System.Windows.Media.SolidColorBrush BrushAppointment=new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0x6F, 0x5D, 0xF5));
            System.Windows.Media.SolidColorBrush BrushAvailable = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF5, 0xF5, 0xF5));
            foreach (VAppointment va in list) {
                ma = new MeetingAppointment();
                ma.AppoID = va.Appo_ID;
                ma.Body = va.Appo_Motif + "\n" + va.Pati_FullName;
                ma.Subject = va.Appo_Motif + " - " + va.Pati_FullName + "\n" + va.Appo_Room + "\n" + string.Format("{0:dd/MM/yyyy HH:mm}", va.Appo_StartDate) + "\n" + va.Appo_Subject;
                // Start date and duration must be set, because Value on an empty nullable throws
                // InvalidOperationException. Example: a start at 09:30 with a 45-minute duration
                // ends at 10:15.
                ma.Start = va.Appo_StartDate.Value;
                ma.End = va.Appo_StartDate.Value.AddMinutes(va.Appo_Duration.Value);
                ma.Status = va.Appo_Status;
                ma.Type = va.Appo_Motif;
                if (!string.IsNullOrEmpty(va.Appo_Motif)) {
                    // The entry is taken at the position of the row's type ID in motifs, the same
                    // indexing ucAgenda.LoadMotifs uses for its motif buttons. It is written to
                    // the field, so no PropertyChanged is raised. Rows with an empty motif, such
                    // as slot placeholders, skip this lookup.
                    ma.meetingRoom = Tools.StaticColors[motifs.IndexOf(va.Appo_TypeID)];
                }
                    // Rows with ID "-1" are the free-slot placeholders built by
                    // ucAgenda.Sf_Triggered and get the first brush; all other rows get the
                    // second.
                    if(ma.AppoID == "-1") {
                    ma.BgColor = BrushAppointment;
                } else {
                    ma.BgColor = BrushAvailable;

                }
                    ret.Add(ma);
            }

            return ret;
        }
    }
}
