/*
 * Declares plain data classes whose only members are public auto-properties, plus one constructor
 * in Podosat6Result. Value-type fields (int, DateTime, non-nullable decimal, TimeSpan) start at
 * their defaults (0, DateTime.MinValue, TimeSpan.Zero), while strings and the one list start null.
 * The classes hold no references to each other except that list in Ex_Pedicurie. Otherwise they
 * relate only through shared field names: N_RDV on every Ex_ class but Ex_SubPedicurie and on
 * Interrogatoire, LRDVActe and RDV; N_CLIENT on Patients and RDV; RUBRIQUE_ID on Interrogatoire,
 * Motif and Rubrique. Nothing here checks that such values match, so keeping them consistent is
 * the caller's job.
 */
using System;
using System.Collections.Generic;

namespace Podosat6DataProvider.Entity
{
    /// <summary>
    /// Holds one label, price and code per entry.
    /// </summary>
    public class P6Acte
    {
        public string LIB_ACTE { get; set; }
        /// <summary>
        /// This is the only nullable decimal in these classes, so a missing price stays null here,
        /// whereas LRDVActe.PRIX_TTC falls back to 0 and cannot be told apart from a real zero.
        /// </summary>
        public decimal? TTC_ACTE { get; set; }
        public string CODE_ACTE { get; set; }
    }

    public class P6Bank
    {
        public int NUM_BANQUE { get; set; }
        public string LIB_BANQUE { get; set; }
    }

    public class Civilite
    {
        public int NUM_CIVILITE { get; set; }
        public string LIB_CIVILITE { get; set; }
    }

    /// <summary>
    /// Holds one caption code and family with one string per suffix (FR, EN, CS, ES); nothing picks
    /// a fallback between suffixes, so an unset one simply reads as null.
    /// </summary>
    public class P6CustomCaption
    {
        public string CAPT_CODE { get; set; }
        public string CAPT_FAMILY { get; set; }
        public string CAPT_FR { get; set; }
        public string CAPT_EN { get; set; }
        public string CAPT_CS { get; set; }
        public string CAPT_ES { get; set; }
    }

    /// <summary>
    /// Holds an exam record keyed by N_EX_APPAREILLAGE and tied to an appointment number through
    /// N_RDV, with image slots and left/right remarks.
    /// </summary>
    public class Ex_Appareillage
    {
        public int N_EX_APPAREILLAGE { get; set; }
        public int N_RDV { get; set; }
        /// <summary>
        /// IMG_1 to IMG_49 are 49 separate string properties rather than a collection, and no field
        /// records how many are used, so code that fills or reads them must name each slot or build
        /// the names, for example "IMG_" plus an index from 1 to 49.
        /// </summary>
        public string IMG_1 { get; set; }
        public string IMG_2 { get; set; }
        public string IMG_3 { get; set; }
        public string IMG_4 { get; set; }
        public string IMG_5 { get; set; }
        public string IMG_6 { get; set; }
        public string IMG_7 { get; set; }
        public string IMG_8 { get; set; }
        public string IMG_9 { get; set; }
        public string IMG_10 { get; set; }
        public string IMG_11 { get; set; }
        public string IMG_12 { get; set; }
        public string IMG_13 { get; set; }
        public string IMG_14 { get; set; }
        public string IMG_15 { get; set; }
        public string IMG_16 { get; set; }
        public string IMG_17 { get; set; }
        public string IMG_18 { get; set; }
        public string IMG_19 { get; set; }
        public string IMG_20 { get; set; }
        public string IMG_21 { get; set; }
        public string IMG_22 { get; set; }
        public string IMG_23 { get; set; }
        public string IMG_24 { get; set; }
        public string IMG_25 { get; set; }
        public string IMG_26 { get; set; }
        public string IMG_27 { get; set; }
        public string IMG_28 { get; set; }
        public string IMG_29 { get; set; }
        public string IMG_30 { get; set; }
        public string IMG_31 { get; set; }
        public string IMG_32 { get; set; }
        public string IMG_33 { get; set; }
        public string IMG_34 { get; set; }
        public string IMG_35 { get; set; }
        public string IMG_36 { get; set; }
        public string IMG_37 { get; set; }
        public string IMG_38 { get; set; }
        public string IMG_39 { get; set; }
        public string IMG_40 { get; set; }
        public string IMG_41 { get; set; }
        public string IMG_42 { get; set; }
        public string IMG_43 { get; set; }
        public string IMG_44 { get; set; }
        public string IMG_45 { get; set; }
        public string IMG_46 { get; set; }
        public string IMG_47 { get; set; }
        public string IMG_48 { get; set; }
        public string IMG_49 { get; set; }
        /// <summary>
        /// The audit ids and dates are non-nullable, so an unset record reads as 0 and
        /// DateTime.MinValue, the same as a real value of 0 would.
        /// </summary>
        public int CREATEDBY { get; set; }
        public DateTime CREATEDDATE { get; set; }
        public int UPDATEDBY { get; set; }
        public DateTime UPDATEDDATE { get; set; }              
        public string REMARQUES { get; set; }
        public string REM_GAUCHE { get; set; }
        public string REM_DROIT { get; set; }
        public string IPadList { get; set; }
    }

