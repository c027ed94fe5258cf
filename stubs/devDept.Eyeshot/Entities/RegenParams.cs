// Stand-in for devDept.Eyeshot.Entities.RegenParams: the regeneration parameters.
namespace devDept.Eyeshot.Entities
{
    public class RegenParams
    {
        public RegenParams(double chordalErr) { ChordalErr = chordalErr; }
        public double ChordalErr { get; }
    }
}
