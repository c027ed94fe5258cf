/*
 * Computes three plane rotations from two coefficient triples, (a1,a2,a3) and (b1,b2,b3); the
 * upper flag selects the upper or the lower form. ComputeBounds first asks the rotation builder
 * for a left and a right rotation of a combined matrix built from products of both triples. It
 * then picks a rotated row from either A or B and passes it to the solver's GenerateRotation to
 * get (csq,snq). The two builder rotations are returned as (csu,snu) and (csv,snv), with signs and
 * roles set by the branch taken.
 */
using System;

internal sealed class GeometryCalculator
{
    private ContactSolver solver;
    private PlaneRotationBuilder rotationBuilder;
    public GeometryCalculator(ContactSolver f, PlaneRotationBuilder g)
    {
        (solver, rotationBuilder) = (f, g);
    }

    /// <summary>
    /// Builds a default graph in which the copier, adder and scaler share one Workspace, and the
    /// solver and rotation builder share one Evaluator2.
    /// </summary>
    public GeometryCalculator()
    {
        MeshData d0 = new MeshData();
        Workspace w0 = new Workspace();
        BlockCopier c0 = new BlockCopier(w0);
        BlockAdder a0 = new BlockAdder(w0);
        BlockScaler s0 = new BlockScaler(w0);
        CompositeSetup n0 = new CompositeSetup(w0, c0, a0, s0);
        Evaluator2 e0 = new Evaluator2(d0, n0);

        ContactSolver f0 = new ContactSolver(e0);
        PlaneRotationBuilder g0 = new PlaneRotationBuilder(e0);
        solver = f0;
        rotationBuilder = g0;
    }

    /// <summary>
    /// Incoming values of the ref outputs are ignored; ssmin, ssmax and r are filled by the callees
    /// but never used.
    /// </summary>
    public void ComputeBounds(bool upper, double a1, double a2, double a3, double b1, double b2, double b3,
        ref double csu, ref double snu, ref double csv, ref double snv, ref double csq, ref double snq)
    {
        double ssmin = 0, ssmax = 0, snr = 0, csr = 0, snl = 0, csl = 0, r = 0;
        // a and d are the first and third arguments to ComputeRotation in both forms; the middle
        // one is b for upper and c for lower.
        double a = a1 * b3;
        double d = a3 * b1;

        if (upper)
        {
            double b = a2 * b1 - a1 * b2;
            rotationBuilder.ComputeRotation(a, b, d, ref ssmin, ref ssmax, ref snr, ref csr, ref snl, ref csl);

            // When a cosine dominates in either rotation, the first rotated row is used; otherwise
            // the second row is used and the outputs swap cosine and sine. Example: csl=csr=0.6
            // and snl=snr=0.8 fail both tests, so this returns csu=0.8 and snu=0.6.
            if (Math.Abs(csl) >= Math.Abs(snl) || Math.Abs(csr) >= Math.Abs(snr))
            {
                double ua11r = csl * a1;
                double ua12 = csl * a2 + snl * a3;
                double vb11r = csr * b1;
                double vb12 = csr * b2 + snr * b3;
                // The absolute-value sums bound the rotated entry, so comparing each bound with
                // its row's actual size favours the row with less cancellation.
                double aua12 = Math.Abs(csl) * Math.Abs(a2) + Math.Abs(snl) * Math.Abs(a3);
                double avb12 = Math.Abs(csr) * Math.Abs(b2) + Math.Abs(snr) * Math.Abs(b3);

                // If A's rotated row is all zero, B's row is used; otherwise A's row wins ties.
                if (Math.Abs(ua11r) + Math.Abs(ua12) != 0 &&
                    aua12 / (Math.Abs(ua11r) + Math.Abs(ua12)) <= avb12 / (Math.Abs(vb11r) + Math.Abs(vb12)))
                    solver.GenerateRotation(-ua11r, ua12, ref csq, ref snq, ref r);
                else
                    solver.GenerateRotation(-vb11r, vb12, ref csq, ref snq, ref r);

                csu = csl;
                snu = -snl;
                csv = csr;
                snv = -snr;
                return;
            }

            // The second rows, built from -sin and cos.
            double ua21 = -snl * a1;
            double ua22 = -snl * a2 + csl * a3;
            double vb21 = -snr * b1;
            double vb22 = -snr * b2 + csr * b3;
            double aua22 = Math.Abs(snl) * Math.Abs(a2) + Math.Abs(csl) * Math.Abs(a3);
            double avb22 = Math.Abs(snr) * Math.Abs(b2) + Math.Abs(csr) * Math.Abs(b3);

            if (Math.Abs(ua21) + Math.Abs(ua22) != 0 &&
                aua22 / (Math.Abs(ua21) + Math.Abs(ua22)) <= avb22 / (Math.Abs(vb21) + Math.Abs(vb22)))
                solver.GenerateRotation(-ua21, ua22, ref csq, ref snq, ref r);
            else
                solver.GenerateRotation(-vb21, vb22, ref csq, ref snq, ref r);

            csu = snl;
            snu = csl;
            csv = snr;
            snv = csr;
            return;
        }

        // In the lower form A is rotated with (csr,snr) and B with (csl,snl), the reverse of the
        // upper form.
        double c = a2 * b3 - a3 * b2;
        rotationBuilder.ComputeRotation(a, c, d, ref ssmin, ref ssmax, ref snr, ref csr, ref snl, ref csl);

        // This path uses the second rotated rows, and GenerateRotation receives the diagonal-side
        // entry first.
        if (Math.Abs(csr) >= Math.Abs(snr) || Math.Abs(csl) >= Math.Abs(snl))
        {
            double ua21 = -snr * a1 + csr * a2;
            double ua22r = csr * a3;
            double vb21 = -snl * b1 + csl * b2;
            double vb22r = csl * b3;
            double aua21 = Math.Abs(snr) * Math.Abs(a1) + Math.Abs(csr) * Math.Abs(a2);
            double avb21 = Math.Abs(snl) * Math.Abs(b1) + Math.Abs(csl) * Math.Abs(b2);

            if (Math.Abs(ua21) + Math.Abs(ua22r) != 0 &&
                aua21 / (Math.Abs(ua21) + Math.Abs(ua22r)) <= avb21 / (Math.Abs(vb21) + Math.Abs(vb22r)))
                solver.GenerateRotation(ua22r, ua21, ref csq, ref snq, ref r);
            else
                solver.GenerateRotation(vb22r, vb21, ref csq, ref snq, ref r);

            csu = csr;
            snu = -snr;
            csv = csl;
            snv = -snl;
            return;
        }

        double ua11 = csr * a1 + snr * a2;
        double ua12r = snr * a3;
        double vb11 = csl * b1 + snl * b2;
        double vb12r = snl * b3;
        double aua11 = Math.Abs(csr) * Math.Abs(a1) + Math.Abs(snr) * Math.Abs(a2);
        double avb11 = Math.Abs(csl) * Math.Abs(b1) + Math.Abs(snl) * Math.Abs(b2);

        if (Math.Abs(ua11) + Math.Abs(ua12r) != 0 &&
            aua11 / (Math.Abs(ua11) + Math.Abs(ua12r)) <= avb11 / (Math.Abs(vb11) + Math.Abs(vb12r)))
            solver.GenerateRotation(ua12r, ua11, ref csq, ref snq, ref r);
        else
            solver.GenerateRotation(vb12r, vb11, ref csq, ref snq, ref r);

        // Cosines and sines swap with no sign change, as in the upper second-row path.
        csu = snr;
        snu = csr;
        csv = snl;
        snv = csl;
    }
}