    /// <summary>
    /// Property casing is not uniform across these classes: here the audit fields are CreatedBy,
    /// UpdatedBy, CreatedDate and UpdatedDate, while Ex_Appareillage uses CREATEDBY and similar.
    /// Any code that matches properties by exact, case-sensitive name must follow each class's own
    /// spelling.
    /// </summary>
    public class Ex_Chaussure
    {
        public int N_EX_CHAUSSURE { get; set; }
        public int N_RDV { get; set; }
        public string SUPINATION { get; set; }
        public string MEDIAL { get; set; }
        public string PRONATION { get; set; }
        public string EMPEIGNE { get; set; }
        public string CEXTERN { get; set; }
        public string CINTERN { get; set; }
        public string INTERNE { get; set; }
        public string EXTERNE { get; set; }
        public string INTERNEBAS { get; set; }
        public string EXTERNEBAS { get; set; }
        public string MEDIALBAS { get; set; }
        public string REMARQUES { get; set; }
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public string IPadList { get; set; }
    }

    /// <summary>
    /// Every observation field here is a string, so any numeric or yes/no reading is left to the
    /// caller; remarks are split into two separate fields, REMARQUES_FACE and REMARQUES_DOS,
    /// instead of a single REMARQUES.
    /// </summary>
    public class Ex_Face_Dos
    {
        public int N_EX_FACE { get; set; }
        public int N_RDV { get; set; }
        public string HEADINCLINE { get; set; }
        public string HEADHEIGHT { get; set; }
        public string SHOULDERTRANSLATION { get; set; }
        public string SCOLATTITUDE { get; set; }
        public string EPINEILIAQ { get; set; }
        public string BASSINTRANSLATION { get; set; }
        public string GENUVARRUM { get; set; }
        public string GENUVALGUM { get; set; }
        public string INEQUALITY { get; set; }
        public string STERNO { get; set; }
        public string SCALENE { get; set; }
        public string ILIOPSOA { get; set; }
        public string GMCADDUCTORS { get; set; }
        public string SARTORIUS { get; set; }
        public string TENSER { get; set; }
        public string QUADRICEPS { get; set; }
        public string GRACILE { get; set; }
        public string TENDON { get; set; }
        public string LIGAMENT { get; set; }
        public string PATTE { get; set; }
        public string TIBIAL { get; set; }
        public string EXTENSOR { get; set; }
        public string VALGUS { get; set; }
        public string VARUS { get; set; }
        public string SPLENIUS { get; set; }
        public string TRAPEZ { get; set; }
        public string ANGULAIRE { get; set; }
        public string RHOMBOIDE { get; set; }
        public string DENTELE { get; set; }
        public string DORSAL { get; set; }
        public string GOUTTIER { get; set; }
        public string LOMBE { get; set; }
        public string GLUTEAL { get; set; }
        public string PIRIFORME { get; set; }
        public string SEMITENDIEUX { get; set; }
        public string BICEPSFEMORAL { get; set; }
        public string TENSEURFL { get; set; }
        public string POPLITE { get; set; }
        public string GASTROCLATERAL { get; set; }
        public string GASTROCMEDIAL { get; set; }
        public string TENDONCALCENEEN { get; set; }
        public string TIBIALPOSTERIEUR { get; set; }
        public string LONGFLECHISSEUR { get; set; }
        public string APONEVROSE { get; set; }
        public string FIBULAIRE { get; set; }
        public string ABDUCTEURHALLUX { get; set; }
        public string ABDUCTORV { get; set; }
        public string FLECHISSEURORTEIL { get; set; }
        public string REMARQUES_FACE { get; set; }
        public string REMARQUES_DOS { get; set; }
        public int CREATEDBY { get; set; }
        public int UPDATEDBY { get; set; }
        public DateTime UPDATEDDATE { get; set; }
        public DateTime CREATEDDATE { get; set; }
        public string IETYPE { get; set; }
        public string IPadList { get; set; }
    }

