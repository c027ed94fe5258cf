/*
 * Settings screen that edits stored parameters and caption lists. The first Loaded event fills the
 * caption editors, the shoe brands and the four free texts, and hides sections according to
 * Tools.OptionAvailable and whether the user has the admin profile. Picking a profile in
 * cmbProfils then reloads home items, consultation items, interface mode, week-end display and
 * default agenda slot for that profile. Per-profile choices are Parameter rows keyed by profile ID
 * and by a name taken from a code or record ID, written through InsertOrUpdateParameter; several
 * loaders create a missing row with a default. Consultation settings use three nested panels, and
 * CurrentSecondLevel records what the middle panel shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using P7DataCenter;
using PodosatControls;
using PodosatControls.SecondaryControls;
using PodosatControls.SecondaryControls.Personnalisation;
using P7DataCenter.CustomClasses;
using PodosatControls.SecondaryControls.Interrogatory;
using P7DataCenter.Models;
using PodosatLogManager;

namespace ObvoMex
{
    public partial class Personnalisation : UserControl
    {
        #region Private Properties
        /// <summary>
        /// Set at the end of the first Loaded pass so the loaders, the handler wiring in
        /// LoadDiversTexts and the visibility rules run once. WPF raises Loaded again whenever the
        /// control re-enters the visual tree; without this flag the TextChanged handlers would be
        /// attached again each time, and each keystroke would be saved several times.
        /// </summary>
        private bool loaded = false;
        #endregion Private Properties


        /// <summary>
        /// InitializeComponent creates the XAML-named controls that every loader below writes into,
        /// so nothing can be loaded before it has run.
        /// </summary>
        public Personnalisation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Profile-independent lists are built once here. The profile-dependent sections are built
        /// by cmbProfils_SelectionChanged, which depends on the profile combo that LoadProfils
        /// fills first.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!loaded)
            {
                // Runs first so the combo already holds the user's own profile as SelectedValue,
                // which the profile-dependent loaders read through cmbProfils.SelectedValue.
                LoadProfils();

                // Only a user with the admin profile can switch profile. For other users the combo
                // is hidden but keeps their own profile selected, so their edits are written under
                // that profile.
                if (Tools.CurrentPrat.Prac_ProfilID != Tools.AdminProfilID)
                {
                    cmbProfils.Visibility = Visibility.Collapsed;
                }


                // None of these loaders depends on the selected profile: caption lists are read in
                // the current language and brands are read for everyone, so they are built once.
                LoadSports();
                LoadEventTypes();
                LoadGenders();
                LoadRooms();
                LoadPatientReasons();
                LoadInsoleTypes();
                LoadShoeTypes();
                LoadBrands();
                LoadDiversTexts();

                loaded = true;

                // Sections for unavailable options are collapsed after their lists have been
                // built, not skipped, so those lists exist even while hidden.
                if (!Tools.OptionAvailable(Options.AGENDA))
                {
                    grdAgendaPlages.Visibility = Visibility.Collapsed;
                    tbConsultation.Visibility = Visibility.Collapsed;
                    brdAppointmentTypes.Visibility = Visibility.Collapsed;
                    brdSalle.Visibility = Visibility.Collapsed;
                    tbRooms.Visibility = Visibility.Collapsed;
                }

                if (!Tools.OptionAvailable(Options.SHOEMODEL))
                {
                    grdBrands.Visibility = Visibility.Collapsed;
                }

                if (!Tools.OptionAvailable(Options.EVENTTYPE))
                {
                    brdEventType.Visibility = Visibility.Collapsed;
                    tbEventType.Visibility = Visibility.Collapsed;
                }
            }

            // Runs on each Loaded, outside the one-time block, and after the loaders have added
            // their lines.
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "Personnalisation");
        }

        /// <summary>
        /// Reads the four free texts Divers_Text_1 to Divers_Text_4. They are stored under the
        /// admin profile rather than the selected one, so all profiles share one set. A missing row
        /// is inserted through InsertParameter and the box shows the same default; for example, a
        /// missing Divers_Text_3 is written and shown as "Divers 3". An exception is logged, and
        /// the boxes not yet reached keep their current text.
        /// </summary>
        private void LoadDiversTexts()
        {
            try
            {
                Parameter param1 = PodosatDataProvider.GetParameterByProfil(Tools.AdminProfilID, "Divers_Text_1");
                if (param1 == null)
                {
                    InsertParameter("1");
                    txtDivers1.Text = "Divers 1";
                }
                else
                {
                    txtDivers1.Text = param1.Param_Value;
                }

                Parameter param2 = PodosatDataProvider.GetParameterByProfil(Tools.AdminProfilID, "Divers_Text_2");
                if (param2 == null)
                {
                    InsertParameter("2");
                    txtDivers2.Text = "Divers 2";
                }
                else
                {
                    txtDivers2.Text = param2.Param_Value;
                }

                Parameter param3 = PodosatDataProvider.GetParameterByProfil(Tools.AdminProfilID, "Divers_Text_3");
                if (param3 == null)
                {
                    InsertParameter("3");
                    txtDivers3.Text = "Divers 3";
                }
                else
                {
                    txtDivers3.Text = param3.Param_Value;
                }

                Parameter param4 = PodosatDataProvider.GetParameterByProfil(Tools.AdminProfilID, "Divers_Text_4");
                if (param4 == null)
                {
                    InsertParameter("4");
                    txtDivers4.Text = "Divers 4";
                }
                else
                {
                    txtDivers4.Text = param4.Param_Value;
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "LoadDiversTexts", false);
            }
            finally
            {
                // Attached in finally, after the Text assignments, so filling the boxes does not
                // write their text straight back, and editing still works if a lookup failed.
                // txtDivers_TextChanged builds the parameter name from each box's Tag, so the Tags
                // must be "1" to "4" to match the names read above.
                txtDivers1.TextChanged += new TextChangedEventHandler(txtDivers_TextChanged);
                txtDivers2.TextChanged += new TextChangedEventHandler(txtDivers_TextChanged);
                txtDivers3.TextChanged += new TextChangedEventHandler(txtDivers_TextChanged);
                txtDivers4.TextChanged += new TextChangedEventHandler(txtDivers_TextChanged);
            }
        }

        /// <summary>
        /// Creates the row for one free text. The value is only the suffix, so "2" gives the name
        /// Divers_Text_2 with the value "Divers 2". A fresh GUID becomes the ID, and the row is
        /// scoped to AdminProfilID to match the lookup in LoadDiversTexts.
        /// </summary>
        private void InsertParameter(string value)
        {
            Parameter param = new Parameter();
            param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            param.Param_CreatedBy = Tools.CurrentPrat.Prac_ID;
            param.Param_CreatedDate = DateTime.Now;
            param.Param_ID = Guid.NewGuid().ToString();
            param.Param_Name = "Divers_Text_" + value;
            param.Param_ProfilID = Tools.AdminProfilID;
            param.Param_Value = "Divers " + value;

            PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
        }

        /// <summary>
        /// Fills the profile combo in the current language and selects the user's own profile.
        /// Every loader that reads cmbProfils.SelectedValue as a string depends on this selection.
        /// </summary>
        private void LoadProfils()
        {
            List<ProfilVM> Profils = PodosatDataProvider.GetProfilList(Tools.CurrentLanguage);

            cmbProfils.ItemsSource = Profils;
            cmbProfils.SelectedValue = Tools.CurrentPrat.Prac_ProfilID;
        }


        /// <summary>
        /// Rebuilds the model panel for one brand: one ModelEditor per stored model, then a
        /// trailing editor with a null model that is used to add a model to brandID. Every editor's
        /// Saved calls Me_Saved, which rebuilds this panel, so a saved edit or addition shows at
        /// once.
        /// </summary>
        private void LoadModels(string brandID)
        {
            List<Ex_ShoeModels> models = PodosatDataProvider.GetAllModels(brandID);

            // Cleared first because this method runs again after each save; without the clear, the
            // models would be appended below the old list.
            dspModel.Children.Clear();
            PodosatControls.SecondaryControls.Personnalisation.ModelEditor Editor;

            foreach (Ex_ShoeModels model in models)
            {
                Editor = new ModelEditor(model, brandID);
                Editor.Saved += new ModelEditor.SavedEventHandler(Me_Saved);
                dspModel.Children.Add(Editor);
            }

            Editor = new ModelEditor(null, brandID);
            Editor.Saved += new ModelEditor.SavedEventHandler(Me_Saved);
            dspModel.Children.Add(Editor);
        }

        private void Me_Saved(object sender)
        {
            // Takes the brand from the saved editor's model, so the panel is rebuilt for the brand
            // that model belongs to.
            LoadModels((sender as PodosatControls.SecondaryControls.Personnalisation.ModelEditor).CurrentModel.Model_BrandID);
        }

        /// <summary>
        /// Rebuilds the brand panel with one BrandEditor per stored brand, plus a trailing blank
        /// editor for adding a brand. Selecting an existing brand loads its models into the model
        /// panel. The blank editor gets no OnSelected handler, so selecting it loads nothing.
        /// </summary>
        private void LoadBrands()
        {
            List<Ex_ShoeBrands> brands = PodosatDataProvider.GetAllBrands();

            dspBrand.Children.Clear();
            PodosatControls.SecondaryControls.Personnalisation.BrandEditor Editor;

            foreach (Ex_ShoeBrands brand in brands)
            {
                Editor = new BrandEditor(brand);
                Editor.Saved += new BrandEditor.SavedEventHandler(Bp_Saved);
                Editor.OnSelected += new BrandEditor.OnSelectedEventHandler(Bp_OnSelected);
                dspBrand.Children.Add(Editor);
            }

            Editor = new BrandEditor(null);
            Editor.Saved += new BrandEditor.SavedEventHandler(Bp_Saved);
            dspBrand.Children.Add(Editor);
        }

        private void Bp_OnSelected(object sender)
        {
            // Each selection replaces the model panel with the selected brand's models, because
            // LoadModels clears the panel first.
            LoadModels((sender as PodosatControls.SecondaryControls.Personnalisation.BrandEditor).CurrentBrand.Brand_ID);
        }

        private void Bp_Saved(object sender)
        {
            // Any brand save rebuilds the whole brand list; the model panel is left as it was.
            LoadBrands();
        }

        /// <summary>
        /// Lists the Pati_Reason captions alphabetically in the current language, one editable line
        /// each, followed by a blank line for a new reason. Saving the blank line rebuilds this
        /// list, so the new caption appears with a fresh blank line after it. The existing lines
        /// use the shared Caption_Saved, which rebuilds the sports list.
        /// </summary>
        private void LoadPatientReasons()
        {
            dspPatientReason.Children.Clear();
            PodosatControls.SecondaryControls.Personnalisation.CustomCaptionLine Line;

            foreach (CustomCaption capt in PodosatDataProvider.GetCaptionsByFamilyAlphabetique("Pati_Reason", Tools.CurrentLanguage))
            {
                Line = new CustomCaptionLine(capt.Capt_Family, capt.Capt_Code);
                Line.Saved += new CustomCaptionLine.SavedEventHandler(Caption_Saved);
                dspPatientReason.Children.Add(Line);
            }

            Line = new CustomCaptionLine("Pati_Reason", "");
            Line.Saved += new CustomCaptionLine.SavedEventHandler(PatientReasonCaption_Saved);
            dspPatientReason.Children.Add(Line);
        }

        private void PatientReasonCaption_Saved(object sender)
        {
            LoadPatientReasons();
        }

        /// <summary>
        /// Same layout as LoadPatientReasons, for the Appo_Room family. RoomCaption_Saved rebuilds
        /// this list after a new room is saved. The room section is collapsed when the AGENDA
        /// option is unavailable.
        /// </summary>
        private void LoadRooms()
        {
            dspRoom.Children.Clear();
            PodosatControls.SecondaryControls.Personnalisation.CustomCaptionLine Line;

            foreach (CustomCaption capt in PodosatDataProvider.GetCaptionsByFamilyAlphabetique("Appo_Room", Tools.CurrentLanguage))
            {
                Line = new CustomCaptionLine(capt.Capt_Family, capt.Capt_Code);
                Line.Saved += new CustomCaptionLine.SavedEventHandler(Caption_Saved);
                dspRoom.Children.Add(Line);
            }

            Line = new CustomCaptionLine("Appo_Room", "");
            Line.Saved += new CustomCaptionLine.SavedEventHandler(RoomCaption_Saved);
            dspRoom.Children.Add(Line);
        }

        private void RoomCaption_Saved(object sender)
        {
            LoadRooms();
        }

        /// <summary>
        /// Same layout, for the Pati_Gender family. Only the trailing blank line is wired to
        /// GenderCaption_Saved, which rebuilds this list.
        /// </summary>
        private void LoadGenders()
        {
            dspGender.Children.Clear();
            PodosatControls.SecondaryControls.Personnalisation.CustomCaptionLine Line;

            foreach (CustomCaption capt in PodosatDataProvider.GetCaptionsByFamilyAlphabetique("Pati_Gender", Tools.CurrentLanguage))
            {
                Line = new CustomCaptionLine(capt.Capt_Family, capt.Capt_Code);
                Line.Saved += new CustomCaptionLine.SavedEventHandler(Caption_Saved);
                dspGender.Children.Add(Line);
            }

            Line = new CustomCaptionLine("Pati_Gender", "");
            Line.Saved += new CustomCaptionLine.SavedEventHandler(GenderCaption_Saved);
            dspGender.Children.Add(Line);
        }

        private void GenderCaption_Saved(object sender)
        {
            LoadGenders();
        }

        /// <summary>
        /// Same layout, for the EventType family. EventCaptionSaved rebuilds this list after a new
        /// entry, and the section is collapsed without the EVENTTYPE option.
        /// </summary>
        private void LoadEventTypes()
        {
            dspEventType.Children.Clear();
            PodosatControls.SecondaryControls.Personnalisation.CustomCaptionLine Line;

            foreach (CustomCaption capt in PodosatDataProvider.GetCaptionsByFamilyAlphabetique("EventType", Tools.CurrentLanguage))
            {
                Line = new CustomCaptionLine(capt.Capt_Family, capt.Capt_Code);
                Line.Saved += new CustomCaptionLine.SavedEventHandler(Caption_Saved);
                dspEventType.Children.Add(Line);
            }

            Line = new CustomCaptionLine("EventType", "");
            Line.Saved += new CustomCaptionLine.SavedEventHandler(EventCaptionSaved);
            dspEventType.Children.Add(Line);
        }

        private void EventCaptionSaved(object sender)
        {
            LoadEventTypes();
        }

        /// <summary>
        /// Same layout, for Pati_Sport, except that the blank line also uses Caption_Saved. Because
        /// that handler rebuilds this list, both editing and adding a sport refresh it.
        /// </summary>
        private void LoadSports()
        {
            dspSports.Children.Clear();
            PodosatControls.SecondaryControls.Personnalisation.CustomCaptionLine Line;

            foreach (CustomCaption capt in PodosatDataProvider.GetCaptionsByFamilyAlphabetique("Pati_Sport", Tools.CurrentLanguage))
            {
                Line = new CustomCaptionLine(capt.Capt_Family, capt.Capt_Code);
                Line.Saved += new CustomCaptionLine.SavedEventHandler(Caption_Saved);
                dspSports.Children.Add(Line);
            }

            Line = new CustomCaptionLine("Pati_Sport", "");
            Line.Saved += new CustomCaptionLine.SavedEventHandler(Caption_Saved);
            dspSports.Children.Add(Line);
        }

        /// <summary>
        /// For Shoe_Type, the existing lines and the blank line all call ShoeType_Saved, so any
        /// save rebuilds this list.
        /// </summary>
        private void LoadShoeTypes()
        {
            dspShoeType.Children.Clear();
            PodosatControls.SecondaryControls.Personnalisation.CustomCaptionLine Line;

            foreach (CustomCaption capt in PodosatDataProvider.GetCaptionsByFamilyAlphabetique("Shoe_Type", Tools.CurrentLanguage))
            {
                Line = new CustomCaptionLine(capt.Capt_Family, capt.Capt_Code);
                Line.Saved += new CustomCaptionLine.SavedEventHandler(ShoeType_Saved);
                dspShoeType.Children.Add(Line);
            }

            Line = new CustomCaptionLine("Shoe_Type", "");
            Line.Saved += new CustomCaptionLine.SavedEventHandler(ShoeType_Saved);
            dspShoeType.Children.Add(Line);
        }

        /// <summary>
        /// For Insole_Type, every line calls InsoleType_Saved, so any save rebuilds this list.
        /// </summary>
        private void LoadInsoleTypes()
        {
            dspInsoleType.Children.Clear();
            PodosatControls.SecondaryControls.Personnalisation.CustomCaptionLine Line;

            foreach (CustomCaption capt in PodosatDataProvider.GetCaptionsByFamilyAlphabetique("Insole_Type", Tools.CurrentLanguage))
            {
                Line = new CustomCaptionLine(capt.Capt_Family, capt.Capt_Code);
                Line.Saved += new CustomCaptionLine.SavedEventHandler(InsoleType_Saved);
                dspInsoleType.Children.Add(Line);
            }

            Line = new CustomCaptionLine("Insole_Type", "");
            Line.Saved += new CustomCaptionLine.SavedEventHandler(InsoleType_Saved);
            dspInsoleType.Children.Add(Line);
        }

        private void InsoleType_Saved(object sender)
        {
            LoadInsoleTypes();
        }

        private void ShoeType_Saved(object sender)
        {
            LoadShoeTypes();
        }

        /// <summary>
        /// Rebuilds only the sports list. It is the Saved handler of the existing lines in the
        /// reason, room, gender, event type and sport lists, so saving any one of those refreshes
        /// the sports panel.
        /// </summary>
        private void Caption_Saved(object sender)
        {
            LoadSports();
        }

        /// <summary>
        /// Shows the default agenda slot for the selected profile on the spHours radio buttons. The
        /// slots come from the agenda-plages captions, and the current choice comes from the
        /// AgendaDefaultPlage parameter, which is created as "60" when missing. Each child of
        /// spHours is cast to PodosatRadioButton and its Tag is compared as a string, so every
        /// child must be such a button with a non-null Tag.
        /// </summary>
        private void LoadAgendaPlages()
        {
            // Clears the consultation sub-panels. Because cmbProfils_SelectionChanged calls this
            // method last, a profile change leaves no second- or third-level list from the
            // previous profile on screen.
            dspConsultationSecondLevel.Clear();
            dspConsultationThirdLevel.Clear();
            List<CustomCaption> plages = PodosatDataProvider.GetCaptionsByFamily("agenda-plages");
            Parameter param = PodosatDataProvider.GetParameterByProfil(cmbProfils.SelectedValue.ToString(), "AgendaDefaultPlage");

            if (param == null)
            {
                param = new Parameter();
                param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
                param.Param_CreatedBy = Tools.CurrentPrat.Prac_ID;
                param.Param_CreatedDate = DateTime.Now;
                param.Param_ID = Guid.NewGuid().ToString();
                param.Param_Name = "AgendaDefaultPlage";
                param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
                param.Param_Value = "60";
                PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);

                // Read back after the insert so that param holds the stored row the matching below
                // compares against.
                param = PodosatDataProvider.GetParameterByProfil(cmbProfils.SelectedValue.ToString(), "AgendaDefaultPlage");
            }

            // Every button is unchecked first so that only the stored value ends up checked.
            foreach (PodosatRadioButton line in spHours.Children)
            {
                line.Checked = false;
            }

            // For each caption, the button whose Tag equals the caption code gets the translated
            // caption in Uid, and the button whose Tag equals the stored value is checked. The
            // check sits inside the caption loop, so with no agenda-plages captions no button is
            // checked. Example: a stored "60" checks the button tagged "60".
            foreach (CustomCaption capt in plages)
            {
                foreach (PodosatRadioButton line in spHours.Children)
                {
                    if (line.Tag.ToString() == capt.Capt_Code) line.Uid = MultiLanguageHelper.GetCaption(Tools.CaptionList, capt.Capt_Family, capt.Capt_Code);
                    if (line.Tag.ToString() == param.Param_Value) line.Checked = true;
                }
            }
        }

        /// <summary>
        /// Saves the checked button's Tag as the AgendaDefaultPlage value for the selected profile.
        /// LoadAgendaPlages matches this value against the Tags on the next load.
        /// </summary>
        private void PlageLine_Checked(object sender)
        {
            string plageValue = (sender as PodosatRadioButton).Tag.ToString();

            Parameter paramPlages = new Parameter();
            paramPlages.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            paramPlages.Param_Name = "AgendaDefaultPlage";
            paramPlages.Param_Value = plageValue;
            paramPlages.Param_ProfilID = cmbProfils.SelectedValue.ToString();
            PodosatDataProvider.InsertOrUpdateParameter(paramPlages, cmbProfils.SelectedValue.ToString());
        }

        /// <summary>
        /// Only a stored value of exactly "false" selects hide; a missing row or any other value
        /// selects show. Unlike most loaders here, this one creates no row.
        /// </summary>
        private void LoadAgendaOptions()
        {
            rbShowWeekEnd.Checked = false;
            rbHideWeekEnd.Checked = false;

            Parameter param = PodosatDataProvider.GetParameterByProfil(cmbProfils.SelectedValue.ToString(), "agenda-show-week-end");

            if (param != null && param.Param_Value == "false")
            {
                rbHideWeekEnd.Checked = true;
            }
            else
            {
                rbShowWeekEnd.Checked = true;
            }
        }

        /// <summary>
        /// Stores one agenda day flag. The parameter name is the checkbox Code, and the value comes
        /// from bool.ToString, so it is "True" or "False".
        /// </summary>
        private void AgendaDaysLine_Clicked(object sender)
        {
            string name = (sender as PodosatCheckBox).Code;
            Boolean value = (sender as PodosatCheckBox).IsChecked;

            Parameter param = new Parameter();
            param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            param.Param_Name = name;
            param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
            param.Param_Value = value.ToString();
            PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
        }

        /// <summary>
        /// Puts a new ConsultationItemEditor in the appointment-types border on each profile
        /// change, then shows the interface mode. A missing interface-mode row is created as
        /// "jour", and any stored value other than "jour" checks pcbNuit.
        /// </summary>
        private void LoadConsultationEditor()
        {
            brdAppointmentTypes.Child = new ConsultationItemEditor();
            pcbJour.Checked = false;
            pcbNuit.Checked = false;

            Parameter param = PodosatDataProvider.GetParameterByProfil(cmbProfils.SelectedValue.ToString(), "interface-mode");
            if (param == null)
            {
                param = new Parameter();
                param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
                param.Param_CreatedBy = Tools.CurrentPrat.Prac_ID;
                param.Param_CreatedDate = DateTime.Now;
                param.Param_ID = Guid.NewGuid().ToString();
                param.Param_Name = "interface-mode";
                param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
                param.Param_Value = "jour";
                PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
                // Both buttons were cleared above, so only the button set here stays checked.
                pcbJour.Checked = true;
            }
            else
            {
                if (param.Param_Value == "jour")
                    pcbJour.Checked = true;
                else
                    pcbNuit.Checked = true;
            }
        }

        #region Home page
        /// <summary>
        /// Builds the home-page item list from the home-items captions, with each CheckableLine
        /// scoped to the selected profile. Only the lines coded home-rappels and home-availbility
        /// get a Clicked handler; both handlers fill spHomeOptions. The codes are compared exactly
        /// as they are spelled here.
        /// </summary>
        private void LoadHomeItems()
        {
            dspHome.Clear();

            List<CustomCaption> aItems = new List<CustomCaption>();
            aItems = PodosatDataProvider.GetCaptionsByFamily("home-items");

            CheckableLine Items;
            foreach (CustomCaption item in aItems)
            {
                Items = new CheckableLine(item.Capt_Family, item.Capt_Code, cmbProfils.SelectedValue.ToString());
                if (item.Capt_Code == "home-rappels")
                {
                    Items.Clicked += new CheckableLine.ClickedEventHandler(Rappels_Clicked);
                }
                else if (item.Capt_Code == "home-availbility")
                {
                    Items.Clicked += new CheckableLine.ClickedEventHandler(DisponibilityLine_Clicked);
                }

                dspHome.AddItem(Items);
            }
        }

        /// <summary>
        /// Shows one checkbox per practitioner of the user's agency, sorted by display name, in the
        /// home options panel. The panel is cleared first, so it holds only the options of the last
        /// clicked line.
        /// </summary>
        private void DisponibilityLine_Clicked(object sender)
        {
            spHomeOptions.Children.Clear();

            List<CustomItem> practs = PodosatDataProvider.GetPractitioners(Tools.CurrentPrat.Prac_AgencyID, Tools.CurrentLanguage);
            // The first entry returned by GetPractitioners is removed before sorting, so it never
            // gets a checkbox.
            practs.Remove(practs[0]);

            foreach (CustomItem item in practs.OrderBy(ro => ro.Display))
            {
                PodosatCheckBox cb = new PodosatCheckBox(item.Value, item.Display);
                spHomeOptions.Children.Add(cb);
            }
        }

        /// <summary>
        /// Shows one radio per reminder-mode caption in the home options panel; checking one saves
        /// it through Line_Checked.
        /// </summary>
        private void Rappels_Clicked(object sender)
        {
            spHomeOptions.Children.Clear();

            List<CustomCaption> rappels = PodosatDataProvider.GetCaptionsByFamily("reminder-mode");

            PodosatParametrageRadio Rappel;
            foreach (CustomCaption item in rappels)
            {
                Rappel = new PodosatParametrageRadio(item.Capt_Family, item.Capt_Code, "reminder-mode");
                Rappel.Checked += new PodosatParametrageRadio.CheckedEventHandler(Line_Checked);
                spHomeOptions.Children.Add(Rappel);
            }
        }

        /// <summary>
        /// Saves the checked radio's code as reminder-mode for the selected profile.
        /// </summary>
        private void Line_Checked(object sender)
        {
            Parameter param = new Parameter();

            param.Param_Name = "reminder-mode";
            param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
            param.Param_Value = (sender as PodosatParametrageRadio).Code;

            PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
        }

        /// <summary>
        /// After a reorder, the home list is rebuilt from the captions, and the options panel is
        /// cleared because the line it belonged to has been replaced.
        /// </summary>
        private void dspHome_OrderChanged(UIElementCollection items)
        {
            spHomeOptions.Children.Clear();
            LoadHomeItems();
        }
        #endregion home

        #region consultation
        /// <summary>
        /// Builds the top consultation level from the consultation-items captions. Each known code
        /// gets the handler that fills the second panel, and that handler records the kind in
        /// CurrentSecondLevel so that reordering the second panel reloads the same list. Lines with
        /// other codes are shown but do nothing when clicked.
        /// </summary>
        private void LoadConsultationItems()
        {
            dspConsultation.Clear();

            List<CustomCaption> aItems = new List<CustomCaption>();
            aItems = PodosatDataProvider.GetCaptionsByFamily("consultation-items");

            CheckableLine Items;
            foreach (CustomCaption item in aItems)
            {
                Items = new CheckableLine(item.Capt_Family, item.Capt_Code, cmbProfils.SelectedValue.ToString());

                if (item.Capt_Code == "exam")
                {
                    Items.Clicked += new CheckableLine.ClickedEventHandler(ExamLine_Clicked);
                }
                else if (item.Capt_Code == "pedicure")
                {
                    Items.Clicked += new CheckableLine.ClickedEventHandler(PedicureLine_Clicked);
                }
                else if (item.Capt_Code == "anamnesis-interrogatory")
                {
                    Items.Clicked += new CheckableLine.ClickedEventHandler(InterrogatoryLine_Clicked);
                }
                else if (item.Capt_Code == "prescription")
                {
                    Items.Clicked += new CheckableLine.ClickedEventHandler(PrescriptionLine_Clicked);
                }
                else if (item.Capt_Code == "anamnesis")
                {
                    Items.Clicked += new CheckableLine.ClickedEventHandler(AnamnesisLine_Clicked);
                }
                else if (item.Capt_Code == "acquisition")
                {
                    Items.Clicked += new CheckableLine.ClickedEventHandler(AcquisitionLine_Clicked);
                }
                else if (item.Capt_Code == "atelier")
                {
                    Items.Clicked += new CheckableLine.ClickedEventHandler(AtelierLine_Clicked);
                }

                // The prescription line is built and wired above but left out of the panel, so no
                // prescription entry appears at the top level.
                if (item.Capt_Code != "prescription")
                {
                    dspConsultation.AddItem(Items);
                }
            }
        }

        private void AtelierLine_Clicked(object sender)
        {
            LoadAtelierItems();
        }

        /// <summary>
        /// Insole second level: sets CurrentSecondLevel first, then clears both sub-panels and
        /// lists the disponible-insole-items captions as CheckableLines for the selected profile.
        /// </summary>
        private void LoadAtelierItems()
        {
            CurrentSecondLevel = SecondLevel.Semelle;
            dspConsultationSecondLevel.Clear();
            dspConsultationThirdLevel.Clear();

            List<CustomCaption> items = new List<CustomCaption>();
            items = PodosatDataProvider.GetCaptionsByFamily("disponible-insole-items");

            CheckableLine Items;
            foreach (CustomCaption item in items)
            {
                // A second-level item's on/off flag is stored per profile, under a parameter named
                // after the caption code. A missing row is created as "True", so a new item starts
                // enabled. The same rule applies to prescription and questionnaire rows below.
                Parameter param = PodosatDataProvider.GetParameterByProfil(cmbProfils.SelectedValue.ToString(), item.Capt_Code);
                Boolean checkParam = false;

                if (param == null)
                {
                    checkParam = true;

                    param = new Parameter();
                    param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
                    param.Param_Name = item.Capt_Code;
                    param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
                    param.Param_Value = checkParam.ToString();

                    PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
                }
                else
                {
                    checkParam = param.Param_Value.ToLower() == "true"; ;
                }

                Items = new CheckableLine("disponible-insole-items", item.Capt_Code, cmbProfils.SelectedValue.ToString());
                dspConsultationSecondLevel.AddItem(Items);
            }
        }

        private void AcquisitionLine_Clicked(object sender)
        {
            LoadAcquisitionItems();
        }

        /// <summary>
        /// Acquisition second level, built the same way as LoadAtelierItems, from the
        /// disponible-acquisition-items captions.
        /// </summary>
        private void LoadAcquisitionItems()
        {
            CurrentSecondLevel = SecondLevel.Acquisition;
            dspConsultationSecondLevel.Clear();
            dspConsultationThirdLevel.Clear();

            List<CustomCaption> items = new List<CustomCaption>();
            items = PodosatDataProvider.GetCaptionsByFamily("disponible-acquisition-items");

            CheckableLine Items;
            foreach (CustomCaption item in items)
            {
                Parameter param = PodosatDataProvider.GetParameterByProfil(cmbProfils.SelectedValue.ToString(), item.Capt_Code);
                Boolean checkParam = false;

                if (param == null)
                {
                    checkParam = true;

                    param = new Parameter();
                    param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
                    param.Param_Name = item.Capt_Code;
                    param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
                    param.Param_Value = checkParam.ToString();

                    PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
                }
                else
                {
                    checkParam = param.Param_Value.ToLower() == "true"; ;
                }

                Items = new CheckableLine("disponible-acquisition-items", item.Capt_Code, cmbProfils.SelectedValue.ToString());
                dspConsultationSecondLevel.AddItem(Items);
            }
        }

        private void AnamnesisLine_Clicked(object sender)
        {
            LoadAnamnesisItems();
        }

        /// <summary>
        /// Anamnesis second level, same pattern. The family name is passed with this exact
        /// capitalisation, both for the lookup and for the lines.
        /// </summary>
        private void LoadAnamnesisItems()
        {
            CurrentSecondLevel = SecondLevel.Anamnesis;
            dspConsultationSecondLevel.Clear();
            dspConsultationThirdLevel.Clear();

            List<CustomCaption> items = new List<CustomCaption>();
            items = PodosatDataProvider.GetCaptionsByFamily("disponible-Anamnesis-items");

            CheckableLine Items;
            foreach (CustomCaption item in items)
            {
                Parameter param = PodosatDataProvider.GetParameterByProfil(cmbProfils.SelectedValue.ToString(), item.Capt_Code);
                Boolean checkParam = false;

                if (param == null)
                {
                    checkParam = true;

                    param = new Parameter();
                    param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
                    param.Param_Name = item.Capt_Code;
                    param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
                    param.Param_Value = checkParam.ToString();

                    PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
                }
                else
                {
                    checkParam = param.Param_Value.ToLower() == "true"; ;
                }

                Items = new CheckableLine("disponible-Anamnesis-items", item.Capt_Code, cmbProfils.SelectedValue.ToString());
                dspConsultationSecondLevel.AddItem(Items);
            }
        }

        private void PrescriptionLine_Clicked(object sender)
        {
            LoadPrescriptionHeaders();
        }

        /// <summary>
        /// Prescription second level: one line per prescription header of the agency, checked from
        /// a per-profile flag named after the header ID. Clicking a header fills the third panel
        /// with its lines, and a trailing blank line adds a new header.
        /// </summary>
        private void LoadPrescriptionHeaders()
        {
            CurrentSecondLevel = SecondLevel.Prescription;
            dspConsultationSecondLevel.Clear();
            dspConsultationThirdLevel.Clear();

            Parameter param;
            bool checkParam = false;

            foreach (PrescriptionHeader header in PodosatDataProvider.GetPrescriptionHeaders(Tools.CurrentPrat.Prac_AgencyID))
            {
                param = PodosatDataProvider.GetParameterByProfil(cmbProfils.SelectedValue.ToString(), header.Prhe_ID);
                checkParam = false;

                if (param == null)
                {
                    checkParam = true;

                    param = new Parameter();
                    param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
                    param.Param_Name = header.Prhe_ID;
                    param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
                    param.Param_Value = checkParam.ToString();

                    PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
                }
                else
                {
                    checkParam = (param.Param_Value.ToLower() == "true");
                }

                // The last argument is false for existing headers and true for the blank line
                // below, which is the only line given a Saved handler.
                PrescriptionHeaderLine Line = new PrescriptionHeaderLine(header.Prhe_ID, header.Prhe_Display, checkParam, false);
                Line.Clicked += new PrescriptionHeaderLine.ClickedEventHandler(PrescriptionHeaderLine_Clicked);
                dspConsultationSecondLevel.AddItem(Line);
            }

            PrescriptionHeaderLine NewLine = new PrescriptionHeaderLine("", "", false, true);
            NewLine.Saved += new PrescriptionHeaderLine.SavedEventHandler(PrescriptionHeaderNewLine_Saved);
            dspConsultationSecondLevel.AddItem(NewLine);
        }

        /// <summary>
        /// Shows the lines of the clicked header in the third panel.
        /// </summary>
        private void PrescriptionHeaderLine_Clicked(object sender)
        {
            dspConsultationThirdLevel.Clear();
            FillPrescriptionChildren((sender as PrescriptionHeaderLine).ObjectID);
        }

        /// <summary>
        /// Lists one prescription's lines, each with a per-profile flag named after the line ID,
        /// then a blank line that carries headerID so a new line is attached to this header. The
        /// method clears the panel itself, so it can run again after an insert.
        /// </summary>
        private void FillPrescriptionChildren(string headerID)
        {
            dspConsultationThirdLevel.Clear();
            Parameter param;
            bool checkParam = false;
            foreach (PrescriptionLine aLine in PodosatDataProvider.GetPrescriptionLines(headerID))
            {
                param = PodosatDataProvider.GetParameterByProfil(cmbProfils.SelectedValue.ToString(), aLine.Prli_ID);
                checkParam = false;

                if (param == null)
                {
                    checkParam = true;

                    param = new Parameter();
                    param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
                    param.Param_Name = aLine.Prli_ID;
                    param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
                    param.Param_Value = checkParam.ToString();

                    PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
                }
                else
                {
                    checkParam = (param.Param_Value.ToLower() == "true");
                }

                PrescriptionChildLine Line = new PrescriptionChildLine(aLine.Prli_HeaderID, aLine.Prli_ID, aLine.Prli_Display, checkParam, false);
                // Each toggle is saved at once by PrescriptionChildLine_Checked.
                Line.Checked += new PrescriptionChildLine.CheckedEventHandler(PrescriptionChildLine_Checked);
                dspConsultationThirdLevel.AddItem(Line);
            }

            PrescriptionChildLine NewLine = new PrescriptionChildLine(headerID, "", "", false, true);
            dspConsultationThirdLevel.AddItem(NewLine);

            NewLine.Saved += new PrescriptionChildLine.SavedEventHandler(PrescriptionChildNewLine_Saved);
        }

        /// <summary>
        /// Inserts the typed text as a new line under the blank line's header. Its order is the
        /// third panel's entry count at save time; for example, three entries give order 3. The
        /// panel is then rebuilt for that header.
        /// </summary>
        private void PrescriptionChildNewLine_Saved(object sender)
        {
            PrescriptionLine newChild = new PrescriptionLine();
            newChild.Prli_Display = (sender as PrescriptionChildLine).NewText;
            newChild.Prli_ID = Guid.NewGuid().ToString();
            newChild.Prli_HeaderID = (sender as PrescriptionChildLine).HeaderID;
            newChild.Prli_Order = dspConsultationThirdLevel.Items.Count;

            PodosatDataProvider.InsertPrescriptionLine(newChild);

            FillPrescriptionChildren(newChild.Prli_HeaderID);
        }

        /// <summary>
        /// Saves one line's flag under the line ID for the selected profile, the same name
        /// FillPrescriptionChildren reads back.
        /// </summary>
        private void PrescriptionChildLine_Checked(object sender)
        {
            string lineID = (sender as PrescriptionChildLine).ChildID;
            bool isChecked = (sender as PrescriptionChildLine).IsChecked;

            Parameter param = new Parameter();
            param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            param.Param_Name = lineID;
            param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
            param.Param_Value = isChecked.ToString();

            PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
        }

        /// <summary>
        /// Creates a header for the agency from the blank line's text, ordered by the second
        /// panel's entry count, then rebuilds the header list so the header appears with a fresh
        /// blank line after it.
        /// </summary>
        private void PrescriptionHeaderNewLine_Saved(object sender)
        {
            PrescriptionHeader newHeader = new PrescriptionHeader();
            newHeader.Prhe_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            newHeader.Prhe_CreatedBy = Tools.CurrentPrat.Prac_ID;
            newHeader.Prhe_CreatedDate = DateTime.Now;
            newHeader.Prhe_Display = (sender as PrescriptionHeaderLine).NewText;
            newHeader.Prhe_ID = Guid.NewGuid().ToString();
            newHeader.Prhe_Order = dspConsultationSecondLevel.Items.Count;

            PodosatDataProvider.InsertPrescriptionHeader(newHeader);
            LoadPrescriptionHeaders();
        }




        /// <summary>
        /// Pedicure has no header level, so its pedicury-exam items go straight into the second
        /// panel. CurrentSecondLevel is set so that a reorder there calls
        /// FillInterrogatoryItemsForPedicure again.
        /// </summary>
        private void PedicureLine_Clicked(object sender)
        {
            FillInterrogatoryItemsForPedicure("pedicury-exam");
            CurrentSecondLevel = SecondLevel.Pedicure;
        }

        private void InterrogatoryLine_Clicked(object sender)
        {
            LoadInterrogatoryItems();
        }

        /// <summary>
        /// Questionnaire second level: one line per header from
        /// GetAllInterrogatoryHeadersForPersonnalisation, checked from a per-profile flag named
        /// after the header ID. Clicking a header fills the third panel, checking it saves the
        /// flag, and a trailing blank line adds a header.
        /// </summary>
        private void LoadInterrogatoryItems()
        {
            dspConsultationSecondLevel.Clear();
            dspConsultationThirdLevel.Clear();
            Parameter param;
            Boolean checkParam = false;

            foreach (InterrogatoryHeader header in PodosatDataProvider.GetAllInterrogatoryHeadersForPersonnalisation())
            {
                param = PodosatDataProvider.GetParameterByProfil(cmbProfils.SelectedValue.ToString(), header.Inhe_ID);
                checkParam = false;

                if (param == null)
                {
                    checkParam = true;

                    param = new Parameter();
                    param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
                    param.Param_Name = header.Inhe_ID;
                    param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
                    param.Param_Value = checkParam.ToString();

                    PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
                }
                else
                {
                    checkParam = (param.Param_Value.ToLower() == "true");
                }

                InterrogatoryHeaderLine Line = new InterrogatoryHeaderLine(header.Inhe_ID, header.Inhe_Text, checkParam, false);
                // The code is kept on the line because FillInterrogatoryItems fetches a header's
                // items by code, not by ID.
                Line.HeaderCode = header.Inhe_Code;
                Line.Clicked += new InterrogatoryHeaderLine.ClickedEventHandler(InterrogatoryHeaderLine_Clicked);
                Line.Checked += new InterrogatoryHeaderLine.CheckedEventHandler(InterrogatoryHeaderLine_Checked);
                dspConsultationSecondLevel.AddItem(Line);
            }

            InterrogatoryHeaderLine NewLine = new InterrogatoryHeaderLine("", "", false, true);
            NewLine.Saved += new InterrogatoryHeaderLine.SavedEventHandler(InterrogatoryHeaderNewLine_Saved);
            dspConsultationSecondLevel.AddItem(NewLine);

            CurrentSecondLevel = SecondLevel.Interrogatory;
        }

        /// <summary>
        /// Adds a questionnaire header for the agency and the selected profile, ordered by the
        /// second panel's entry count, then rebuilds the list.
        /// </summary>
        private void InterrogatoryHeaderNewLine_Saved(object sender)
        {
            InterrogatoryHeader newHeader = new InterrogatoryHeader();

            newHeader.Inhe_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            // The code is the first 10 characters of a second, separate GUID in its default
            // format: eight hex digits, a hyphen and one more digit. FillInterrogatoryItems later
            // looks the items up by this code.
            newHeader.Inhe_Code = Guid.NewGuid().ToString().Substring(0, 10);
            newHeader.Inhe_CreatedBy = Tools.CurrentPrat.Prac_ID;
            newHeader.Inhe_CreatedDate = DateTime.Now;
            newHeader.Inhe_ID = Guid.NewGuid().ToString();
            newHeader.Inhe_Order = dspConsultationSecondLevel.Items.Count;
            newHeader.Inhe_Text = (sender as InterrogatoryHeaderLine).NewText;

            PodosatDataProvider.InsertInterrogatoryHeader(newHeader, cmbProfils.SelectedValue.ToString());

            LoadInterrogatoryItems();
        }

        /// <summary>A header's visibility for the profile, stored as InterrogatoryChildLine_Checked stores an item's.</summary>
        private void InterrogatoryHeaderLine_Checked(object sender)
        {
            // The name is the header ID, the same name LoadInterrogatoryItems reads to set the
            // checkbox.
            Parameter param = new Parameter();
            param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            param.Param_Name = (sender as InterrogatoryHeaderLine).HeaderID;
            param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
            param.Param_Value = (sender as InterrogatoryHeaderLine).IsChecked.ToString();
            PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
        }

        /// <summary>
        /// Looks the items up by the code stored on the line, not by its ID.
        /// </summary>
        private void InterrogatoryHeaderLine_Clicked(object sender)
        {
            dspConsultationThirdLevel.Clear();
            FillInterrogatoryItems((sender as InterrogatoryHeaderLine).HeaderCode);
        }

        /// <summary>
        /// The level is set before loading so that a later reorder of the second panel reloads the
        /// exam list.
        /// </summary>
        private void ExamLine_Clicked(object sender)
        {
            CurrentSecondLevel = SecondLevel.Examen;
            LoadExamItems();
        }

        /// <summary>
        /// Lists the exam kinds from disponible-examinations for the selected profile; clicking one
        /// fills the third panel with that exam's questionnaire items.
        /// </summary>
        private void LoadExamItems()
        {
            dspConsultationSecondLevel.Clear();
            dspConsultationThirdLevel.Clear();

            List<CustomCaption> aItems = new List<CustomCaption>();
            aItems = PodosatDataProvider.GetCaptionsByFamily("disponible-examinations");

            CheckableLine Items;
            foreach (CustomCaption item in aItems)
            {
                Items = new CheckableLine(item.Capt_Family, item.Capt_Code, cmbProfils.SelectedValue.ToString());
                Items.Clicked += new CheckableLine.ClickedEventHandler(ExamSecondLine_Clicked);
                dspConsultationSecondLevel.AddItem(Items);
            }
        }


        /// <summary>
        /// Maps the exam kind code to its questionnaire header code, for example "back" to
        /// "back-exam". A code not listed matches no case and leaves the third panel empty, since
        /// it was cleared first.
        /// </summary>
        private void ExamSecondLine_Clicked(object sender)
        {
            this.dspConsultationThirdLevel.Clear();

            switch ((sender as CheckableLine).Code)
            {
                case "frontal":
                    FillInterrogatoryItems("face-exam");
                    break;
                case "back":
                    FillInterrogatoryItems("back-exam");
                    break;
                case "walking":
                    FillInterrogatoryItems("walking-exam");
                    break;
                case "shoes":
                    FillInterrogatoryItems("shoe-exam");
                    break;
                case "plumbline":
                    FillInterrogatoryItems("plumbline-exam");
                    break;
                case "pedicury":
                    FillInterrogatoryItems("pedicury-exam");
                    break;
                case "podoscopy":
                    FillInterrogatoryItems("podoscopy-exam");
                    break;
            }
        }

        /// <summary>
        /// Appends one questionnaire's items to the third panel without clearing it, so callers
        /// clear the panel first. Items are fetched by header code, and each gets a per-profile
        /// flag named after the item ID. The header is also fetched by code so that the trailing
        /// blank line carries its ID for new items.
        /// </summary>
        private void FillInterrogatoryItems(string headerCode)
        {
            List<InterrogatoryChild> anItems = new List<InterrogatoryChild>();
            anItems = PodosatDataProvider.GetInterrogatoryChildrenByCode(headerCode);
            InterrogatoryHeader instantHeader = PodosatDataProvider.GetInterrogatoryHeaderByCode(headerCode);

            Parameter param;
            Boolean checkParam = false;
            foreach (InterrogatoryChild item in anItems)
            {
                param = PodosatDataProvider.GetParameterByProfil(cmbProfils.SelectedValue.ToString(), item.Inch_ID);
                checkParam = false;

                if (param == null)
                {
                    checkParam = true;

                    param = new Parameter();
                    param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
                    param.Param_Name = item.Inch_ID;
                    param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
                    param.Param_Value = checkParam.ToString();

                    PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
                }
                else
                {
                    checkParam = (param.Param_Value.ToLower() == "true");
                }

                ucDeletableCheckableLine Line = new ucDeletableCheckableLine(item.Inch_HeaderID, item.Inch_ID, item.Inch_Label, checkParam, false);
                Line.Checked += new ucDeletableCheckableLine.CheckedEventHandler(InterrogatoryChildLine_Checked);
                dspConsultationThirdLevel.AddItem(Line);
            }

            ucDeletableCheckableLine NewLine = new ucDeletableCheckableLine(instantHeader.Inhe_ID, "", "", false, true);
            dspConsultationThirdLevel.AddItem(NewLine);

            NewLine.Saved += new ucDeletableCheckableLine.SavedEventHandler(InterrogatoryChildNewLine_Saved);
        }

        /// <summary>
        /// Same as FillInterrogatoryItems, but for the pedicure level: it clears both sub-panels
        /// itself and fills the second panel. Its blank line saves through
        /// InterrogatoryChildNewLineForPedi_Saved, so the second panel is rebuilt after an insert.
        /// </summary>
        private void FillInterrogatoryItemsForPedicure(string headerCode)
        {
            dspConsultationSecondLevel.Clear();
            dspConsultationThirdLevel.Clear();

            List<InterrogatoryChild> anItems = new List<InterrogatoryChild>();
            anItems = PodosatDataProvider.GetInterrogatoryChildrenByCode(headerCode);
            InterrogatoryHeader instantHeader = PodosatDataProvider.GetInterrogatoryHeaderByCode(headerCode);

            Parameter param;
            Boolean checkParam = false;
            foreach (InterrogatoryChild item in anItems)
            {
                param = PodosatDataProvider.GetParameterByProfil(cmbProfils.SelectedValue.ToString(), item.Inch_ID);
                checkParam = false;

                if (param == null)
                {
                    checkParam = true;

                    param = new Parameter();
                    param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
                    param.Param_Name = item.Inch_ID;
                    param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
                    param.Param_Value = checkParam.ToString();

                    PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
                }
                else
                {
                    checkParam = (param.Param_Value.ToLower() == "true");
                }

                ucDeletableCheckableLine Line = new ucDeletableCheckableLine(item.Inch_HeaderID, item.Inch_ID, item.Inch_Label, checkParam, false);
                Line.Checked += new ucDeletableCheckableLine.CheckedEventHandler(InterrogatoryChildLine_Checked);
                dspConsultationSecondLevel.AddItem(Line);
            }

            ucDeletableCheckableLine NewLine = new ucDeletableCheckableLine(instantHeader.Inhe_ID, "", "", false, true);
            dspConsultationSecondLevel.AddItem(NewLine);

            NewLine.Saved += new ucDeletableCheckableLine.SavedEventHandler(InterrogatoryChildNewLineForPedi_Saved);
        }

        /// <summary>
        /// Saves an item's flag under its item ID for the selected profile. Items in both the
        /// second and the third panel use this handler.
        /// </summary>
        private void InterrogatoryChildLine_Checked(object sender)
        {
            string lineID = (sender as ucDeletableCheckableLine).ChildID;
            bool isChecked = (sender as ucDeletableCheckableLine).IsChecked;

            Parameter param = new Parameter();
            param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            param.Param_Name = lineID;
            param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
            param.Param_Value = isChecked.ToString();
            PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
        }

        /// <summary>
        /// Inserts a new item under the blank line's header, ordered by the third panel's entry
        /// count. The header is read back by ID because FillInterrogatoryItems takes a code. The
        /// panel is cleared first because that method only appends.
        /// </summary>
        private void InterrogatoryChildNewLine_Saved(object sender)
        {
            InterrogatoryChild newChild = new InterrogatoryChild();
            newChild.Inch_CreatedBy = Tools.CurrentPrat.Prac_ID;
            newChild.Inch_CreatedDate = DateTime.Now;
            newChild.Inch_HeaderID = (sender as ucDeletableCheckableLine).HeaderID;
            newChild.Inch_ID = Guid.NewGuid().ToString();
            newChild.Inch_Label = (sender as ucDeletableCheckableLine).NewText;
            newChild.Inch_Order = dspConsultationThirdLevel.Items.Count;

            PodosatDataProvider.InsertInterrogatoryChild(newChild);

            InterrogatoryHeader anInstantHeader = PodosatDataProvider.GetInterrogatoryHeaderByID((sender as ucDeletableCheckableLine).HeaderID);

            dspConsultationThirdLevel.Clear();
            FillInterrogatoryItems(anInstantHeader.Inhe_Code);
        }

        /// <summary>
        /// Pedicure variant: the order comes from the second panel's count, and
        /// FillInterrogatoryItemsForPedicure clears and refills that panel.
        /// </summary>
        private void InterrogatoryChildNewLineForPedi_Saved(object sender)
        {
            InterrogatoryChild newChild = new InterrogatoryChild();
            newChild.Inch_CreatedBy = Tools.CurrentPrat.Prac_ID;
            newChild.Inch_CreatedDate = DateTime.Now;
            newChild.Inch_HeaderID = (sender as ucDeletableCheckableLine).HeaderID;
            newChild.Inch_ID = Guid.NewGuid().ToString();
            newChild.Inch_Label = (sender as ucDeletableCheckableLine).NewText;
            newChild.Inch_Order = dspConsultationSecondLevel.Items.Count;

            PodosatDataProvider.InsertInterrogatoryChild(newChild);

            InterrogatoryHeader anInstantHeader = PodosatDataProvider.GetInterrogatoryHeaderByID((sender as ucDeletableCheckableLine).HeaderID);

            FillInterrogatoryItemsForPedicure(anInstantHeader.Inhe_Code);
        }

        #endregion Consultation

        #region ClickEvents
        /// <summary>
        /// A top-level reorder clears both sub-panels, whose content belonged to the old lines, and
        /// rebuilds the top list.
        /// </summary>
        private void dspConsultation_OrderChanged(UIElementCollection items)
        {
            dspConsultationSecondLevel.Clear();
            dspConsultationThirdLevel.Clear();
            LoadConsultationItems();
        }

        /// <summary>
        /// Reloads whichever list the second panel shows, as recorded in CurrentSecondLevel.
        /// Recette has no case, so nothing is reloaded for it. Before any second level has been
        /// opened, the property still holds its default, Examen, so a reorder at that point loads
        /// the exam list.
        /// </summary>
        private void dspConsultationSecondLevel_OrderChanged(UIElementCollection items)
        {
            switch (CurrentSecondLevel)
            {
                case SecondLevel.Examen:
                    LoadExamItems();
                    break;
                case SecondLevel.Interrogatory:
                    LoadInterrogatoryItems();
                    break;
                case SecondLevel.Semelle:
                    LoadAtelierItems();
                    break;
                case SecondLevel.Prescription:
                    LoadPrescriptionHeaders();
                    break;
                case SecondLevel.Pedicure:
                    FillInterrogatoryItemsForPedicure("pedicury-exam");
                    break;
                case SecondLevel.Anamnesis:
                    LoadAnamnesisItems();
                    break;
                case SecondLevel.Acquisition:
                    LoadAcquisitionItems();
                    break;
            }
        }

        /// <summary>
        /// Reorders in the third panel trigger no reload.
        /// </summary>
        private void dspConsultationThirdLevel_OrderChanged(UIElementCollection items)
        {
        }

        /// <summary>
        /// Kinds of list the second consultation panel can show. The loaders set CurrentSecondLevel
        /// to one of these so that dspConsultationSecondLevel_OrderChanged reloads the right list.
        /// </summary>
        public enum SecondLevel
        {
            Examen,
            Interrogatory,
            Acquisition,
            Semelle,
            Prescription,
            Recette,
            Pedicure,
            Anamnesis
        }

        /// <summary>
        /// A profile change does not reset this; it keeps its value until another second-level
        /// loader sets it.
        /// </summary>
        public SecondLevel CurrentSecondLevel { get; set; }

        /// <summary>
        /// Stores interface-mode "nuit" for the selected profile and sets both boxes so that only
        /// night is checked. LoadConsultationEditor reads this value back on the next profile load.
        /// </summary>
        private void btnNuit_Click(object sender, RoutedEventArgs e)
        {
            Parameter param = new Parameter();
            param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            param.Param_CreatedBy = Tools.CurrentPrat.Prac_ID;
            param.Param_CreatedDate = DateTime.Now;
            param.Param_ID = Guid.NewGuid().ToString();
            param.Param_Name = "interface-mode";
            param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
            param.Param_Value = "nuit";
            PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
            pcbNuit.Checked = true;
            pcbJour.Checked = false;
        }

        /// <summary>
        /// Stores interface-mode "jour" for the selected profile and sets both boxes so that only
        /// day is checked.
        /// </summary>
        private void btnJour_Click(object sender, RoutedEventArgs e)
        {
            Parameter param = new Parameter();
            param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            param.Param_CreatedBy = Tools.CurrentPrat.Prac_ID;
            param.Param_CreatedDate = DateTime.Now;
            param.Param_ID = Guid.NewGuid().ToString();
            param.Param_Name = "interface-mode";
            param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
            param.Param_Value = "jour";
            PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
            pcbNuit.Checked = false;
            pcbJour.Checked = true;
        }

        /// <summary>
        /// Stores "true". LoadAgendaOptions checks only for "false", so any other stored value also
        /// means show.
        /// </summary>
        private void rbShowWeekEnd_Click(object sender)
        {
            Parameter param = new Parameter();
            param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            param.Param_CreatedBy = Tools.CurrentPrat.Prac_ID;
            param.Param_CreatedDate = DateTime.Now;
            param.Param_ID = Guid.NewGuid().ToString();
            param.Param_Name = "agenda-show-week-end";
            param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
            param.Param_UpdatedBy = Tools.CurrentPrat.Prac_ID;
            param.Param_UpdatedDate = DateTime.Now;
            param.Param_Value = "true";
            PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
        }

        /// <summary>
        /// Stores "false", the only value that LoadAgendaOptions reads as hide.
        /// </summary>
        private void rbHideWeekEnd_Click(object sender)
        {
            Parameter param = new Parameter();
            param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            param.Param_CreatedBy = Tools.CurrentPrat.Prac_ID;
            param.Param_CreatedDate = DateTime.Now;
            param.Param_ID = Guid.NewGuid().ToString();
            param.Param_Name = "agenda-show-week-end";
            param.Param_ProfilID = cmbProfils.SelectedValue.ToString();
            param.Param_UpdatedBy = Tools.CurrentPrat.Prac_ID;
            param.Param_UpdatedDate = DateTime.Now;
            param.Param_Value = "false";
            PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
        }

        #endregion ClickEvents

        /// <summary>
        /// Reloads every profile-dependent section for the newly selected profile. The null check
        /// skips the event when the selection is cleared, since each loader calls
        /// cmbProfils.SelectedValue.ToString(). LoadAgendaPlages runs last and clears the
        /// consultation sub-panels.
        /// </summary>
        private void cmbProfils_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbProfils.SelectedItem != null)
            {
                LoadHomeItems();
                LoadConsultationItems();
                LoadConsultationEditor();
                LoadAgendaOptions();
                LoadAgendaPlages();
            }
        }

        /// <summary>
        /// Saves a free text on every change, so each keystroke writes a row. The name is
        /// Divers_Text_ plus the box's Tag, and the row is stored under AdminProfilID whatever
        /// profile is selected; for example, typing in the box tagged "2" updates Divers_Text_2.
        /// </summary>
        private void txtDivers_TextChanged(object sender, TextChangedEventArgs e)
        {
            Parameter param = new Parameter();
            param.Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
            param.Param_CreatedBy = Tools.CurrentPrat.Prac_ID;
            param.Param_CreatedDate = DateTime.Now;
            param.Param_ID = Guid.NewGuid().ToString();
            param.Param_Name = "Divers_Text_" + (sender as TextBox).Tag.ToString();
            param.Param_ProfilID = Tools.AdminProfilID;
            param.Param_Value = (sender as TextBox).Text;

            PodosatDataProvider.InsertOrUpdateParameter(param, Tools.CurrentPrat.Prac_ID);
        }
    }
}
