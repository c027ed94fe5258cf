// Stand-in for devDept.Eyeshot.Translators.WriteParamsWithMaterials: write parameters that also
// carry the scene's materials (the writers here write geometry only).
namespace devDept.Eyeshot.Translators
{
    public class WriteParamsWithMaterials : WriteParams
    {
        public WriteParamsWithMaterials(Environment environment, bool permanentFile = false) : base(environment, permanentFile) { }
    }
}