    /// <summary>
    /// Like Ex_Chaussure it spells its audit fields in mixed case.
    /// </summary>
    public class Ex_FilAPlomb
    {
        public int N_EX_FILAPLOMB { get; set; }
        public int N_RDV { get; set; }
        public string SCAPULUM { get; set; }
        public string CEINTURESCAPULAIRE { get; set; }
        public string BASSIN { get; set; }
        public string FLEXUM { get; set; }
        public string RECURVATUM { get; set; }
        public string CEINTUREPELVIENNE { get; set; }
        /// <summary>
        /// The fifteen NORM_ fields follow an L1 to L5 by M1 to M3 name pattern, for example
        /// NORM_L2M3 for row 2, column 3; they are separate properties, so treating them as a grid
        /// means building each name from the two indexes.
        /// </summary>
        public string NORM_L1M1 { get; set; }
        public string NORM_L1M2 { get; set; }
        public string NORM_L1M3 { get; set; }
        public string NORM_L2M1 { get; set; }
        public string NORM_L2M2 { get; set; }
        public string NORM_L2M3 { get; set; }
        public string NORM_L3M1 { get; set; }
        public string NORM_L3M2 { get; set; }
        public string NORM_L3M3 { get; set; }
        public string NORM_L4M1 { get; set; }
        public string NORM_L4M2 { get; set; }
        public string NORM_L4M3 { get; set; }
        public string NORM_L5M1 { get; set; }
        public string NORM_L5M2 { get; set; }
        public string NORM_L5M3 { get; set; }
        public string REMARQUES { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public int UpdatedBy { get; set; }
        public DateTime UpdatedDate { get; set; }
        public string IPadList { get; set; }
    }

    public class Ex_Marche
    {
        public int N_EX_MARCHE { get; set; }
        public int N_RDV { get; set; }
        public string MEDIOPIED { get; set; }
        public string NEUTRE { get; set; }
        public string INSTABILITE { get; set; }
        public string LATERAL { get; set; }
        public string POSTERIEURE { get; set; }
        public string MEDIALE { get; set; }
        public string ANTALGIQUE { get; set; }
        public string WITHCANNE { get; set; }
        public string BOITERIE { get; set; }
        public string STEPPAGE { get; set; }
        public string EXTERNE { get; set; }
        public string PHYSIOLOGIQUE { get; set; }
        public string PARALLELE { get; set; }
        public string INTERNE { get; set; }
        public string HYPERPRONATION { get; set; }
        public string PHYSIOLOGIQUEDIGIT { get; set; }
        public string SUPINATION { get; set; }
        public string REMARQUES { get; set; }
        public int CREATEDBY { get; set; }
        public DateTime CREATEDDATE { get; set; }
        public int UPDATEDBY { get; set; }
        public DateTime UPDATEDDATE { get; set; }
        public string IPadList { get; set; }
    }

    /// <summary>
    /// Groups sub-entries under one N_EX_PEDICURIE key; its audit casing is mixed, with UpdatedDate
    /// in mixed case beside three uppercase audit fields.
    /// </summary>
    public class Ex_Pedicurie
    {
        public int N_EX_PEDICURIE { get; set; }
        public int N_RDV { get; set; }
        public int CREATEDBY { get; set; }
        public DateTime CREATEDDATE { get; set; }
        public int UPDATEDBY { get; set; }
        public DateTime UpdatedDate { get; set; }
        /// <summary>
        /// Starts as null, not as an empty list, so code must create the list before adding and
        /// check for null before looping. Each child also carries its own N_EX_PEDICURIE, which
        /// this class does not copy from the parent, so a child's value can differ from the
        /// parent's unless the caller sets it.
        /// </summary>
        public List<Ex_SubPedicurie> SUBPEDICURIES { get; set; }
        public string REMARQUES { get; set; }
        public string IPadList { get; set; }
    }

