// Stand-in for the client of the program's web service (a service reference), which can't be had
// here: the service is not reached.
namespace PodosatControls.Podosat7WebService
{
    public class ServiceClient : System.IDisposable
    {
        /// <summary>The thermoformed model of the ID; none, as the service is not reached.</summary>
        public OrthesisModelVM GetModelForPositif3DByID(int modelID)
        {
            return null;
        }

        /// <summary>The material of the ID; none, as the service is not reached.</summary>
        public MaterialResult GetMaterialByID(int materialID)
        {
            return null;
        }

        /// <summary>Records a licence activation of the account on the machine; nothing is sent, as the service is not reached.</summary>
        public void TraceActivation(string accountNumber, int offset, string information, string machineName)
        {
        }

        // The workshop's calls. Unreached, the service gives no client, no catalogue (templates, forms,
        // materials, pieces, sizes, models, prices), no VAT rate (0), no order and no status; uploads fail.

        public WorkshopClientVM Getclient(string accountNumber, string password) => null;

        public System.Threading.Tasks.Task<decimal> ReturnVatRateAsync() => System.Threading.Tasks.Task.FromResult(0m);

        public decimal ReturnVatRate() => 0m;

        public decimal ReturnProjectPrice(InsoleProject project) => 0m;

        public ThermoModelCompositionVM[] GetThermoPiecesOfModel(int modelID) => new ThermoModelCompositionVM[0];

        public PieceResult[] GetPiecesMonoblockMilled() => new PieceResult[0];

        public PieceResult[] GetPiecesClassicMilled() => new PieceResult[0];

        public PieceResult[] GetPiecesPositifMilled() => new PieceResult[0];

        public WorkShopProjectInfo[] GetWorkShopProjectsStatus(string accountNumber, string[] projectIDs) => new WorkShopProjectInfo[0];

        public ClientAddressVM GetClientAddress(string accountNumber) => new ClientAddressVM();

        public void SetClientAddress(string accountNumber, ClientAddressVM address)
        {
        }

        /// <summary>The earliest delivery date for the project types; today, as no delay is known.</summary>
        public System.DateTime GetDelay(string[] projectTypes) => System.DateTime.Today;

        public bool UploadProject(byte[] projectZip, string accountNumber, string projectID) => false;

        public ProjectReturnObject[] InsertWorkhopProject(System.DateTime desiredDate, SRV_WorkshopProjectVM[] projects, SRV_WorkshopProjectPieceVM[] pieces,
            SRV_WorkshopProjectThermopiecesVM[] thermoPieces, SRV_WorkshopProjectHollowingsVM[] hollowings) => new ProjectReturnObject[0];

        public byte[] DownloadOrthesisModel(int modelID) => new byte[0];

        public OrthesisModelVM[] GetModelListForPositif3D(string templateName) => new OrthesisModelVM[0];

        public System.Threading.Tasks.Task<OrthesisModelVM[]> GetModelListForPositif3DAsync(string templateName) => System.Threading.Tasks.Task.FromResult(GetModelListForPositif3D(templateName));

        public TemplateVM[] GetAvailableTemplates(bool internProduction) => new TemplateVM[0];

        public TemplateVM[] GetAvailableSubTemplates(int templateID, bool all) => new TemplateVM[0];

        /// <summary>The addresses of the left and right STL files of the template's shape; none.</summary>
        public string[] GetSTLURLOfSubTemplate(int subTemplateID) => new string[0];

        public FormVM[] GetForms() => new FormVM[0];

        public SubFormVM[] GetSubFormsOfForm(int formID) => new SubFormVM[0];

        public SubFormVM[] GetSubFormsFromSubFormID(int subFormID) => new SubFormVM[0];

        public MaterialResult[] GetMaterialsForBases(int templateID) => new MaterialResult[0];

        public MaterialResult[] GetMaterialsForBasesInternalProduction(int templateID) => new MaterialResult[0];

        public MaterialResult[] GetMaterialsForRecover(bool forManufacturer) => new MaterialResult[0];

        public PieceSize[] GetPieceSizes() => new PieceSize[0];

        public PieceResult[] GetPiecesByType(ServicePieceType pieceType, string projectType, int templateID) => new PieceResult[0];

        public decimal? GetPriceByType(string type) => null;

        public decimal? GetPriceOfPiece(int? pieceID) => null;

        public decimal?[] GetThicknessesOfPieceAndMaterial(int? pieceID, int materialID, string gender, int shoeSize) => new decimal?[0];

        public decimal[] GetThicknesssesOfPieceFromCS(string pieceType, string materialRef) => new decimal[0];

        public HollowingVM[] GetHollowings() => new HollowingVM[0];

        public MaterialResult[] GetMaterialsOfPiece(int? pieceID, bool internProduction) => new MaterialResult[0];

        public MaterialCompatibilityVM[] GetMaterialsOfThermoPiece(string pieceType) => new MaterialCompatibilityVM[0];

        public MillingBlockThicknessVM[] GetMillingBlockThicknesses(int millingBlockID) => new MillingBlockThicknessVM[0];

        public MillingBlockVM[] GetMillingBlocks() => new MillingBlockVM[0];

        public void Dispose() { }
    }
}
