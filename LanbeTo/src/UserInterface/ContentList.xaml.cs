/*
 * Builds a checklist of report sections for the current appointment and reports the chosen section
 * keys to listeners. At construction it asks the data provider which exams, acquisitions, receipts
 * and orthoses are filled for the appointment, and disables the checkboxes that have no data. On
 * load it fills the header and hides the groups that the user's screen rights forbid. Leaf
 * checkbox clicks and group box clicks both edit the shared SelectedItems list of string keys, and
 * each handler ends by raising SelectionChanged with that same list instance. The Active property
 * expands or collapses the item panel, and Activated lets a container react before this control
 * expands.
 */
using P7DataCenter;
using PodosatControls;
using P7DataCenter.Models;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace LanbeTo.UserInterface
{
    /// <summary>
    /// Interaction logic for ContentList.xaml
    /// </summary>
    public partial class ContentList : UserControl
    {
        /// <summary>
        /// Backing field for Active. Write it only through the Active setter, so that the header
        /// colour, arrow and panel visibility stay in step with it.
        /// </summary>
        private bool _active;
        /// <summary>
        /// Raised when the expand button is clicked on a collapsed control. The control expands
        /// only if at least one handler is attached.
        /// </summary>
        public event ActivatedEventHandler Activated;
        /// <summary>
        /// Raised after every change made by the click handlers. Handlers receive the live
        /// SelectedItems list, so anything they change in it also changes this control's state.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;
        /// <summary>
        /// Holds the keys of the chosen items, such as "walking-exam". The constructor replaces it
        /// with a new empty list. Because the setter is public, a caller can swap the list, and
        /// later clicks then edit whichever list is assigned.
        /// </summary>
        public List<string> SelectedItems { get; set; }
        public bool Active
        {
            get { return _active; }
            // The setter stores the value and then reads it back through the getter, so the branch
            // always follows the new value. Assigning the same value again just reapplies the same
            // visuals.
            set
            {
                _active = value;
                if (Active)
                {
                    // The header gets a fully opaque tinted background while active and goes back
                    // to plain white in the other branch.
                    brdConsultationExpander.Background = new SolidColorBrush(Color.FromArgb(255, 203, 205, 255));

                    // Turns the arrow image 180 degrees to show the expanded state. Setting
                    // RenderTransform to null in the other branch removes the rotation.
                    imgUpConsultation.RenderTransform = new RotateTransform(180, 0.5, 0.5);

                    // Collapsed, not Hidden, so the item panel takes no layout space while
                    // inactive.
                    spConsultationItems.Visibility = Visibility.Visible;
                }
                else
                {
                    brdConsultationExpander.Background = new SolidColorBrush(Colors.White);

                    imgUpConsultation.RenderTransform = null;

                    spConsultationItems.Visibility = Visibility.Collapsed;
                }
            }
        }

        public ContentList()
        {
            InitializeComponent();
            // The data checks run before SelectedItems is created and read
            // Tools.CurrentAppointment, so that appointment must already be set when the control
            // is built.
            InactivateEmptyReportParts();
            SelectedItems = new List<string>();
        }

        /// <summary>
        /// Runs the five checks in a fixed order inside one try. An exception in any check, such as
        /// a null current appointment, is logged, and every check after it is skipped, so those
        /// items stay enabled.
        /// </summary>
        private void InactivateEmptyReportParts()
        {
            try
            {
                InactivateProtocoledExams();
                InactivateExams();
                InactivateAcquisitions();
                InactivateRecette();
                InactivateOrthesis();
            }
            catch (Exception ex)
            {
                PodosatLogManager.LogManager.ParseError(ex, "InactivateEmptyReportParts", false);
            }
        }

        /// <summary>
        /// Disables the orthosis box when the appointment has no filled orthosis. Only the count of
        /// the returned list is used.
        /// </summary>
        private void InactivateOrthesis()
        {
            var orths = PodosatDataProvider.GetFilledOrthesis(Tools.CurrentAppointment.Appo_ID);
            if (orths.Count == 0)
                rbOrthesis.Disabled = true;
        }

        /// <summary>
        /// Same rule for receipts: an empty list disables rbRecette, and any entry at all leaves it
        /// enabled.
        /// </summary>
        private void InactivateRecette()
        {
            var orths = PodosatDataProvider.GetFilledRecettes(Tools.CurrentAppointment.Appo_ID);
            if (orths.Count == 0)
                rbRecette.Disabled = true;
        }

        /// <summary>
        /// Each acquisition checkbox is disabled when no record carries its exact code; the ==
        /// comparison is ordinal and case-sensitive. The group box is disabled only when the list
        /// is empty. So a list that holds only other codes keeps the group enabled while all three
        /// children are disabled.
        /// </summary>
        private void InactivateAcquisitions()
        {
            var acqs = PodosatDataProvider.GetFilledAcquisitions(Tools.CurrentAppointment.Appo_ID);

            if (!acqs.Any(ro => ro.Code == "Podograph"))
            {
                chkPodograph.Disabled = true;
            }

            if (!acqs.Any(ro => ro.Code == "Visio"))
            {
                chkVisio.Disabled = true;
            }

            if (!acqs.Any(ro => ro.Code == "CAPRON3D"))
            {
                chkScannerCapron.Disabled = true;
            }

            if (acqs.Count == 0)
            {
                rbAcquisitions.Disabled = true;
            }
        }

        /// <summary>
        /// Uses the same pattern for exams. The single "body" code governs both the frontal and
        /// back checkboxes. "pedicure" governs rbPedicurie, which none of the examination group
        /// handlers below touch.
        /// </summary>
        private void InactivateExams()
        {
            var exams = PodosatDataProvider.GetFilledExams(Tools.CurrentAppointment.Appo_ID);

            if (!exams.Any(ro => ro.Code == "walking"))
            {
                chkWalkingExam.Disabled = true;
            }

            if (!exams.Any(ro => ro.Code == "shoe"))
            {
                chkShoeExam.Disabled = true;
            }

            if (!exams.Any(ro => ro.Code == "body"))
            {
                chkFrontalExam.Disabled = true;
                chkBackExam.Disabled = true;
            }

            if (!exams.Any(ro => ro.Code == "plumbline"))
            {
                chkPlumbline.Disabled = true;
            }

            if (!exams.Any(ro => ro.Code == "podoscopic"))
            {
                chkPodoscopicExam.Disabled = true;
            }

            if (!exams.Any(ro => ro.Code == "pedicure"))
            {
                rbPedicurie.Disabled = true;
            }

            if (exams.Count == 0)
            {
                rbExaminations.Disabled = true;
            }
        }

        /// <summary>
        /// Codes "Exam1" to "Exam7" each govern one protocoled checkbox, in the order written. The
        /// group box is disabled only when no protocoled exam is filled at all.
        /// </summary>
        private void InactivateProtocoledExams()
        {
            var pes = PodosatDataProvider.GetFilledProtocoledExams(Tools.CurrentAppointment.Appo_ID);

            if (!pes.Any(ro => ro.Code == "Exam1"))
            {
                chkAOFASHallux.Disabled = true;
            }

            if (!pes.Any(ro => ro.Code == "Exam2"))
            {
                chkAOFASOrteils.Disabled = true;
            }

            if (!pes.Any(ro => ro.Code == "Exam3"))
            {
                chkFCAITLeft.Disabled = true;
            }

            if (!pes.Any(ro => ro.Code == "Exam4"))
            {
                chkFCAITRight.Disabled = true;
            }

            if (!pes.Any(ro => ro.Code == "Exam5"))
            {
                chkFFIF.Disabled = true;
            }

            if (!pes.Any(ro => ro.Code == "Exam6"))
            {
                chkLEFS.Disabled = true;
            }

            if (!pes.Any(ro => ro.Code == "Exam7"))
            {
                chkSF12.Disabled = true;
            }

            if (pes.Count == 0)
            {
                rbProtocoloedExaminations.Disabled = true;
            }
        }

        /// <summary>
        /// Expanding asks listeners first. Activated is invoked, and only then is Active set. With
        /// no handler attached, a click on a collapsed control does nothing, while a click on an
        /// expanded control always collapses it.
        /// </summary>
        private void btnExpandConsultation_Click(object sender, RoutedEventArgs e)
        {
            if (!Active)
            {
                if (Activated != null)
                {
                    // Handlers run while this control is still inactive. Active becomes true only
                    // after they all return.
                    Activated.Invoke(this);
                    Active = true;
                }
            }
            else
                Active = false;
        }

        /// <summary>
        /// Runs on Loaded, after the constructor has already disabled the empty items, so rights
        /// decisions stack on top of those disabled states.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The header is the localized caption, a space, and the start date formatted through
            // String.Format. Tools.DateFormat must hold a placeholder such as {0:…}; without one,
            // the format text appears unchanged and the date is dropped.
            tbConsultationOf.Text = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "texts", "consultation-of") + " " +
                String.Format(Tools.DateFormat, Tools.CurrentAppointment.Appo_StartDate);

            ApplyRights();
        }

        /// <summary>
        /// For each screen type, a right whose Screen_View is false collapses the matching group
        /// box and its children. A null right makes ?. yield null, which is not equal to false, so
        /// a missing configuration leaves items visible. Only Visibility changes here;
        /// rbConsultation_Click later reads Visibility to leave hidden items out of its selection.
        /// </summary>
        private void ApplyRights()
        {
            ProfilScreenConfiguration patientRight = Tools.GetScreenRight(Tools.ScreenTypes.Patient);
            if (patientRight?.Screen_View == false)
            {
                // One chained assignment collapses both patient checkboxes and their group box.
                chkGeneralInformations.Visibility = chkAnamnesis.Visibility = rbPatient.Visibility = System.Windows.Visibility.Collapsed;
            }

            ProfilScreenConfiguration protocoledExaminationsRight = Tools.GetScreenRight(Tools.ScreenTypes.ProtocoledExaminations);
            if (protocoledExaminationsRight?.Screen_View == false)
            {
                // Collapses the protocoled group box together with all seven of its children.
                rbProtocoloedExaminations.Visibility = chkAOFASHallux.Visibility =
                chkAOFASOrteils.Visibility = chkFFIF.Visibility = chkFCAITLeft.Visibility = chkFCAITRight.Visibility = chkSF12.Visibility = chkLEFS.Visibility = System.Windows.Visibility.Collapsed;
            }
            
            ProfilScreenConfiguration examinationsRight = Tools.GetScreenRight(Tools.ScreenTypes.Examinations);
            if (examinationsRight?.Screen_View == false)
            {
                // The examinations right also hides chkPodoscopicExam, which belongs to this group.
                rbExaminations.Visibility = chkWalkingExam.Visibility = chkShoeExam.Visibility =
                chkBackExam.Visibility = chkFrontalExam.Visibility = chkPodoscopicExam.Visibility =
                chkPlumbline.Visibility = System.Windows.Visibility.Collapsed;
            }

            // The receipt, prescription and orthosis rights each hide a single box with no
            // children. rbPrescription has no data check in the constructor, so its right is its
            // only gate in this control.
            ProfilScreenConfiguration receiptRight = Tools.GetScreenRight(Tools.ScreenTypes.Receipt);
            if (receiptRight?.Screen_View == false)
            {
                rbRecette.Visibility = System.Windows.Visibility.Collapsed;
            }
            
            ProfilScreenConfiguration prescriptionRight = Tools.GetScreenRight(Tools.ScreenTypes.Prescription);
            if (prescriptionRight?.Screen_View == false)
            {
                rbPrescription.Visibility = System.Windows.Visibility.Collapsed;
            }
            
            ProfilScreenConfiguration orthesisRight = Tools.GetScreenRight(Tools.ScreenTypes.Orthèse);
            if (orthesisRight?.Screen_View == false)
            {
                rbOrthesis.Visibility = System.Windows.Visibility.Collapsed;
            }
            
            ProfilScreenConfiguration acquisitionRight = Tools.GetScreenRight(Tools.ScreenTypes.Acquisition);
            if (acquisitionRight?.Screen_View == false)
            {
                // Collapses the acquisition group box and all three device checkboxes.
                rbAcquisitions.Visibility = chkPodograph.Visibility = chkVisio.Visibility =
                chkScannerCapron.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shared click handler for leaf checkboxes. It adds or removes the sender's Tag string
        /// according to the new Checked state, syncs the group boxes, then notifies listeners. The
        /// sender must be a PodosatCheckBox with a non-null Tag; otherwise the as cast or ToString
        /// throws.
        /// </summary>
        private void Item_Clicked(object sender)
        {
            if ((sender as PodosatCheckBox).Checked)
            {
                SelectedItems.Add((sender as PodosatCheckBox).Tag.ToString());
            }
            else
            {
                // List.Remove deletes only the first matching entry, and returns false without
                // error when the key is absent.
                SelectedItems.Remove((sender as PodosatCheckBox).Tag.ToString());
            }
            // Runs after the list update so that the group boxes reflect the new leaf states
            // before listeners see the selection.
            CheckIntegrity();

            if (SelectionChanged != null)
            {
                SelectionChanged.Invoke(this, SelectedItems);
            }
        }

        /// <summary>
        /// Each group box is checked only when every one of its children is checked. For example,
        /// with five of the six exams checked, rbExaminations is cleared. A disabled child that was
        /// never checked keeps its group cleared. Only Checked flags change here; SelectedItems is
        /// left alone.
        /// </summary>
        private void CheckIntegrity()
        {
            //Patient
            if (chkAnamnesis.Checked && chkGeneralInformations.Checked)
                rbPatient.Checked = true;
            else rbPatient.Checked = false;

            //Examinations
            if (chkWalkingExam.Checked && chkShoeExam.Checked && chkBackExam.Checked
                && chkFrontalExam.Checked && chkPlumbline.Checked && chkPodoscopicExam.Checked)
                rbExaminations.Checked = true;
            else rbExaminations.Checked = false;

            //Protocoled Examinations
            if (chkAOFASHallux.Checked && chkAOFASOrteils.Checked && chkFCAITLeft.Checked
                && chkFCAITRight.Checked && chkLEFS.Checked && chkSF12.Checked && chkFFIF.Checked)
                rbProtocoloedExaminations.Checked = true;
            else rbProtocoloedExaminations.Checked = false;

            //Acquisition
            if (chkVisio.Checked && chkPodograph.Checked && chkScannerCapron.Checked)
                rbAcquisitions.Checked = true;
            else rbAcquisitions.Checked = false;
        }
        /// <summary>
        /// The consultation box selects or clears everything. The list is cleared first, so when
        /// checked it ends up holding exactly the keys of the enabled, visible, tagged children, in
        /// panel order. When unchecked, the list stays empty and every child, group boxes included,
        /// is unchecked.
        /// </summary>
        private void rbConsultation_Click(object sender)
        {
            SelectedItems.Clear();
            if (rbConsultation.Checked)
            {
                // The cast assumes every child of spConsultationItems is a PodosatCheckBox. Any
                // other element type added to that panel would throw here.
                foreach (PodosatCheckBox item in spConsultationItems.Children)
                {
                    // Group boxes carry no Tag, so they are checked but add no key. Only enabled,
                    // visible, tagged items contribute to the selection.
                    if (!item.Disabled && item.Tag != null && item.Visibility == Visibility.Visible)
                    {
                        item.Checked = true;

                        SelectedItems.Add(item.Tag.ToString());
                    }
                    else
                    {
                        item.Checked = true;
                    }
                }
            }
            else
            {
                // Clears every child, including disabled and hidden ones.
                foreach (PodosatCheckBox item in spConsultationItems.Children)
                {
                    item.Checked = false;
                }
            }

            // Fires in both branches, so listeners also hear about the empty list.
            if (SelectionChanged != null)
            {
                SelectionChanged.Invoke(this, SelectedItems);
            }
        }

        /// <summary>
        /// Group handler for the patient section. Checking sets the enabled children, and the
        /// Contains guards keep each key in the list once, so repeated clicks add no duplicates.
        /// </summary>
        private void rbPatient_Click(object sender)
        {

            if (rbPatient.Checked)
            {
                if (!chkGeneralInformations.Disabled)
                {
                    chkGeneralInformations.Checked = true;
                }

                if (!chkAnamnesis.Disabled)
                {
                    chkAnamnesis.Checked = true;
                }

                if (!SelectedItems.Contains("general-informations"))
                {
                    SelectedItems.Add("general-informations");
                }

                if (!SelectedItems.Contains("anamnesis"))
                {
                    SelectedItems.Add("anamnesis");
                }
            }
            else
            {
                // Unchecking clears both children whether or not they are disabled, then drops
                // both keys.
                chkGeneralInformations.Checked = false;
                chkAnamnesis.Checked = false;

                if (SelectedItems.Contains("general-informations"))
                {
                    SelectedItems.Remove("general-informations");
                }

                if (SelectedItems.Contains("anamnesis"))
                {
                    SelectedItems.Remove("anamnesis");
                }
            }

            if (SelectionChanged != null)
            {
                SelectionChanged.Invoke(this, SelectedItems);
            }
        }

        /// <summary>
        /// Group handler for the seven protocoled exams. Unlike Item_Clicked, it does not call
        /// CheckIntegrity, since the group box itself is the source of the change.
        /// </summary>
        private void rbProtocoloedExaminations_Click(object sender)
        {

            if (rbProtocoloedExaminations.Checked)
            {
                if (!chkAOFASHallux.Disabled)
                    chkAOFASHallux.Checked = true;
                if (!chkAOFASOrteils.Disabled)
                    chkAOFASOrteils.Checked = true;
                if (!chkFCAITLeft.Disabled)
                    chkFCAITLeft.Checked = true;
                if (!chkFCAITRight.Disabled)
                    chkFCAITRight.Checked = true;
                if (!chkFFIF.Disabled)
                    chkFFIF.Checked = true;
                if (!chkLEFS.Disabled)
                    chkLEFS.Checked = true;
                if (!chkSF12.Disabled)
                    chkSF12.Checked = true;

                // Keys that are not yet present go to the end of the list, and keys already
                // present keep their position. Example: with "lefs" already selected, checking the
                // group adds the other six after it.
                if (!SelectedItems.Contains("aofas-for-hallux"))
                {
                    SelectedItems.Add("aofas-for-hallux");
                }
                if (!SelectedItems.Contains("aofas-for-toes"))
                {
                    SelectedItems.Add("aofas-for-toes");
                }
                if (!SelectedItems.Contains("f-cait-left"))
                {
                    SelectedItems.Add("f-cait-left");
                }
                if (!SelectedItems.Contains("f-cait-right"))
                {
                    SelectedItems.Add("f-cait-right");
                }
                if (!SelectedItems.Contains("ffi-f"))
                {
                    SelectedItems.Add("ffi-f");
                }
                if (!SelectedItems.Contains("lefs"))
                {
                    SelectedItems.Add("lefs");
                }
                if (!SelectedItems.Contains("sf12"))
                {
                    SelectedItems.Add("sf12");
                }
            }
            else
            {
                // Clears all seven checkboxes, including disabled ones, then removes the matching
                // keys in the same order.
                chkAOFASHallux.Checked = false;
                chkAOFASOrteils.Checked = false;
                chkFCAITLeft.Checked = false;
                chkFCAITRight.Checked = false;
                chkFFIF.Checked = false;
                chkLEFS.Checked = false;
                chkSF12.Checked = false;

                if (SelectedItems.Contains("aofas-for-hallux"))
                {
                    SelectedItems.Remove("aofas-for-hallux");
                }
                if (SelectedItems.Contains("aofas-for-toes"))
                {
                    SelectedItems.Remove("aofas-for-toes");
                }
                if (SelectedItems.Contains("f-cait-left"))
                {
                    SelectedItems.Remove("f-cait-left");
                }
                if (SelectedItems.Contains("f-cait-right"))
                {
                    SelectedItems.Remove("f-cait-right");
                }
                if (SelectedItems.Contains("ffi-f"))
                {
                    SelectedItems.Remove("ffi-f");
                }
                if (SelectedItems.Contains("lefs"))
                {
                    SelectedItems.Remove("lefs");
                }
                if (SelectedItems.Contains("sf12"))
                {
                    SelectedItems.Remove("sf12");
                }
            }
            if (SelectionChanged != null)
            {
                SelectionChanged.Invoke(this, SelectedItems);
            }
        }
        /// <summary>
        /// Group handler for the six exam checkboxes. "body" data controls both the back and
        /// frontal boxes, which map to the "back-exam" and "frontal-exam" keys. rbPedicurie is not
        /// part of this group.
        /// </summary>
        private void rbExaminations_Click(object sender)
        {

            if (rbExaminations.Checked)
            {
                if (!chkBackExam.Disabled)
                    chkBackExam.Checked = true;

                if (!chkFrontalExam.Disabled)
                    chkFrontalExam.Checked = true;

                if (!chkWalkingExam.Disabled)
                    chkWalkingExam.Checked = true;

                if (!chkShoeExam.Disabled)
                    chkShoeExam.Checked = true;

                if (!chkPodoscopicExam.Disabled)
                    chkPodoscopicExam.Checked = true;

                if (!chkPlumbline.Disabled)
                    chkPlumbline.Checked = true;

                // The keys are appended in a different order from the checkbox updates above. Only
                // whether each key is present depends on this block.
                if (!SelectedItems.Contains("walking-exam"))
                {
                    SelectedItems.Add("walking-exam");
                }
                if (!SelectedItems.Contains("shoe-exam"))
                {
                    SelectedItems.Add("shoe-exam");
                }
                if (!SelectedItems.Contains("podoscopic-exam"))
                {
                    SelectedItems.Add("podoscopic-exam");
                }
                if (!SelectedItems.Contains("back-exam"))
                {
                    SelectedItems.Add("back-exam");
                }
                if (!SelectedItems.Contains("frontal-exam"))
                {
                    SelectedItems.Add("frontal-exam");
                }
                if (!SelectedItems.Contains("plumb-line-exam"))
                {
                    SelectedItems.Add("plumb-line-exam");
                }

            }
            else
            {
                // Unchecking clears all six exam boxes and removes all six keys, whatever their
                // enabled state.
                chkBackExam.Checked = false;
                chkFrontalExam.Checked = false;
                chkWalkingExam.Checked = false;
                chkShoeExam.Checked = false;
                chkPodoscopicExam.Checked = false;
                chkPlumbline.Checked = false;

                if (SelectedItems.Contains("walking-exam"))
                {
                    SelectedItems.Remove("walking-exam");
                }
                if (SelectedItems.Contains("shoe-exam"))
                {
                    SelectedItems.Remove("shoe-exam");
                }
                if (SelectedItems.Contains("podoscopic-exam"))
                {
                    SelectedItems.Remove("podoscopic-exam");
                }
                if (SelectedItems.Contains("back-exam"))
                {
                    SelectedItems.Remove("back-exam");
                }
                if (SelectedItems.Contains("frontal-exam"))
                {
                    SelectedItems.Remove("frontal-exam");
                }
                if (SelectedItems.Contains("plumb-line-exam"))
                {
                    SelectedItems.Remove("plumb-line-exam");
                }
            }

            if (SelectionChanged != null)
            {
                SelectionChanged.Invoke(this, SelectedItems);
            }
        }
        
        /// <summary>
        /// Group handler for the three acquisition checkboxes. chkScannerCapron corresponds to the
        /// key "scanner-capron-3D", which differs in case and form from its data code "CAPRON3D".
        /// </summary>
        private void rbAcquisitions_Click(object sender)
        {
            if (rbAcquisitions.Checked)
            {
                if (!chkPodograph.Disabled)
                    chkPodograph.Checked = true;

                if (!chkScannerCapron.Disabled)
                    chkScannerCapron.Checked = true;

                if (!chkVisio.Disabled)
                    chkVisio.Checked = true;

                if (!SelectedItems.Contains("podograph"))
                {
                    SelectedItems.Add("podograph");
                }

                if (!SelectedItems.Contains("scanner-capron-3D"))
                {
                    SelectedItems.Add("scanner-capron-3D");
                }

                if (!SelectedItems.Contains("visio"))
                {
                    SelectedItems.Add("visio");
                }

            }
            else
            {
                // Clears the three device boxes and removes their keys. Removing a key that is
                // absent changes nothing.
                chkPodograph.Checked = false;
                chkScannerCapron.Checked = false;
                chkVisio.Checked = false;

                if (SelectedItems.Contains("podograph"))
                {
                    SelectedItems.Remove("podograph");
                }

                if (SelectedItems.Contains("scanner-capron-3D"))
                {
                    SelectedItems.Remove("scanner-capron-3D");
                }

                if (SelectedItems.Contains("visio"))
                {
                    SelectedItems.Remove("visio");
                }
            }

            if (SelectionChanged != null)
            {
                SelectionChanged.Invoke(this, SelectedItems);
            }
        }

        /// <summary>
        /// Activated handlers receive only the sender. SelectionChanged handlers receive the sender
        /// and the live SelectedItems list.
        /// </summary>
        public delegate void ActivatedEventHandler(object sender);
        public delegate void SelectionChangedEventHandler(object sender, List<string> selectedItems);
    }
}