    /// <summary>
    /// All fields besides the keys and audit values are strings, including N1 to N5 and I13, I14,
    /// I23 and I33, so any arithmetic on them needs parsing by the caller.
    /// </summary>
    public class Ex_Podoscopique
    {
        public int N_EX_PODOSCOPIQUE { get; set; }
        public int N_RDV { get; set; }
        public string N1 { get; set; }
        public string N2 { get; set; }
        public string N3 { get; set; }
        public string N4 { get; set; }
        public string N5 { get; set; }
        public string TALONANTERIEUR { get; set; }
        public string HALLUX { get; set; }
        public string I14 { get; set; }
        public string I13 { get; set; }
        public string I23 { get; set; }
        public string I33 { get; set; }
        public string TALONPOSTERIEUR { get; set; }
        public string CAUSATIF { get; set; }
        public string ADAPTATIF { get; set; }
        public string MIXTE { get; set; }
        public int CREATEDBY { get; set; }
        public DateTime CREATEDDATE { get; set; }
        public int UPDATEDBY { get; set; }
        public DateTime UPDATEDDATE { get; set; }
        public string REMARQUES { get; set; }
        public string RDA { get; set; }
        public string IPOSTURE { get; set; }
        public string IPadList { get; set; }
    }

    /// <summary>
    /// Holds one image name with an integer X/Y pair under a string UID; because the coordinates
    /// are non-nullable ints, an unset pair reads as (0, 0), the same as a real point at that
    /// position.
    /// </summary>
    public class Ex_SubPedicurie
    {
        public string UID { get; set; }
        public int N_EX_PEDICURIE { get; set; }
        public string IMAGENAME { get; set; }
        public int XVALUE { get; set; }
        public int YVALUE { get; set; }
        public int CREATEDBY { get; set; }
        public DateTime CREATEDDATE { get; set; }
    }

    /// <summary>
    /// Holds one entry per appointment number and RUBRIQUE_ID, with its text kept as a plain string
    /// in MOTIF rather than as a Motif.MOTIF_ID number.
    /// </summary>
    public class Interrogatoire
    {
        public int INTERROGATOIRE_ID { get; set; }
        public int N_RDV { get; set; }
        public int RUBRIQUE_ID { get; set; }
        public string MOTIF { get; set; }
    }

    /// <summary>
    /// Both dates here are non-nullable, so a card value that is absent must be stored as
    /// DateTime.MinValue, and readers should treat that value as "not given".
    /// </summary>
    public class LectureCarte
    {
        public string NOMUSUEL { get; set; }
        public string NOMPATRONOMIQUE { get; set; }
        public string PRENOMUSUEL { get; set; }
        public DateTime NAISSANCE { get; set; }
        public string NIR { get; set; }
        public string ADRESSE1 { get; set; }
        public string ADRESSE2 { get; set; }
        public string ADRESSE3 { get; set; }
        public string ADRESSE4 { get; set; }
        public string ADRESSE5 { get; set; }
        public string RANGDENAISSANCE { get; set; }
        public string NIRCERTIFIE { get; set; }
        public DateTime DATECERTIFICATION { get; set; }
        public string QUALITEBENEFICIAIRE { get; set; }
        public string CODEREGIME { get; set; }
        public string CAISSERATTACHEMENT { get; set; }
        public string CENTREGESTIONNAIRE { get; set; }
        public string CODEGESTION { get; set; }
        public string INTEGRITEDONNEES { get; set; }
    }

    /// <summary>
    /// Holds one line per appointment number with a gross and a net price and a quantity; this
    /// class computes neither price from the other, so the caller must set both, and an unset QTE
    /// reads as 0.
    /// </summary>
    public class LRDVActe
    {
        public int NUM_LIGNE { get; set; }
        public int N_RDV { get; set; }
        public string CODE_ACTE { get; set; }
        public decimal PRIX_TTC { get; set; }
        public string DESIG_LIGNE { get; set; }
        public decimal PRIX_TTC_NET { get; set; }
        public int N_PATIENT { get; set; }
        public int N_PRATICIEN { get; set; }
        public string BANQUE { get; set; }
        public string REGLEMENT { get; set; }
        public int QTE { get; set; }
    }

