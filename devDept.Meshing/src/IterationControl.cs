// Own code written for the missing type IterationControl: picks the face to leave an element by
// when a point is located by walking through the mesh. The faces are taken in turn from a random
// start, drawn from the tracker that it is given, so that a walk does not cycle.
namespace devDept.Meshing
{
    internal sealed class IterationControl
    {
        private ConvergenceTracker random;
        private readonly uint faceCount;

        public IterationControl(ConvergenceTracker random, uint faceCount)
        {
            this.random = random;
            this.faceCount = faceCount;
        }

        /// <summary>Starts again from the given random source.</summary>
        public void Reset(ConvergenceTracker random)
        {
            this.random = random;
        }

        /// <summary>A random face index below the face count.</summary>
        public uint NextFace()
        {
            return random.NextBounded(faceCount);
        }
    }
}
