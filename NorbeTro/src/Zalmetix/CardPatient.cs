/*
 * Maps a patient XML document onto plain classes for XmlSerializer, with DonneesPatient as the
 * outer element holding the beneficiary, insured, payment centre, prescription and context blocks.
 * Each leaf value is a string, so numbers, dates and flags are kept as written and are never
 * parsed or checked on read. Nested classes are bound through the XmlElement names on their parent
 * properties; their own XmlRoot names apply only when a class is serialized on its own. An element
 * missing from the input leaves its property null, so callers must check each nested object before
 * reading from it.
 */
using System.Xml.Serialization;

namespace NorbeTro.Zalmetix
{
    class CardPatient
    {
    }



    /// <summary>
    /// Shared by Beneficiaire and Assure, so changing its elements alters the address block in both
    /// places of the XML.
    /// </summary>
    [XmlRoot(ElementName = "Adresse")]
    public class Adresse
    {
        [XmlElement(ElementName = "Numero")]
        public string Numero { get; set; }
        [XmlElement(ElementName = "Voie")]
        public string Voie { get; set; }
        [XmlElement(ElementName = "CodePostal")]
        public string CodePostal { get; set; }
        [XmlElement(ElementName = "Ville")]
        public string Ville { get; set; }
    }

    /// <summary>
    /// Has the same four elements as Adresse but is a separate type, so either one can change
    /// without affecting the other.
    /// </summary>
    [XmlRoot(ElementName = "AdresseDeVisite")]
    public class AdresseDeVisite
    {
        [XmlElement(ElementName = "Numero")]
        public string Numero { get; set; }
        [XmlElement(ElementName = "Voie")]
        public string Voie { get; set; }
        [XmlElement(ElementName = "CodePostal")]
        public string CodePostal { get; set; }
        [XmlElement(ElementName = "Ville")]
        public string Ville { get; set; }
    }

    [XmlRoot(ElementName = "Beneficiaire")]
    public class Beneficiaire
    {
        [XmlElement(ElementName = "Nom")]
        public string Nom { get; set; }
        [XmlElement(ElementName = "Prenom")]
        public string Prenom { get; set; }
        [XmlElement(ElementName = "NIRIndividuel")]
        public string NIRIndividuel { get; set; }
        /// <summary>
        /// Kept as the raw text from the XML; no date format is imposed here, so any parsing is
        /// left to the caller.
        /// </summary>
        [XmlElement(ElementName = "DateNaissance")]
        public string DateNaissance { get; set; }
        [XmlElement(ElementName = "RangNaissance")]
        public string RangNaissance { get; set; }
        [XmlElement(ElementName = "Qualite")]
        public string Qualite { get; set; }
        [XmlElement(ElementName = "Profession")]
        public string Profession { get; set; }
        [XmlElement(ElementName = "Adresse")]
        public Adresse Adresse { get; set; }
        [XmlElement(ElementName = "AdresseDeVisite")]
        public AdresseDeVisite AdresseDeVisite { get; set; }
        [XmlElement(ElementName = "TelephoneDomicile")]
        public string TelephoneDomicile { get; set; }
        [XmlElement(ElementName = "TelephoneBureau")]
        public string TelephoneBureau { get; set; }
        [XmlElement(ElementName = "TelephonePortable")]
        public string TelephonePortable { get; set; }
        [XmlElement(ElementName = "Courriel")]
        public string Courriel { get; set; }
    }

    [XmlRoot(ElementName = "Assure")]
    public class Assure
    {
        [XmlElement(ElementName = "Nom")]
        public string Nom { get; set; }
        [XmlElement(ElementName = "Prenom")]
        public string Prenom { get; set; }
        /// <summary>
        /// Bound to the element NIR, unlike Beneficiaire, which reads NIRIndividuel, so the two
        /// values come from different tags.
        /// </summary>
        [XmlElement(ElementName = "NIR")]
        public string NIR { get; set; }
        [XmlElement(ElementName = "Adresse")]
        public Adresse Adresse { get; set; }
    }

    [XmlRoot(ElementName = "CentreDePaiement")]
    public class CentreDePaiement
    {