    /// <summary>
    /// Holds the same contact fields as Praticien under its own NUM_MEDECIN key; the two classes
    /// share no base type, so a field added to one does not appear in the other.
    /// </summary>
    public class Medecin
    {
        public int NUM_MEDECIN { get; set; }
        public string NOM { get; set; }
        public string PRENOM { get; set; }
        public string TYPE { get; set; }
        public string ADRESSE1 { get; set; }
        public string ADRESSE2 { get; set; }
        public string VILLE { get; set; }
        public string CODE_P { get; set; }
        public string TEL1 { get; set; }
        public string TEL2 { get; set; }
        public string NAGREMNT { get; set; }
        public string MEMO { get; set; }
        public string LOGO { get; set; }
        public int NUM_VILLE { get; set; }
        public string CIVILITE { get; set; }
        public string EMAIL { get; set; }
        public string FAX { get; set; }
        public int NUM_SPECIALITE { get; set; }
    }

    /// <summary>
    /// RUBRIQUE_ID matches the key name of Rubrique, which is how a Motif can be grouped under a
    /// Rubrique by callers.
    /// </summary>
    public class Motif
    {
        public int MOTIF_ID { get; set; }
        public string LIB_MOTIF { get; set; }
        public int RUBRIQUE_ID { get; set; }
    }

    public class Pathologie
    {
        public int PATHOLOGIE_ID { get; set; }
        public int COULEUR { get; set; }
        public string PATHOLOGIE { get; set; }
    }

    /// <summary>
    /// Patients keys on N_CLIENT, which RDV also carries; several facts are held twice, such as
    /// SPORT_1/SPORT_2 text beside NUM_SPORT1/NUM_SPORT2 and MEDECIN_1/MEDECIN_2 text beside
    /// NUM_MEDECIN1 to NUM_MEDECIN3, and nothing here keeps the text and the numbers in step.
    /// </summary>
    public class Patients
    {
        public string NOM { get; set; }
        public string PRENOM { get; set; }
        public int N_CLIENT { get; set; }
        /// <summary>
        /// D_NAISSANCE and DATE_RAPPEL are non-nullable, so an absent date reads as
        /// DateTime.MinValue; the same holds for POINTURE and POIDS, which read as 0 when unset.
        /// </summary>
        public DateTime D_NAISSANCE { get; set; }       
        public string SEX { get; set; }
        public string RUE { get; set; }       
        public string BATIMENT { get; set; }       
        public string CODEVILLE { get; set; }
        public string NOM_A { get; set; }
        public string PRENOM_A { get; set; }       
        public string TEL_1 { get; set; }
        public string TEL_2 { get; set; }
        public string SPORT_1 { get; set; }
        public string SPORT_2 { get; set; }
        public string PROFESSION { get; set; }
        public string MEDECIN_1 { get; set; }
        public string MEDECIN_2 { get; set; }
        public string ENVORER { get; set; }
        /// <summary>
        /// RQUE1 to RQUE10 are ten separate string slots with no count, handled like the IMG_ slots
        /// of Ex_Appareillage.
        /// </summary>
        public string RQUE1 { get; set; }
        public string RQUE2 { get; set; }
        public string RQUE3 { get; set; }
        public string RQUE4 { get; set; }
        public string RQUE5 { get; set; }
        public string RQUE6 { get; set; }
        public string RQUE7 { get; set; }
        public string RQUE8 { get; set; }
        public string RQUE9 { get; set; }
        public string RQUE10 { get; set; }
        public int NUM_SPORT1 { get; set; }
        public int NUM_SPORT2 { get; set; }
        public int NUM_MEDECIN1 { get; set; }
        public int NUM_MEDECIN2 { get; set; }
        public int NUM_MEDECIN3 { get; set; }
        public string CODE_POSTAL { get; set; }
        public int NUM_PROFESSION { get; set; }
        public string CIVILITE { get; set; }
        public string EMAIL { get; set; }
        public int NUM_VILLE { get; set; }
        public int POINTURE { get; set; }
        public int POIDS { get; set; }
        public int NUM_PRATICIEN { get; set; }
        public DateTime DATE_RAPPEL { get; set; }
        public string MOTIF_RAPPEL { get; set; }
        public string REMEMBER { get; set; }
        public string SENTTOFREESTEP { get; set; }
        public int ID_EPODO { get; set; }
        public string MEMO { get; set; }
        public string MEMOI { get; set; }
        public string MEMO_CLE { get; set; }
    }

