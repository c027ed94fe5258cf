/*
 * Runs the receipt screen for the current appointment: a catalogue of acts, the act lines billed
 * on the appointment, the payments recorded against them, and one reminder tied to the
 * appointment. On load it checks a licence option, builds the lists from PodosatDataProvider and
 * reads any stored reminder. After a change, the handlers reload the affected lists from storage
 * instead of patching them in place, mark the act details as updated by the current practitioner,
 * and refresh Tools.CurrentAppointment. The edit handlers check the lockedBy text first and refuse
 * the edit when it is non-empty. CurrentPayment carries a payment from the edit handler to the
 * save handler.
 */
using PodosatControls;
using PodosatControls.Anael;
using PodosatControls.Helpers;
using PodosatControls.SecondaryControls;
using PodosatControls.SecondaryControls.Acte;
using PodosatControls.SecondaryControls.Recettes;
using PodosatLogManager;
using P7DataCenter;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanbeTo.ClientPart;
using PodosatControls.SecondaryControls.Validation;

namespace PodosatRecette
{
    public partial class RecetteMain : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Null means the next save inserts a new payment. Pl_EditClick sets it to the clicked
        /// line's payment so that the save updates it instead, and btnAddPayment_Click clears it
        /// after each save.
        /// </summary>
        public P7DataCenter.Payments CurrentPayment { get; set; }
        /// <summary>
        /// Filled in UserControl_Loaded from the stored reminder of the appointment. Null means
        /// none is stored, and btnSave_Click uses this to choose between inserting and updating or
        /// deleting.
        /// </summary>
        public P7DataCenter.Reminder CurrentReminder { get; set; }
        private double totalPayment = 0;
        /// <summary>
        /// Read once, when the control is created. A null record or a Screen_Edit of false hides
        /// the editing panel in ApplyRights, and Acte_Validated adds acts only when Screen_Edit is
        /// true.
        /// </summary>
        private ProfilScreenConfiguration right = Tools.GetScreenRight(Tools.ScreenTypes.Receipt);
        /// <summary>
        /// Evaluated in the field initializer, so Tools.CurrentPrat and Tools.CurrentAppointment
        /// must be set before the control is constructed. Nothing in this class assigns it again. A
        /// non-empty value is the text shown to the user when an edit is refused.
        /// </summary>
        private string lockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);

        public RecetteMain()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Saves, updates or deletes the appointment's reminder, depending on whether a date is
        /// picked and whether CurrentReminder is set.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, Tools.ProductName, false);
                return;
            }

            // A date without text is rejected. Text without a date passes this check, and with no
            // existing reminder nothing is then saved.
            if (dtReminderDate.SelectedDate.HasValue && txtReminderText.Text.Length == 0)
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "enterremindertext"), Tools.ProductName, false);
                return;
            }
            // With a stored reminder, a picked date updates it in place. A cleared date deletes it
            // and empties the text box.
            if (this.CurrentReminder != null)
            {
                if (dtReminderDate.SelectedDate.HasValue)
                {
                    this.CurrentReminder.Remi_Date = dtReminderDate.SelectedDate;
                    this.CurrentReminder.Remi_Message = txtReminderText.Text;
                    PodosatDataProvider.InsertOrUpdateReminder(this.CurrentReminder);
                    LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "reminder-saved"), Tools.ProductName, false);
                }
                else
                {
                    PodosatDataProvider.DeleteReminder(this.CurrentReminder.Remi_ID, Tools.CurrentPrat.Prac_ID);
                    txtReminderText.Text = "";
                }
            }
            else if (dtReminderDate.SelectedDate.HasValue)
            {
                P7DataCenter.Reminder reminder = new P7DataCenter.Reminder()
                {
                    Remi_ID = Guid.NewGuid().ToString(),
                    Remi_CreatedBy = Tools.CurrentPrat.Prac_ID,
                    Remi_CreatedDate = DateTime.Now,
                    Remi_Date = dtReminderDate.SelectedDate,
                    Remi_Message = txtReminderText.Text,
                    Remi_PractitionerID = Tools.CurrentPrat.Prac_ID,
                    Remi_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                    Remi_PatientID = Tools.CurrentPatient.Pati_ID
                };
                PodosatDataProvider.InsertOrUpdateReminder(reminder);
                this.CurrentReminder = reminder;
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "reminder-saved"), Tools.ProductName, false);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Licence option 15 controls only the three lists. The reminder, rights and validator
            // setup below run either way.
            if (!Tools.OptionAvailable(15))
            {
                grdLicenseInfo.Visibility = Visibility.Visible;
                tbLicenseInfo.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "feature-not-available");
            }
            else
            {
                grdLicenseInfo.Visibility = Visibility.Collapsed;
                LoadActes();
                LoadActeDetails();
                FillPayments();
            }
            ApplicationHelper.SetToolTip(imgPrint);
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "RecetteMain");
            this.CurrentReminder = PodosatDataProvider.getReminderOfAppointment(Tools.CurrentAppointment.Appo_ID);
            if (this.CurrentReminder != null)
            {
                dtReminderDate.SelectedDate = this.CurrentReminder.Remi_Date;
                txtReminderText.Text = this.CurrentReminder.Remi_Message;
            }
            txtReminderText.VerticalContentAlignment = VerticalAlignment.Top;
            this.ApplyRights();
            this.ManageValidationRules();
        }

        /// <summary>
        /// Shows the validation control only when the act details have a recorded creator, that
        /// creator's profile is not the admin profile, and the current practitioner has the admin
        /// profile. The control then shows the creator, updater and validator stored on the
        /// appointment.
        /// </summary>
        private void ManageValidationRules()
        {
            if (Tools.CurrentAppointment.Appo_ActeDetailCreatedBy != null)
            {
                Practitioner creatorAD = PodosatDataProvider.GetPractitionerByID(Tools.CurrentAppointment.Appo_ActeDetailCreatedBy);
                if ((creatorAD.Prac_ProfilID != Tools.AdminProfilID) && (Tools.CurrentPrat.Prac_ProfilID == Tools.AdminProfilID))
                {

                    brdRight.Margin = new Thickness(brdRight.Margin.Left, brdRight.Margin.Top, brdRight.Margin.Right,55);
                    cvValidator.Visibility = Visibility.Visible;

                    cvValidator.CreatedUserID = Tools.CurrentAppointment.Appo_ActeDetailCreatedBy;
                    cvValidator.UpdatedUserID = Tools.CurrentAppointment.Appo_ActeDetailUpdatedBy;
                    cvValidator.ValidatedUserID = Tools.CurrentAppointment.Appo_ActeDetailValidatedBy;
                }
            }
        }

        /// <summary>
        /// Records the current practitioner as validator (third argument) with an empty second
        /// argument, then reloads the appointment so its Appo_ActeDetail fields match storage.
        /// </summary>
        private void cvValidator_Validated(object sender)
        {
            PodosatDataProvider.UpdateAppointmentValidationActeDetail(Tools.CurrentAppointment.Appo_ID, string.Empty, Tools.CurrentPrat.Prac_ID);
            this.cvValidator.ValidatedUserID = Tools.CurrentPrat.Prac_ID;
            Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(Tools.CurrentAppointment.Appo_ID);
        }

        private void cvValidator_Next(object sender)
        {
            Tools.NextConsultationItem();
        }

        /// <summary>
        /// With the panel hidden, the middle panel spans both columns. A null Screen_Edit compares
        /// unequal to false, so the panel stays visible in that case.
        /// </summary>
        private void ApplyRights()
        {
            if (right == null || right.Screen_Edit == false)
            {
                brdRight.Visibility = Visibility.Collapsed;
                Grid.SetColumnSpan(brdMiddle, 2);
            }
        }

        /// <summary>
        /// Rebuilds the lines billed on the appointment from storage. Each line receives lockedBy
        /// and reports deletion, increase and decrease back to this control.
        /// </summary>
        private void LoadActeDetails()
        {
            this.spActeLines.Children.Clear();
            List<ActeDetail> acteDetails = PodosatDataProvider.GetActeDetails(Tools.CurrentAppointment.Appo_ID);
            foreach (P7DataCenter.ActeDetail acteDetail in acteDetails)
            {
                ActeDetailLine acteDetailLine = new ActeDetailLine(acteDetail) {LockedBy = lockedBy};
                acteDetailLine.Deleted += new ActeDetailLine.DeletedEventHandler(Adl_Deleted);
                acteDetailLine.Increased += new ActeDetailLine.IncreasedEventHandler(Adl_Increased);
                acteDetailLine.Decreased += new ActeDetailLine.IncreasedEventHandler(Adl_Decreased);
                this.spActeLines.Children.Add(acteDetailLine);
            }
            // The nullable Sum skips null products and returns 0 for an empty list. For example,
            // 30.00 × 2 plus 15.50 × 1 gives 75.50, shown with the current culture's N2 format
            // followed by the euro sign.
            decimal? total = acteDetails.Sum(ro => ro.Acde_TTC * ro.Acde_Quantity);
            this.txtTotal.Text = String.Format("{0:N2}", total) + " €";
            // The ceiling of 75.50 is 76. FillPayments later replaces this maximum with the
            // ceiling of the unpaid remainder.
            this.nuAmount.Maximum = Convert.ToInt32(Math.Ceiling(total.GetValueOrDefault()));
        }

        /// <summary>
        /// Refreshes the lines and payments and marks the act details as updated. Unlike the
        /// increase and delete handlers, this one does not call LockConsultation.
        /// </summary>
        void Adl_Decreased(object sender)
        {
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, Tools.ProductName, false);
                return;
            }

            this.LoadActeDetails();
            this.FillPayments();
            this.ValidationUpdateChanged();
        }

        void Adl_Increased(object sender)
        {
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, Tools.ProductName, false);
                return;
            }
            this.LoadActeDetails();
            this.FillPayments();
            this.ValidationUpdateChanged();

            // This point is reached only when lockedBy is empty, because a non-empty value
            // returned earlier. So the lock is always requested here.
            if (string.IsNullOrEmpty(lockedBy))
                PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
        }

        void Adl_Deleted(object sender)
        {
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, Tools.ProductName, false);
                return;
            }

            this.LoadActeDetails();
            this.FillPayments();
            this.ValidationUpdateChanged();

            if (string.IsNullOrEmpty(lockedBy))
                PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
        }

        /// <summary>
        /// Rebuilds the act catalogue. Each ActeLine receives lockedBy. For the admin profile, a
        /// "new act" row is appended as the last child of spActes.
        /// </summary>
        private void LoadActes()
        {
            this.spActes.Children.Clear();
            List<Acte> acteList = PodosatDataProvider.GetActeList();
            foreach (Acte acte in acteList)
            {
                ActeLine acteLine = new ActeLine(acte) {LockedBy = lockedBy};
                acteLine.Validated += new ActeLine.ValidatedEventHandler(Acte_Validated);
                acteLine.Deleted += new ActeLine.DeletedEventHandler(Acte_Deleted);
                this.spActes.Children.Add(acteLine);
            }
            if (Tools.CurrentPrat.Prac_ProfilID == Tools.AdminProfilID)
            {
                Grid grid = new Grid();
                grid.VerticalAlignment = VerticalAlignment.Top;
                grid.HorizontalAlignment = HorizontalAlignment.Stretch;
                grid.Height = 40.0;
                TextBlock textBlock = new TextBlock();
                textBlock.VerticalAlignment = VerticalAlignment.Center;
                textBlock.Foreground = Tools.BorderActiveBrush;
                textBlock.Cursor = Cursors.Hand;
                textBlock.FontSize = 20.0;

                textBlock.Name = "tbNewActePlus";
                textBlock.FontWeight = FontWeights.SemiBold;
                textBlock.HorizontalAlignment = HorizontalAlignment.Left;
                textBlock.Margin = new Thickness(0);
                textBlock.Text = " + ";
                grid.Children.Add(textBlock);

                TextBlock textBlockNewActe = new TextBlock();
                textBlockNewActe.VerticalAlignment = VerticalAlignment.Center;
                textBlockNewActe.Foreground = Tools.BorderActiveBrush;
                textBlockNewActe.Cursor = Cursors.Hand;
                textBlockNewActe.FontSize = 16.0;

                textBlockNewActe.Name = "tbNewActe";
                textBlockNewActe.FontWeight = FontWeights.SemiBold;
                textBlockNewActe.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "newacte");
                textBlockNewActe.HorizontalAlignment = HorizontalAlignment.Left;
                textBlockNewActe.Margin = new Thickness(25, 2, 0, 0);
                grid.Children.Add(textBlockNewActe);

                // An almost transparent button is stretched over the whole row, so a click
                // anywhere on it reaches Btn_Click while the two text blocks still show through.
                System.Windows.Controls.Button button = new System.Windows.Controls.Button() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Opacity = .02, Cursor = Cursors.Hand};
                button.Click += new RoutedEventHandler(Btn_Click);
                grid.Children.Add(button);
                this.spActes.Children.Add(grid);
            }

        }

        /// <summary>
        /// Inserts a NewActLine just before the last child, which is the "new act" row added by
        /// LoadActes, so that row stays at the bottom. Each click adds another form.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            NewActLine newAct = new NewActLine();
            newAct.Validated += new NewActLine.ValidatedEventHandler(Al_Validated);
            this.spActes.Children.Insert(this.spActes.Children.Count - 1, newAct);
        }

        /// <summary>
        /// Reloads only the catalogue. The act lines already billed on the appointment are not
        /// reloaded here.
        /// </summary>
        private void Acte_Deleted(object sender)
        {
            this.LoadActes();
        }

        /// <summary>
        /// Bills one unit of a catalogue act. The price and description are copied onto the new
        /// ActeDetail, and the totals in LoadActeDetails and FillPayments use those copied values.
        /// </summary>
        private void AddActe(P7DataCenter.Acte acte)
        {
            P7DataCenter.PodosatDataProvider.InsertActeDetail(new P7DataCenter.ActeDetail
            {
                Acde_ID = System.Guid.NewGuid().ToString(),
                Acde_ActeID = acte.Acte_ID,
                Acde_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                Acde_CreatedBy = Tools.CurrentPrat.Prac_ID,
                Acde_CreatedDate = new System.DateTime?(System.DateTime.Now),
                Acde_Quantity = 1,
                Acde_TTC = acte.Acte_TTC,
                Acde_LineDescription = acte.Acte_Description
            });
            this.LoadActeDetails();
            this.FillPayments();
            this.ValidationUpdateChanged();

            if (string.IsNullOrEmpty(lockedBy))
                P7DataCenter.PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
        }

        /// <summary>
        /// Adds the clicked catalogue act only when a rights record exists and Screen_Edit is true;
        /// a null Screen_Edit counts as false. The lock below is requested even when the add is
        /// refused by rights.
        /// </summary>
        private void Acte_Validated(object sender)
        {
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, Tools.ProductName, false);
                return;
            }

            if (right != null)
            {
                if (right.Screen_Edit.GetValueOrDefault())
                {
                    this.AddActe((sender as PodosatControls.SecondaryControls.ActeLine).CurrentActe);
                }
            }

            if (string.IsNullOrEmpty(lockedBy))
                P7DataCenter.PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
        }

        /// <summary>
        /// Runs after a new catalogue act is saved. Rebuilding the catalogue drops the NewActLine
        /// forms and restores the "new act" row. Payments are not refilled here.
        /// </summary>
        private void Al_Validated(object sender)
        {
            this.LoadActes();
            this.LoadActeDetails();
            this.ValidationUpdateChanged();
        }

        /// <summary>
        /// Needs one payment method selected and a positive amount; a check also needs a check
        /// number. The same handler saves both new payments and payments loaded by Pl_EditClick.
        /// </summary>
        private void btnAddPayment_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, Tools.ProductName, false);
                return;
            }
            if ((this.rbCash.Checked || this.rbCb.Checked || this.rbTransfer.Checked || this.rbCheck.Checked) && ((this.nuAmount.Value != null) && this.nuAmount.Value > 0))
            {
                if (this.rbCheck.Checked && string.IsNullOrEmpty(this.txtCheckNumber.Text))
                {
                    LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "enterchecknumber"), Tools.ProductName, false);
                }
                else
                {
                    // A new payment gets the appointment and the current time. An edited payment
                    // keeps its original Paym_Date.
                    if (this.CurrentPayment == null)
                    {
                        this.CurrentPayment = new P7DataCenter.Payments
                        {
                            Paym_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                            Paym_Date = new System.DateTime?(System.DateTime.Now)
                        };
                    }
                    // These method codes are the same strings Pl_EditClick matches when it loads a
                    // payment back into the form.
                    if (this.rbCash.Checked)
                    {
                        this.CurrentPayment.Paym_Method = "cash";
                    }
                    else
                    {
                        if (this.rbCb.Checked)
                        {
                            this.CurrentPayment.Paym_Method = "bankcard";
                        }
                        else
                        {
                            if (this.rbTransfer.Checked)
                            {
                                this.CurrentPayment.Paym_Method = "transfer";
                            }
                            else
                            {
                                if (this.rbCheck.Checked)
                                {
                                    this.CurrentPayment.Paym_Method = "check";
                                }
                            }
                        }
                    }
                    this.CurrentPayment.Paym_Status = "paid";
                    if (this.rbCheck.Checked)
                    {
                        this.CurrentPayment.Paym_CheckNumber = this.txtCheckNumber.Text;
                    }
                    else
                    {
                        this.CurrentPayment.Paym_CheckNumber = null;
                    }
                    if (nuAmount.Value != null && nuAmount.Value > 0)
                        this.CurrentPayment.Paym_Amount = Convert.ToDecimal(this.nuAmount.Value);
                    else
                        CurrentPayment.Paym_Amount = null;
                    
                    this.CurrentPayment.Paym_AppointmentID = Tools.CurrentAppointment.Appo_ID;
                    // A null Paym_ID marks a payment that was never stored. It gets a fresh GUID
                    // and is inserted, while an edited payment keeps its ID and is updated.
                    if (this.CurrentPayment.Paym_ID == null)
                    {
                        this.CurrentPayment.Paym_ID = System.Guid.NewGuid().ToString();
                        P7DataCenter.PodosatDataProvider.InsertPayment(this.CurrentPayment);
                        this.FillPayments();
                        // Clearing the method buttons and CurrentPayment makes the next click
                        // start a new payment. nuAmount is not cleared because FillPayments has
                        // just set it to the remaining balance.
                        this.rbCash.Checked = false;
                        this.rbCb.Checked = false;
                        this.rbTransfer.Checked = false;
                        this.rbCheck.Checked = false;
                        this.txtCheckNumber.Text = "";
                        this.CurrentPayment = null;
                        this.ValidationUpdateChanged();

                        if (string.IsNullOrEmpty(lockedBy))
                            PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
                    }
                    else
                    {
                        P7DataCenter.PodosatDataProvider.UpdatePayment(this.CurrentPayment);
                        this.FillPayments();
                        this.rbCash.Checked = false;
                        this.rbCb.Checked = false;
                        this.rbTransfer.Checked = false;
                        this.rbCheck.Checked = false;
                        this.txtCheckNumber.Text = "";
                        this.CurrentPayment = null;
                        this.ValidationUpdateChanged();

                        if (string.IsNullOrEmpty(lockedBy))
                            PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
                    }
                }
            }
            else
            {
                // Shown when no method is selected or the amount is missing or not positive.
                LogManager.TorravexMessageBox(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "choosepaymenttype"), Tools.ProductName, false);
            }
        }

        /// <summary>
        /// Records the current practitioner as updater (second argument) with an empty third
        /// argument, shows them in the validation control, and reloads the appointment. It runs
        /// after each change to act lines or payments.
        /// </summary>
        private void ValidationUpdateChanged()
        {
            PodosatDataProvider.UpdateAppointmentValidationActeDetail(Tools.CurrentAppointment.Appo_ID, Tools.CurrentPrat.Prac_ID, string.Empty);
            this.cvValidator.UpdatedUserID = Tools.CurrentPrat.Prac_ID;
            Tools.CurrentAppointment = PodosatDataProvider.GetVAppointmentByID(Tools.CurrentAppointment.Appo_ID);
        }

        /// <summary>
        /// Rebuilds the payment lines, their total and the amount field.
        /// </summary>
        private void FillPayments()
        {
            this.totalPayment = 0.0;
            this.spPayments.Children.Clear();
            List<P7DataCenter.Payments> all = P7DataCenter.PodosatDataProvider.GetPaymentsOfAppointment(Tools.CurrentAppointment.Appo_ID);
            foreach (P7DataCenter.Payments payment in all)
            {
                PaymentLine paymentLine = new PaymentLine(payment);
                paymentLine.DeleteClick += new PaymentLine.DeleteClickEventHandler(Pl_DeleteClick);
                paymentLine.EditClick += new PaymentLine.EditClickEventHandler(Pl_EditClick);
                this.spPayments.Children.Add(paymentLine);
                this.totalPayment += System.Convert.ToDouble(payment.Paym_Amount);
            }
            // Reads the act details from the provider again instead of reusing the total computed
            // in LoadActeDetails.
            double total = System.Convert.ToDouble(P7DataCenter.PodosatDataProvider.GetActeDetails(Tools.CurrentAppointment.Appo_ID).Sum(ro => ro.Acde_TTC * ro.Acde_Quantity));
            // The remainder is rounded up to a whole number, so 49.60 gives a maximum of 50.
            this.nuAmount.Maximum = Convert.ToInt32(Math.Ceiling(Math.Round(total - this.totalPayment, 2)));
            // The field is prefilled with the unpaid remainder. For example, a total of 75.50 with
            // 25.90 paid gives 49.6 here and a maximum of 50. When payments exceed the total, both
            // the remainder and the computed maximum are negative.
            this.nuAmount.Value = Math.Round(Convert.ToDouble(total - this.totalPayment),2);


            // Shows the amount already paid, not the remaining balance.
            this.tbTotalDigits.Text = string.Format(Tools.MoneyFormat, this.totalPayment);
        }

        /// <summary>
        /// Loads the clicked payment into the form. The next btnAddPayment_Click then updates it,
        /// because its Paym_ID is set.
        /// </summary>
        private void Pl_EditClick(object sender)
        {
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, Tools.ProductName, false);
                return;
            }

            this.CurrentPayment = (sender as PodosatControls.SecondaryControls.Recettes.PaymentLine).CurrentPayment;
            if (this.CurrentPayment != null)
            {
                this.rbCb.Checked = false;
                this.rbCash.Checked = false;
                this.rbCheck.Checked = false;
                this.rbTransfer.Checked = false;
                this.txtCheckNumber.Text = "";

                if (this.CurrentPayment.Paym_Method == "cash")
                {
                    this.rbCash.Checked = true;
                }
                else
                {
                    if (this.CurrentPayment.Paym_Method == "bankcard")
                    {
                        this.rbCb.Checked = true;
                    }
                    else
                    {
                        if (this.CurrentPayment.Paym_Method == "check")
                        {
                            this.rbCheck.Checked = true;
                            this.txtCheckNumber.Text = this.CurrentPayment.Paym_CheckNumber;
                        }
                        else
                        {
                            if (this.CurrentPayment.Paym_Method == "transfer")
                            {
                                this.rbTransfer.Checked = true;
                            }
                        }
                    }
                }
                if (this.nuAmount.Maximum < this.CurrentPayment.Paym_Amount)
                {
                    this.nuAmount.Maximum = Convert.ToInt32(this.CurrentPayment.Paym_Amount);
                }
                // Sums every stored payment and subtracts the edited one, leaving only the other
                // payments. The maximum then allows the edited payment to cover the whole balance.
                // For example, a total of 75.50 with payments of 20 and 30, editing the 30, gives
                // 75.50 − 20 = 55.50, so the maximum is 56.
                double otherPayments = 0.0;
                foreach (P7DataCenter.Payments payment in P7DataCenter.PodosatDataProvider.GetPaymentsOfAppointment(Tools.CurrentAppointment.Appo_ID))
                {
                    otherPayments += System.Convert.ToDouble(payment.Paym_Amount);
                }
                otherPayments -= System.Convert.ToDouble(this.CurrentPayment.Paym_Amount);
                double total = System.Convert.ToDouble(P7DataCenter.PodosatDataProvider.GetActeDetails(Tools.CurrentAppointment.Appo_ID).Sum(ro => ro.Acde_TTC * ro.Acde_Quantity));
                this.nuAmount.Maximum = Convert.ToInt32(Math.Ceiling(Math.Round(total - otherPayments, 2)));
                this.nuAmount.Value = Math.Round(Convert.ToDouble(this.CurrentPayment.Paym_Amount),2);
                this.nuAmount.Value = Convert.ToDouble(this.CurrentPayment.Paym_Amount);
                if (!string.IsNullOrEmpty(this.CurrentPayment.Paym_CheckNumber))
                {
                    this.txtCheckNumber.Text = this.CurrentPayment.Paym_CheckNumber;
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes the payment by ID. The line is removed from its
        /// panel, and FillPayments rebuilds the list and the amount field from storage.
        /// </summary>
        private void Pl_DeleteClick(object sender)
        {
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, Tools.ProductName, false);
                return;
            }
            System.Windows.MessageBoxResult result = LogManager.TorravexMessageBox(Tools.DeleteItemMessage, "Cadélio", true);
            if (result == System.Windows.MessageBoxResult.Yes && P7DataCenter.PodosatDataProvider.DeletePayment((sender as PodosatControls.SecondaryControls.Recettes.PaymentLine).CurrentPayment.Paym_ID))
            {
                PaymentLine paymentLine = sender as PodosatControls.SecondaryControls.Recettes.PaymentLine;
                (paymentLine.Parent as Panel).Children.Remove(paymentLine);
                this.FillPayments();
                this.ValidationUpdateChanged();
            }

            // The lock is requested whether or not the user confirmed or the delete succeeded.
            if (string.IsNullOrEmpty(lockedBy))
                P7DataCenter.PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
        }

        /// <summary>
        /// Opens the print dialog for the "recette" layout and blocks until it closes.
        /// </summary>
        private void imgPrint_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PrintingWindow printingWindow = new PrintingWindow("recette", string.Empty, string.Empty);
            printingWindow.ShowDialog();
        }

        /// <summary>
        /// Needs licence option 39. The executable path is built by plain string concatenation, so
        /// Tools.AnaelRoot must end with a path separator.
        /// </summary>
        private void btnTeleTransmission_Click(object sender, RoutedEventArgs e)
        {
            if (!Tools.OptionAvailable(39))
            {
                Tools.ShowVersionMessageBox();
                return;
            }
            try
            {
                string path = Tools.AnaelRoot + "Anael.exe";
                if (!File.Exists(path))
                {
                    LogManager.TorravexMessageBox("Le chemin Anaël introuvable.", Tools.ProductName, false);
                    return;
                }

                // When no process of that name is running, the program is started and this call
                // waits until it is idle for input. Otherwise the running instance is sent the
                // ACTIVATETELETRANSMISSION message.
                if (Process.GetProcessesByName("anael").Length == 0)
                {
                    Process process = Process.Start(path);
                    process.WaitForInputIdle();
                }
                else
                {
                    ApplicationNotifier.Notifier(ApplicationNotifier.WM.ACTIVATETELETRANSMISSION);
                }
            }
            catch (Exception ex)
            {
                // Any failure while locating, starting or notifying the program is passed to
                // LogManager.ParseError under the label "LancerTeleTransmission".
                LogManager.ParseError(ex, "LancerTeleTransmission", false);
            }
        }

    }
}
