/*
 * Turns caption codes into display text for the current language. Each property getter calls
 * PodosatDataProvider.GetCaptionByCodeAndFamily with Tools.CurrentLanguage, a fixed code literal
 * and a fixed family name. Nothing is cached, so every read does a fresh lookup and the text
 * follows whatever language is current at that moment. Regions group ribbon and main window texts,
 * image names and table names, which all use the "captions" family, and the field labels of
 * patients, practitioners and prescribers, which use the DC_Patient, DC_Practitioner and
 * DC_Prescriptor families. The class keeps no state and has no setup call, but the provider and
 * Tools.CurrentLanguage must be usable before the first read.
 */
using P7DataCenter;
using PodosatControls;
using System.Windows;

namespace SelsaTo.Core
{
    /// <summary>
    /// notre classe principale de ressources.
    /// </summary>
    public static class Resources
    {
        #region Statics Appview tab

        /// <summary>
        /// In this region, and in most of the class, the code literal is spelled exactly like the
        /// property name. The two are still independent. Renaming the property with a refactoring
        /// tool leaves the literal alone, so the same caption is still fetched. Editing the literal
        /// changes which caption the property returns, even though no caller changes.
        /// </summary>
        public static string VIEWTAB_APPVIEWGROUP_HEADER => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "VIEWTAB_APPVIEWGROUP_HEADER", "captions");
        /// <summary>
        /// The argument list here has no space after the first comma. That is only formatting; the
        /// call and its arguments are the same as on the neighbouring lines.
        /// </summary>
        public static string HEADER_FinishGroup => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage,"HEADER_FinishGroup", "captions");
        /// <summary>
        /// The preview key tip, tooltip title and tooltip body are three separate lookups. Each one
        /// reads Tools.CurrentLanguage on its own. If the language changes between two of these
        /// reads, one control can end up with texts in two languages. Reading all three together
        /// keeps them consistent.
        /// </summary>
        public static string KEYTIP_Preview => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "KEYTIP_Preview", "captions");
        public static string TOOLTIPTITLE_Preview => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TOOLTIPTITLE_Preview", "captions");
        public static string TOOLTIP_Preview => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TOOLTIP_Preview", "captions");
        /// <summary>
        /// The finish-and-merge command has four texts: a label, a key tip, a tooltip title and a
        /// tooltip body. Each text is a separate property with its own full code literal.
        /// </summary>
        public static string LABEL_FinishAndMerge => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "LABEL_FinishAndMerge", "captions");
        public static string KEYTIP_FinishAndMerge => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "KEYTIP_FinishAndMerge", "captions");
        public static string TOOLTIPTITLE_FinishAndMerge => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TOOLTIPTITLE_FinishAndMerge", "captions");
        public static string TOOLTIP_FinishAndMerge => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TOOLTIP_FinishAndMerge", "captions");
        /// <summary>
        /// Each merge target has its own HEADER_, TOOLTIPTITLE_ and TOOLTIP_ properties: into the
        /// current document, into a single file, or into individual documents. Every code is
        /// written out as a complete literal rather than built by adding a suffix. A typo in one
        /// code therefore only affects that one property.
        /// </summary>
        public static string HEADER_FinishAndMerge_IntoCurrentDocument => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "HEADER_FinishAndMerge_IntoCurrentDocument", "captions");
        public static string TOOLTIPTITLE_FinishAndMerge_IntoCurrentDocument => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TOOLTIPTITLE_FinishAndMerge_IntoCurrentDocument", "captions");
        public static string TOOLTIP_FinishAndMerge_IntoCurrentDocument => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TOOLTIP_FinishAndMerge_IntoCurrentDocument", "captions");
        public static string HEADER_FinishAndMerge_IntoSingleFile => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "HEADER_FinishAndMerge_IntoSingleFile", "captions");
        public static string TOOLTIPTITLE_FinishAndMerge_IntoSingleFile => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TOOLTIPTITLE_FinishAndMerge_IntoSingleFile", "captions");
        public static string TOOLTIP_FinishAndMerge_IntoSingleFile => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TOOLTIP_FinishAndMerge_IntoSingleFile", "captions");
        public static string HEADER_FinishAndMerge_IntoIndividualDocument => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "HEADER_FinishAndMerge_IntoIndividualDocument", "captions");
        public static string TOOLTIPTITLE_FinishAndMerge_IntoIndividualDocument => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TOOLTIPTITLE_FinishAndMerge_IntoIndividualDocument", "captions");
        public static string TOOLTIP_FinishAndMerge_IntoIndividualDocument => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TOOLTIP_FinishAndMerge_IntoIndividualDocument", "captions");
        /// <summary>
        /// The print option uses the same HEADER_ and TOOLTIPTITLE_ prefixes as the merge targets
        /// above. Both of its codes are written as full literals in the "captions" family.
        /// </summary>
        public static string HEADER_FinishAndMerge_PrintDocument => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "HEADER_FinishAndMerge_PrintDocument", "captions");
        public static string TOOLTIPTITLE_FinishAndMerge_PrintDocument => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TOOLTIPTITLE_FinishAndMerge_PrintDocument", "captions");
        #endregion

        #region statics Main Window Resources
        /// <summary>
        /// The main window region uses the same "captions" family as the Appview region. All codes
        /// in both regions are therefore looked up against the same family. The #region blocks only
        /// organise the source; they have no effect on lookup.
        /// </summary>
        public static string OPEN_SAMPLE_DB_MENU_BTN_TEXT => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPEN_SAMPLE_DB_MENU_BTN_TEXT", "captions");
        public static string APP_MENU_TOOLTIP_TITLE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "APP_MENU_TOOLTIP_TITLE", "captions");
        public static string APP_MENU_TOOLTIP_DESC => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "APP_MENU_TOOLTIP_DESC", "captions");
        /// <summary>
        /// The open-sample entries put the role at the end of the code (_KEYTIP, _TOOLTIP). The
        /// Appview region puts it at the start (KEYTIP_, TOOLTIP_). Both are plain literals, so
        /// when searching for a code, try either pattern.
        /// </summary>
        public static string APP_MENU_OPEN_SAMPLE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "APP_MENU_OPEN_SAMPLE", "captions");
        public static string APP_MENU_OPEN_SAMPLE_KEYTIP => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "APP_MENU_OPEN_SAMPLE_KEYTIP", "captions");
        public static string APP_MENU_OPEN_SAMPLE_TOOLTIP => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "APP_MENU_OPEN_SAMPLE_TOOLTIP", "captions");
        /// <summary>
        /// Ribbon tab headers, contextual tab group names and ribbon group names are fetched the
        /// same way as every other caption. Because the getter runs on each access, a header read
        /// again after a language change returns text in the new language.
        /// </summary>
        public static string RIBBON_TAB_PREVIEW_HEADER => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "RIBBON_TAB_PREVIEW_HEADER", "captions");
        public static string CONT_TAB_GRP_PROOFING => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "CONT_TAB_GRP_PROOFING", "captions");
        public static string RIBBON_GROUP_PREVIEW => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "RIBBON_GROUP_PREVIEW", "captions");
        public static string RIBBON_GROUP_NAVIGATE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "RIBBON_GROUP_NAVIGATE", "captions");
        /// <summary>
        /// The four record-navigation captions (first, previous, next, last) are separate codes.
        /// They are not built from a shared stem plus an index.
        /// </summary>
        public static string PREVIEWTAB_NAVIGATEGRP_FIRST_RECORD => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PREVIEWTAB_NAVIGATEGRP_FIRST_RECORD", "captions");
        public static string PREVIEWTAB_NAVIGATEGRP_PREVIOUS_RECORD => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PREVIEWTAB_NAVIGATEGRP_PREVIOUS_RECORD", "captions");
        public static string PREVIEWTAB_NAVIGATEGRP_NEXT_RECORD => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PREVIEWTAB_NAVIGATEGRP_NEXT_RECORD", "captions");
        public static string PREVIEWTAB_NAVIGATEGRP_LAST_RECORD => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PREVIEWTAB_NAVIGATEGRP_LAST_RECORD", "captions");
        public static string RIBBON_TAB_FRAME_FORMAT_HEADER => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "RIBBON_TAB_FRAME_FORMAT_HEADER", "captions");
        public static string CONT_TAB_GRP_FRAME_TOOLS => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "CONT_TAB_GRP_FRAME_TOOLS", "captions");
        public static string RIBBON_TAB_TABLE_FORMAT_HEADER => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "RIBBON_TAB_TABLE_FORMAT_HEADER", "captions");
        public static string CONT_TAB_GRP_TBL_TOOLS =>PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "CONT_TAB_GRP_TBL_TOOLS", "captions");
        /// <summary>
        /// The string comes back exactly as the provider returns it, and this class does no
        /// formatting or substitution. If the caption is a message template, callers must fill in
        /// any placeholders.
        /// </summary>
        public static string FILEHANDLER_MSGTEMPLATE_NAFILEFORMAT => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "FILEHANDLER_MSGTEMPLATE_NAFILEFORMAT", "captions");
        /// <summary>
        /// The password prompt's title and its field label are two separate lookups. A dialog that
        /// shows both makes two provider calls.
        /// </summary>
        public static string USR_INP_PASSWORD_TITLE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "USR_INP_PASSWORD_TITLE", "captions");
        public static string USR_INP_PASSWORD_LABEL => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "USR_INP_PASSWORD_LABEL", "captions");
        /// <summary>
        /// Codes with an EXC_ prefix are fetched like any other caption. Reading one while handling
        /// a failure still calls the provider and reads the current language at that moment.
        /// </summary>
        public static string EXC_MERGE_BLOCK_CONVERSION => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "EXC_MERGE_BLOCK_CONVERSION", "captions");
        public static string SAVE_CHANGES_TO => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "SAVE_CHANGES_TO", "captions");
        /// <summary>
        /// These two declarations have an extra space after "string". That is only formatting; the
        /// lookup is the same as on the other lines.
        /// </summary>
        public static string  MSG_REMOVE_FILE_FROM_LIST => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "MSG_REMOVE_FILE_FROM_LIST", "captions");
        public static string  MSG_FILE_DOES_NOT_EXIST => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "MSG_FILE_DOES_NOT_EXIST", "captions");
        public static string MSG_UNKNOWN_FILE_TYPE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "MSG_UNKNOWN_FILE_TYPE", "captions");
        public static string MSG_CONFIRM_UPDATE_MERGE_BLOCK_TYPE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "MSG_CONFIRM_UPDATE_MERGE_BLOCK_TYPE", "captions");
        /// <summary>
        /// The merge wait dialog's label and title are independent codes. Each read of either
        /// property performs its own lookup.
        /// </summary>
        public static string MERGE_WAIT_DLG_LBL_MERGING => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "MERGE_WAIT_DLG_LBL_MERGING", "captions");
        public static string MERGE_WAIT_DLG_TITLE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "MERGE_WAIT_DLG_TITLE", "captions");
        public static string CONTEXTMENU_FRAME_NAME => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "CONTEXTMENU_FRAME_NAME", "captions");
        public static string CONTEXTMENU_FRAME_SEL_DATA_SOURCE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "CONTEXTMENU_FRAME_SEL_DATA_SOURCE", "captions");
        /// <summary>
        /// The four status-bar labels (line, page, column, section) return only caption text. This
        /// class does not supply the numbers that may be shown next to them.
        /// </summary>
        public static string STATUSBAR_LINE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "STATUSBAR_LINE", "captions");
        public static string STATUSBAR_PAGE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "STATUSBAR_PAGE", "captions");
        public static string STATUSBAR_COLUMN => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "STATUSBAR_COLUMN", "captions");
        public static string STATUSBAR_SECTION => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "STATUSBAR_SECTION", "captions");
        public static string MERGE_NO_MERGE_RESULTS => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "MERGE_NO_MERGE_RESULTS", "captions");
        /// <summary>
        /// There is one save-as caption per format: DOCX, DOC, PDF, TXT, TX, HTML and RTF, seven in
        /// all. The order of these declarations has no effect on anything at runtime.
        /// </summary>
        public static string APP_MENU_SAVE_AS_DOCX => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "APP_MENU_SAVE_AS_DOCX", "captions");
        public static string APP_MENU_SAVE_AS_DOC => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "APP_MENU_SAVE_AS_DOC", "captions");
        public static string APP_MENU_SAVE_AS_PDF => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "APP_MENU_SAVE_AS_PDF", "captions");
        public static string APP_MENU_SAVE_AS_TXT => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "APP_MENU_SAVE_AS_TXT", "captions");
        /// <summary>
        /// APP_MENU_SAVE_AS_TX and APP_MENU_SAVE_AS_TXT differ by one letter. They are two distinct
        /// codes and two distinct lookups, so check the exact literal before editing either one.
        /// </summary>
        public static string APP_MENU_SAVE_AS_TX => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "APP_MENU_SAVE_AS_TX", "captions");
        public static string APP_MENU_SAVE_AS_HTML => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "APP_MENU_SAVE_AS_HTML", "captions");
        public static string APP_MENU_SAVE_AS_RTF => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "APP_MENU_SAVE_AS_RTF", "captions");
        public static string EXC_ONLY_ABS_PATH_SUPORTED => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "EXC_ONLY_ABS_PATH_SUPORTED", "captions");
        public static string MSG_COULD_NOT_OPEN_LINK => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "MSG_COULD_NOT_OPEN_LINK", "captions");
        /// <summary>
        /// The HTML options tab has a group caption and three CSS choices: none, inline and
        /// separate file. It also has a caption for the save-not-overwrite option and a file label.
        /// Each is fetched on its own.
        /// </summary>
        public static string OPT_DLG_TAB_HTMLOPTS => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_TAB_HTMLOPTS", "captions");
        public static string OPT_DLG_CSS_GRP_SAVEOPTS => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_CSS_GRP_SAVEOPTS", "captions");
        public static string OPT_DLG_CSS_NONE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_CSS_NONE", "captions");
        public static string OPT_DLG_CSS_INLINE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_CSS_INLINE", "captions");
        public static string OPT_DLG_CSS_SEPARATE_FILE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_CSS_SEPARATE_FILE", "captions");
        public static string OPT_DLG_CSS_SAVE_NOT_OVR => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_CSS_SAVE_NOT_OVR", "captions");
        public static string OPT_DLG_CSS_LBL_FILE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_CSS_LBL_FILE", "captions");
        /// <summary>
        /// The PDF security captions cover the tab, the digital signature group, the certificate
        /// file and password labels, and the document password option and label. All use the
        /// "captions" family.
        /// </summary>
        public static string OPT_DLG_TAB_PDFSEC => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_TAB_PDFSEC", "captions");
        public static string OPT_DLG_PDFSEC_GRP_DIG_SIG => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFSEC_GRP_DIG_SIG", "captions");
        public static string OPT_DLG_PDFSEC_LBL_CERT_FILE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFSEC_LBL_CERT_FILE", "captions");
        public static string OPT_DLG_PDFSEC_LBL_CERT_PWD => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFSEC_LBL_CERT_PWD", "captions");
        public static string OPT_DLG_PDFSEC_REQ_DOC_PWD => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFSEC_REQ_DOC_PWD", "captions");
        public static string OPT_DLG_PDFSEC_LBL_DOC_PWD => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFSEC_LBL_DOC_PWD", "captions");
        /// <summary>
        /// The PDF import tab offers four mode captions: PLAIN, PAR, FRAMES and XML. Adding a mode
        /// here means adding a property with its own code literal; nothing builds these from a
        /// list.
        /// </summary>
        public static string OPT_DLG_TAB_PDFIMP => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_TAB_PDFIMP", "captions");
        public static string OPT_DLG_PDFIMP_GRP_OPTS => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFIMP_GRP_OPTS", "captions");
        public static string OPT_DLG_PDFIMP_LBL_MODE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFIMP_LBL_MODE", "captions");
        public static string OPT_DLG_PDFIMP_MODE_PLAIN => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFIMP_MODE_PLAIN", "captions");
        public static string OPT_DLG_PDFIMP_MODE_PAR => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFIMP_MODE_PAR", "captions");
        public static string OPT_DLG_PDFIMP_MODE_FRAMES => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFIMP_MODE_FRAMES", "captions");
        public static string OPT_DLG_PDFIMP_MODE_XML => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFIMP_MODE_XML", "captions");
        /// <summary>
        /// The PDF export tab has a group caption and a caption for the option to enable PDF/A.
        /// </summary>
        public static string OPT_DLG_TAB_PDFEXP => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_TAB_PDFEXP", "captions");
        public static string OPT_DLG_PDFEXP_GRP_OPTS => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFEXP_GRP_OPTS", "captions");
        public static string OPT_DLG_PDFEXP_ENABLE_PDFA => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFEXP_ENABLE_PDFA", "captions");
        /// <summary>
        /// The Cancel and OK button captions are generic codes in the same "captions" family. Any
        /// dialog that reads them gets identical text for the current language.
        /// </summary>
        public static string BTN_CANCEL => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "BTN_CANCEL", "captions");
        public static string BTN_OK => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "BTN_OK", "captions");
        public static string EXC_PDF_SIGNATURE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "EXC_PDF_SIGNATURE", "captions");
        /// <summary>
        /// The error text for a missing document password sits beside the OK and Cancel captions
        /// rather than in the PDF security block above. Its placement does not change the lookup.
        /// </summary>
        public static string OPT_DLG_PDFSEC_ERR_NO_DOC_PWD => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OPT_DLG_PDFSEC_ERR_NO_DOC_PWD", "captions");
        public static string GO_TO_RECORD_TOOLTIP => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "GO_TO_RECORD_TOOLTIP", "captions");
        /// <summary>
        /// The flow-direction message has its text and its title as separate codes. The label for
        /// the flow-direction control in the Appview group is fetched separately two lines below.
        /// </summary>
        public static string MSG_FLOWDIRECTIONCHANGED_TEXT => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "MSG_FLOWDIRECTIONCHANGED_TEXT", "captions");
        public static string MSG_FLOWDIRECTIONCHANGED_TITLE => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "MSG_FLOWDIRECTIONCHANGED_TITLE", "captions");
        public static string VIEWTAB_APPVIEWGROUP_FLOWDIRECTION_LABEL => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "VIEWTAB_APPVIEWGROUP_FLOWDIRECTION_LABEL", "captions");
        /// <summary>
        /// LABEL_Preview is declared in this region, away from the other preview texts near the top
        /// of the class. Since every property passes the same "captions" family, moving it to
        /// another region would change nothing.
        /// </summary>
        public static string LABEL_Preview => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "LABEL_Preview", "captions");
        /// <summary>
        /// These three codes are mixed-case words rather than upper-case identifiers. Each literal
        /// is passed exactly as written, with the same casing as the property name.
        /// </summary>
        public static string SaveAsModel => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "SaveAsModel", "captions");
        public static string OpenAModel => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "OpenAModel", "captions");
        public static string ModelImages => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "ModelImages", "captions");
        #endregion

        #region statics Images
        /// <summary>
        /// The image region also uses the "captions" family. Its codes are short mixed-case words
        /// that share one lookup family with the upper-case ribbon and dialog codes above.
        /// </summary>
        public static string Examen => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Examen", "captions");
        public static string Equipments => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Equipments", "captions");
        public static string Photo => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Photo", "captions");
        public static string Remark => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Remark", "captions");
        public static string Shoes => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Shoes", "captions");
        /// <summary>
        /// The digit in Part1 to Part3 is part of the literal. No loop or index produces these
        /// codes. Supporting a Part4 means declaring a new property with its own literal, plus a
        /// code the provider can resolve.
        /// </summary>
        public static string Part1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Part1", "captions");
        public static string Part2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Part2", "captions");
        public static string Part3 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Part3", "captions");
        public static string FrontBack => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "FrontBack", "captions");
        public static string PlumbLine => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PlumbLine", "captions");
        public static string Walking => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Walking", "captions");
        /// <summary>
        /// Each of these names is looked up by its own literal, for example "Podoscopy" or
        /// "Podocam". The property names are used as the code strings exactly as they stand.
        /// </summary>
        public static string Pedicurie => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Pedicurie", "captions");
        public static string Podoscopy => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Podoscopy", "captions");
        public static string Visio => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Visio", "captions");
        public static string Podocam => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Podocam", "captions");
        public static string Eclipse => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Eclipse", "captions");
        public static string StaticAcq => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "StaticAcq", "captions");
        public static string PrintDetail => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PrintDetail", "captions");
        public static string Print3D => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Print3D", "captions");
        public static string DynamicAcq => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "DynamicAcq", "captions");
        /// <summary>
        /// Left and right variants come in pairs, but the side word is not always in the same
        /// place. It leads in LeftFootDetail and LeftFootGraph and trails in FeetPrint3DLeft and
        /// CineLeft. Search for both spellings when changing one side.
        /// </summary>
        public static string LeftFootDetail => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "LeftFootDetail", "captions");
        public static string RightFootDetail => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "RightFootDetail", "captions");
        public static string FeetPrint3DLeft => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "FeetPrint3DLeft", "captions");
        public static string FeetPrint3DRight => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "FeetPrint3DRight", "captions");
        public static string LeftFootGraph => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "LeftFootGraph", "captions");
        public static string RightFootGraph => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "RightFootGraph", "captions");
        public static string CineLeft => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "CineLeft", "captions");
        public static string CineRight => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "CineRight", "captions");
        public static string PosturoAcq => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PosturoAcq", "captions");
        public static string ReelAcq => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "ReelAcq", "captions");
        public static string ReelStatic => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "ReelStatic", "captions");
        public static string ReelPosturo => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "ReelPosturo", "captions");
        /// <summary>
        /// SixmaXL, SixmaXLStatic, SixmaXLStaticDetail and SixmaXLDynamic share one stem.
        /// SigmaXLDetail on a later line and Sigma have a different stem. Each literal is a
        /// separate code, so matching is by exact spelling only.
        /// </summary>
        public static string Locometrix => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Locometrix", "captions");
        public static string SixmaXL => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "SixmaXL", "captions");
        public static string SixmaXLStatic => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "SixmaXLStatic", "captions");
        public static string SixmaXLStaticDetail => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "SixmaXLStaticDetail", "captions");
        public static string SixmaXLDynamic => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "SixmaXLDynamic", "captions");
        public static string BareGraph => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "BareGraph", "captions");
        public static string SigmaXLDetail => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "SigmaXLDetail", "captions");
        /// <summary>
        /// Graph, GraphForce1, GraphForce2 and GraphSurface are four separate codes. The numbered
        /// ones are not derived from Graph.
        /// </summary>
        public static string Graph => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Graph", "captions");
        public static string GraphForce1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "GraphForce1", "captions");
        public static string GraphForce2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "GraphForce2", "captions");
        public static string GraphSurface => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "GraphSurface", "captions");
        /// <summary>
        /// PMax, PMoy, PMax1, PMax2 and PSup are separate codes. PMed is declared further down in
        /// this region under its own literal.
        /// </summary>
        public static string PMax => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PMax", "captions");
        public static string PMoy => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PMoy", "captions");
        public static string PMax1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PMax1", "captions");
        public static string PMax2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PMax2", "captions");
        public static string PSup => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PSup", "captions");
        public static string Sigma => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Sigma", "captions");
        public static string FeetPrintDetails => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "FeetPrintDetails", "captions");
        public static string SigmaFeetPrint3D => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "SigmaFeetPrint3D", "captions");
        public static string FeetPrintLeft => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "FeetPrintLeft", "captions");
        public static string FeetPrintRight => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "FeetPrintRight", "captions");
        /// <summary>
        /// StabiloX and StabiloY are separate lookups. The axis letter is part of each code string.
        /// </summary>
        public static string StabiloX => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "StabiloX", "captions");
        public static string StabiloY => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "StabiloY", "captions");
        public static string TelderexTouch => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TelderexTouch", "captions");
        /// <summary>
        /// EmptyParam is fetched like every other caption. Its result is whatever the provider
        /// returns for that code; it is not a value built here.
        /// </summary>
        public static string EmptyParam => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "EmptyParam", "captions");
        public static string Design => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Design", "captions");
        /// <summary>
        /// Front, Back and Dos are three distinct codes in the same family. Each returns its own
        /// caption independently of the others.
        /// </summary>
        public static string Front => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Front", "captions");
        public static string Back => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Back", "captions");
        public static string Dos => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dos", "captions");
        public static string FreeStep => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "FreeStep", "captions");
        public static string Others => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Others", "captions");
        public static string GaitLine => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "GaitLine", "captions");
        /// <summary>
        /// The numbered series here do not start at the same number. Geom and PosRec begin at 0 and
        /// PosChar begins at 1. Match the exact literal rather than assuming a common base.
        /// </summary>
        public static string Geom0 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Geom0", "captions");
        public static string Geom1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Geom1", "captions");
        public static string PosChar1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PosChar1", "captions");
        public static string PosChar2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PosChar2", "captions");
        public static string PosRec0 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PosRec0", "captions");
        public static string PosRec1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PosRec1", "captions");
        public static string Butterfly => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Butterfly", "captions");
        /// <summary>
        /// Curve0 through Curve5 are six independent properties. The numbering exists only in the
        /// literals.
        /// </summary>
        public static string Curve0 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Curve0", "captions");
        public static string Curve1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Curve1", "captions");
        public static string Curve2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Curve2", "captions");
        public static string Curve3 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Curve3", "captions");
        public static string Curve4 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Curve4", "captions");
        public static string Curve5 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Curve5", "captions");
        public static string Gait => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Gait", "captions");
        /// <summary>
        /// LF and RF are looked up under those exact two-letter codes. The related codes put the
        /// letters in different places: DynLF and ScannerLF as a suffix, TMLF with a different
        /// prefix. Search for each form separately.
        /// </summary>
        public static string LF => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "LF", "captions");
        public static string Load => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Load", "captions");
        public static string PMed => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PMed", "captions");
        public static string RF => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "RF", "captions");
        public static string Rotation => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Rotation", "captions");
        public static string Speed => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Speed", "captions");
        public static string Surface => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Surface", "captions");
        public static string Dynamic => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dynamic", "captions");
        public static string DynLF => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "DynLF", "captions");
        public static string DynRF => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "DynRF", "captions");
        /// <summary>
        /// Posturo ends in the letter o, while Postur0 through Postur4 end in digits. Posturo and
        /// Postur0 look alike but are two different literals and two different lookups.
        /// </summary>
        public static string Posturo => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Posturo", "captions");
        public static string Postur0 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Postur0", "captions");
        public static string Postur1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Postur1", "captions");
        public static string Postur2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Postur2", "captions");
        public static string Postur3 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Postur3", "captions");
        public static string Postur4 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Postur4", "captions");
        /// <summary>
        /// Scanner, ScannerLF and ScannerRF are three codes. The side suffix is written into each
        /// literal rather than added at runtime.
        /// </summary>
        public static string Scanner => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Scanner", "captions");
        public static string ScannerLF => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "ScannerLF", "captions");
        public static string ScannerRF => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "ScannerRF", "captions");
        public static string Static => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Static", "captions");
        /// <summary>
        /// Treadmil is a code literal that matches the property name exactly. Keep that spelling
        /// when searching for it among the codes.
        /// </summary>
        public static string Treadmil => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Treadmil", "captions");
        /// <summary>
        /// TMRF is declared before TMLF, unlike the left-then-right order used elsewhere.
        /// Declaration order has no effect on lookup.
        /// </summary>
        public static string Cam1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Cam1", "captions");
        public static string TMRF => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TMRF", "captions");
        public static string TMLF => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "TMLF", "captions");
        /// <summary>
        /// Videography and Video1 to Video3 are four separate codes, and the numbered videos start
        /// at 1.
        /// </summary>
        public static string Videography => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Videography", "captions");
        public static string Video1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Video1", "captions");
        public static string Video2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Video2", "captions");
        public static string Video3 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Video3", "captions");
        #endregion

        #region statics tables
        /// <summary>
        /// In this region the property name and the code differ. Interrogation fetches
        /// "tbInterrogatory", Practitioner fetches "tbPractitioner" and Prescriptor fetches
        /// "tbPrescriber". A search by property name will not find the code, and renaming the
        /// property does not change which caption is returned.
        /// </summary>
        public static string Interrogation => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "tbInterrogatory", "captions");
        /// <summary>
        /// "patient" is lower case and is looked up in the "captions" family. The patient field
        /// labels below use the DC_Patient family instead, so the two are separate lookups.
        /// </summary>
        public static string Patient => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "patient", "captions");
        public static string Practitioner => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "tbPractitioner", "captions");
        public static string Prescriptor => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "tbPrescriber", "captions");
        /// <summary>
        /// Date is in the tables region but uses the same "captions" family and a code identical to
        /// its name.
        /// </summary>
        public static string Date => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Date", "captions");
        #endregion

        #region statics patient
        /// <summary>
        /// All 23 properties in this region pass "DC_Patient" as the family. A code here is looked
        /// up in a different family from the "captions" entries above, even if the spelling
        /// happened to match.
        /// </summary>
        public static string PatientFirstName => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientFirstName", "DC_Patient");
        public static string PatientLastName => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientLastName", "DC_Patient");
        /// <summary>
        /// AssuredFirstName and AssuredLastName do not start with "Patient" but are still looked up
        /// in the DC_Patient family.
        /// </summary>
        public static string AssuredFirstName => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "AssuredFirstName", "DC_Patient");
        public static string AssuredLastName => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "AssuredLastName", "DC_Patient");
        public static string PatientGender => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientGender", "DC_Patient");
        public static string PatientAddress => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientAddress", "DC_Patient");
        public static string PatientPostCode => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientPostCode", "DC_Patient");
        public static string PatientCity => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientCity", "DC_Patient");
        /// <summary>
        /// The birth, reminder, remind-date and appointment-date properties return captions only.
        /// This class holds no patient values; it only asks the provider for label text.
        /// </summary>
        public static string PatientBirthDate => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientBirthDate", "DC_Patient");
        public static string PatientReminder => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientReminder", "DC_Patient");
        public static string PatientRemindDate => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientRemindDate", "DC_Patient");
        public static string PatientRDVDate => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientRDVDate", "DC_Patient");
        public static string PatientEmail => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientEmail", "DC_Patient");
        public static string PatientPhone => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientPhone", "DC_Patient");
        public static string PatientMobile => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientMobile", "DC_Patient");
        public static string PatientSocialSecurityNumber => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientSocialSecurityNumber", "DC_Patient");
        public static string PatientWeight => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientWeight", "DC_Patient");
        public static string PatientHeight => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientHeight", "DC_Patient");
        public static string PatientShoeSize => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientShoeSize", "DC_Patient");
        public static string PatientProfession => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientProfession", "DC_Patient");
        public static string PatientRemarque => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientRemarque", "DC_Patient");
        /// <summary>
        /// PatientSport has no number and PatientSport2 has a 2. They are two separate codes.
        /// </summary>
        public static string PatientSport => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientSport", "DC_Patient");
        public static string PatientSport2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PatientSport2", "DC_Patient");
        #endregion

        #region statics practicien
        /// <summary>
        /// This region uses the "DC_Practitioner" family for all 22 properties. Most fields exist
        /// twice, with a Pract prefix and a PractOfRDV prefix, giving 11 pairs of independent
        /// codes.
        /// </summary>
        public static string PractAddress1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractAddress1", "DC_Practitioner");
        public static string PractAddress2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractAddress2", "DC_Practitioner");
        public static string PractOfRDVAddress1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractOfRDVAddress1", "DC_Practitioner");
        public static string PractOfRDVAddress2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractOfRDVAddress2", "DC_Practitioner");
        /// <summary>
        /// Agreement and gender put the role word after the field (AgreementPract,
        /// GenderPractOfRDV). Address, post code, city, name, phone, mobile and fax put Pract
        /// first. Searches must allow for both orders.
        /// </summary>
        public static string AgreementPract => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "AgreementPract", "DC_Practitioner");
        public static string AgreementPractOfRDV => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "AgreementPractOfRDV", "DC_Practitioner");
        public static string GenderPract => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "GenderPract", "DC_Practitioner");
        public static string GenderPractOfRDV => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "GenderPractOfRDV", "DC_Practitioner");
        public static string PractPostCode => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractPostCode", "DC_Practitioner");
        public static string PractOfRDVPostCode => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractOfRDVPostCode", "DC_Practitioner");
        public static string PractCity => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractCity", "DC_Practitioner");
        public static string PractOfRDVCity => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractOfRDVCity", "DC_Practitioner");
        public static string PractFirstName => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractFirstName", "DC_Practitioner");
        public static string PractLastName => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractLastName", "DC_Practitioner");
        public static string PractOfRDVFirstName => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractOfRDVFirstName", "DC_Practitioner");
        public static string PractOfRDVLastName => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractOfRDVLastName", "DC_Practitioner");
        public static string PractPhone => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractPhone", "DC_Practitioner");
        public static string PractMobile => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractMobile", "DC_Practitioner");
        public static string PractOfRDVPhone => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractOfRDVPhone", "DC_Practitioner");
        public static string PractOfRDVMobile => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractOfRDVMobile", "DC_Practitioner");
        /// <summary>
        /// PractFax and PractOfRDVFax complete the pairs. Adding a practitioner field means adding
        /// both variants if it should exist for both roles.
        /// </summary>
        public static string PractFax => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractFax", "DC_Practitioner");
        public static string PractOfRDVFax => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "PractOfRDVFax", "DC_Practitioner");

        #endregion

        #region statics prescripteurs
        /// <summary>
        /// Prescriber labels use the "DC_Prescriptor" family, while the table-level caption above
        /// uses the code "tbPrescriber" in "captions". Dr1, Dr2 and Dr3 each have the same seven
        /// fields.
        /// </summary>
        public static string Dr1Address1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr1Address1", "DC_Prescriptor");
        public static string Dr1Address2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr1Address2", "DC_Prescriptor");
        public static string Dr1PostCode => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr1PostCode", "DC_Prescriptor");
        public static string Dr1City => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr1City", "DC_Prescriptor");
        public static string Dr1Gender => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr1Gender", "DC_Prescriptor");
        /// <summary>
        /// Prescribers have one FullName code instead of separate first and last names. This
        /// differs from the patient and practitioner regions.
        /// </summary>
        public static string Dr1FullName => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr1FullName", "DC_Prescriptor");
        /// <summary>
        /// Dr1Agreemenet, and its Dr2 and Dr3 counterparts, are spelled the same in the property
        /// name and in the code literal. Search for that exact spelling when tracing the caption.
        /// </summary>
        public static string Dr1Agreemenet => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr1Agreemenet", "DC_Prescriptor");
        /// <summary>
        /// The Dr2 block repeats the Dr1 fields in the same order, and only the digit in each
        /// literal changes. Nothing generates these from an index.
        /// </summary>
        public static string Dr2Address1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr2Address1", "DC_Prescriptor");
        public static string Dr2Address2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr2Address2", "DC_Prescriptor");
        public static string Dr2PostCode => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr2PostCode", "DC_Prescriptor");
        public static string Dr2City => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr2City", "DC_Prescriptor");
        public static string Dr2Gender => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr2Gender", "DC_Prescriptor");
        public static string Dr2FullName => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr2FullName", "DC_Prescriptor");
        public static string Dr2Agreemenet => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr2Agreemenet", "DC_Prescriptor");
        /// <summary>
        /// The Dr3 block is the last of the three. Supporting another prescriber slot would need
        /// seven new properties with matching literals in the DC_Prescriptor family.
        /// </summary>
        public static string Dr3Address1 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr3Address1", "DC_Prescriptor");
        public static string Dr3Address2 => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr3Address2", "DC_Prescriptor");
        public static string Dr3PostCode => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr3PostCode", "DC_Prescriptor");
        public static string Dr3City => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr3City", "DC_Prescriptor");
        public static string Dr3Gender => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr3Gender", "DC_Prescriptor");
        public static string Dr3FullName => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr3FullName", "DC_Prescriptor");
        public static string Dr3Agreemenet => PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "Dr3Agreemenet", "DC_Prescriptor");
        #endregion
    }
}