    public class PedicurieDivers
    {
        public int N_PEDICURIEDIVERS { get; set; }
        public string NAME { get; set; }
    }

    /// <summary>
    /// Pairs a result payload with its status: List is typed as object, so the caller must know
    /// from Type which concrete type to cast it to. Exception and List are independent, and nothing
    /// here stops both being set or both being null.
    /// </summary>
    public class Podosat6Result
    {
        public Exception Exception { get; set; }
        public object List { get; set; }
        public PodosatSynch.Podosat6DataProvider.DataContext.DataType Type { get; set; }
        /// <summary>
        /// Order and ItemCount are plain ints that this class never derives from List, so whoever
        /// fills List must also set ItemCount.
        /// </summary>
        public int Order { get; set; }
        public int ItemCount { get; set; }
        public Podosat6Result()
        {
            this.ItemCount = 0;
        }
    }

    /// <summary>
    /// Carries every field of Medecin except NUM_MEDECIN, keyed instead by NUM_PRATICIEN, plus four
    /// more (LOGIN, PASSWORD, COULEUR, CULTURE); as with Medecin, nothing is shared by inheritance.
    /// </summary>
    public class Praticien
    {
        public int NUM_PRATICIEN { get; set; }
        public string NOM { get; set; }     
        public string PRENOM { get; set; }        
        public string TYPE { get; set; }
        public string ADRESSE1 { get; set; }
        public string CODE_P { get; set; }
        public string TEL1 { get; set; }
        public string TEL2 { get; set; }
        public string NAGREMNT { get; set; }
        public string MEMO { get; set; }
        public string LOGO { get; set; }
        public int NUM_VILLE { get; set; }
        public string CIVILITE { get; set; }

        public string ADRESSE2 { get; set; }
        public string VILLE { get; set; }
        public string EMAIL { get; set; }
        public string FAX { get; set; }
        public int NUM_SPECIALITE { get; set; }
        public string LOGIN { get; set; }
        public string PASSWORD { get; set; }
        public int COULEUR { get; set; }
        public string CULTURE { get; set; }
    }

    public class Profession
    {
        public int NUM_PROFESSION { get; set; }
        public string LIB_PROFESSION { get; set; }
    }

    /// <summary>
    /// An appointment's timing is held in several independent forms: DATE_RDV, STARTTIME and
    /// ENDTIME as DateTime, HEURE_RDV as TimeSpan and DURATION as int. This class derives none from
    /// another, so they can disagree unless the writer sets them together.
    /// </summary>
    public class RDV
    {
        public int N_CLIENT { get; set; }
        public int N_RDV { get; set; }
        public DateTime DATE_RDV { get; set; }
        public DateTime STARTTIME { get; set; }
        public DateTime ENDTIME { get; set; }
        public TimeSpan HEURE_RDV { get; set; }
        public string RESUMER { get; set; }
        public int NUM_PRATICIEN { get; set; }
        public string SUBJECT { get; set; } 
        public int DURATION { get; set; }
        /// <summary>
        /// STATUT is a string, while RdvStatus keys on the int CODE_STATUS, so matching the two
        /// needs a conversion outside this class.
        /// </summary>
        public string STATUT { get; set; }
        public string NOTES { get; set; }
    }

    public class RdvStatus
    {
        public int CODE_STATUS { get; set; }
        public string LIB_STATUS { get; set; }
    }

    /// <summary>
    /// DURATION here is a separate int from RDV.DURATION; nothing copies one into the other.
    /// </summary>
    public class RDVT
    {
        public int CODE_TYPE { get; set; }
        public string LIB_TYPE { get; set; }
        public int DURATION { get; set; }
    }

    public class Rubrique
    {
        public int RUBRIQUE_ID { get; set; }
        public string LIB_RUBRIQUE { get; set; }
        public string TEXTE_RUBRIQUE { get; set; }
    }

    public class Specialite
    {
        public int NUM_SPECIALITE { get; set; }
        public string LIB_SPECIALITE { get; set; }
    }

    /// <summary>
    /// NUM_SPORT matches by name the NUM_SPORT1 and NUM_SPORT2 fields on Patients.
    /// </summary>
    public class Sport
    {
        public string LIB_SPORT { get; set; }
        public int NUM_SPORT { get; set; }
    }
}
