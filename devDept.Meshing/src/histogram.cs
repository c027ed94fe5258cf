// Own code written for the missing type histogram: counts values into the bins that its
// ascending bounds mark out (bin k holds bounds[k] <= v < bounds[k+1]).
using System.IO;

namespace devDept.Meshing
{
    public class histogram
    {
        private dense1D bounds = new dense1D();
        private uint[] hits = new uint[0];

        public histogram() { }

        public histogram(dense1D bounds)
        {
            this.bounds.copy(bounds);
            hits = new uint[bounds.size() > 0 ? bounds.size() - 1 : 0];
        }

        public void process(double value)
        {
            for (uint k = 0; k < hits.Length; k++)
                if (value >= bounds.getAt(k) && (value < bounds.getAt(k + 1) || k == hits.Length - 1 && value <= bounds.getAt(k + 1)))
                {
                    hits[k]++;
                    return;
                }
        }

        public void process(dense1D values)
        {
            for (uint i = 0; i < values.size(); i++) process(values.getAt(i));
        }

        public uint total_hits()
        {
            uint total = 0;
            foreach (uint h in hits) total += h;
            return total;
        }

        public void clear_hits() => hits = new uint[hits.Length];

        public void CopyFrom(histogram source)
        {
            bounds.copy(source.bounds);
            hits = (uint[])source.hits.Clone();
        }

        /// <summary>Writes one line per bin: its bounds, its hits and its share of all hits.</summary>
        public static void print(histogram histo, TextWriter strm)
        {
            uint total = histo.total_hits();
            for (uint k = 0; k < histo.hits.Length; k++)
                strm.WriteLine("{0,10:0.00} - {1,10:0.00} : {2,8} ({3,6:0.00}%)", histo.bounds.getAt(k), histo.bounds.getAt(k + 1),
                    histo.hits[k], total == 0 ? 0.0 : 100.0 * histo.hits[k] / total);
        }
    }
}