        [XmlElement(ElementName = "GrandRegime")]
        public string GrandRegime { get; set; }
        [XmlElement(ElementName = "CodeCaisse")]
        public string CodeCaisse { get; set; }
        [XmlElement(ElementName = "CodeCentre")]
        public string CodeCentre { get; set; }
    }

    [XmlRoot(ElementName = "Medecin")]
    public class Medecin
    {
        [XmlElement(ElementName = "Nom")]
        public string Nom { get; set; }
        [XmlElement(ElementName = "Prenom")]
        public string Prenom { get; set; }
        [XmlElement(ElementName = "NumeroAM")]
        public string NumeroAM { get; set; }
        [XmlElement(ElementName = "RPPS")]
        public string RPPS { get; set; }
    }

    [XmlRoot(ElementName = "Ordonnance")]
    public class Ordonnance
    {
        /// <summary>
        /// Only the file reference text is stored; these classes do not load the image or PDF
        /// content itself.
        /// </summary>
        [XmlElement(ElementName = "ImageFile")]
        public string ImageFile { get; set; }
        [XmlElement(ElementName = "PDFFile")]
        public string PDFFile { get; set; }
    }

    [XmlRoot(ElementName = "Prescription")]
    public class Prescription
    {
        [XmlElement(ElementName = "Quantite")]
        public string Quantite { get; set; }
        [XmlElement(ElementName = "LettreCle")]
        public string LettreCle { get; set; }
        [XmlElement(ElementName = "Codage")]
        public string Codage { get; set; }
        /// <summary>
        /// Read as text rather than as a bool, so whatever value the XML holds is kept unchanged.
        /// </summary>
        [XmlElement(ElementName = "Domicile")]
        public string Domicile { get; set; }
        [XmlElement(ElementName = "DatePrescription")]
        public string DatePrescription { get; set; }
        /// <summary>
        /// Nests the Medecin block inside the prescription element rather than at the top level of
        /// the document.
        /// </summary>
        [XmlElement(ElementName = "Medecin")]
        public Medecin Medecin { get; set; }
        [XmlElement(ElementName = "Ordonnance")]
        public Ordonnance Ordonnance { get; set; }
    }

    [XmlRoot(ElementName = "ContexteSMG")]
    public class ContexteSMG
    {
        [XmlElement(ElementName = "Contexte")]
        public string Contexte { get; set; }
        [XmlElement(ElementName = "AccordPriseEnCharge")]
        public string AccordPriseEnCharge { get; set; }
        [XmlElement(ElementName = "PriseEnCharge")]
        public string PriseEnCharge { get; set; }
        [XmlElement(ElementName = "VictimeAttentat")]
        public string VictimeAttentat { get; set; }
    }

    [XmlRoot(ElementName = "DonneesPatient")]
    public class DonneesPatient
    {
        /// <summary>
        /// Identifiers are strings, so leading zeros and non-numeric forms survive a round trip
        /// unchanged.
        /// </summary>
        [XmlElement(ElementName = "TraitementId")]
        public string TraitementId { get; set; }
        [XmlElement(ElementName = "PatientId")]
        public string PatientId { get; set; }
        [XmlElement(ElementName = "Beneficiaire")]
        public Beneficiaire Beneficiaire { get; set; }
        [XmlElement(ElementName = "Assure")]
        public Assure Assure { get; set; }
        [XmlElement(ElementName = "CentreDePaiement")]
        public CentreDePaiement CentreDePaiement { get; set; }
        [XmlElement(ElementName = "Prescription")]
        public Prescription Prescription { get; set; }
        [XmlElement(ElementName = "ContexteSMG")]
        public ContexteSMG ContexteSMG { get; set; }
        /// <summary>
        /// The xmlns namespace makes XmlSerializer bind this property to an xmlns:xsi declaration
        /// on the root element, so that prefix mapping is read in and written back out.
        /// </summary>
        [XmlAttribute(AttributeName = "xsi", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Xsi { get; set; }
        /// <summary>
        /// Uses the same mechanism for the xmlns:xsd declaration; leaving it null means no such
        /// declaration is written.
        /// </summary>
        [XmlAttribute(AttributeName = "xsd", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Xsd { get; set; }
    }
}
