/*
 * Runs one shifted sweep of a recurrence over the array z, which stores four interleaved values
 * per index from first to last. Each step forms a shifted value d from the previous one and writes
 * updated entries into the slots that pingPong selects. It also tracks the smallest d (dMin) and
 * the smallest entry written by the ratio step (eMin). The last two steps are unrolled, so the
 * final three d values come back as dNm2, dNm1 and dN, with dMin2 and dMin1 as the running minima
 * before them. With ieee false, the sweep stops as soon as a d goes negative.
 */
using System;

internal sealed class BoundaryRecurrence
{
    public BoundaryRecurrence()
    {
    }

    public void UpdateBoundaryRecurrence(int first, int last, ref double[] z, int zOffset, int pingPong, double shift, ref double dMin, ref double dMin1, ref double dMin2, ref double dN, ref double dNm1, ref double dNm2, bool ieee)
    {
        int j4 = 0;
        int zBase;
        double d;
        int j4p2 = 0;
        d = 0d;
        double eMin = 0d;
        double ratio = 0d;
        // zBase makes indexing 1-based: with zOffset 0, z[j4 + zBase] is array element j4 - 1.
        zBase = -1 + zOffset;
        // When last is at most first + 1, z and every ref output are left untouched.
        if (last - first - 1 <= 0)
        {
            return;
        }
        // Starting slot for the given pingPong. dMin1 gets the negated start value as its result
        // until a later step overwrites it.
        j4 = 4 * first + pingPong - 3;
        eMin = z[j4 + 4 + zBase];
        d = z[j4 + zBase] - shift;
        dMin = d;
        dMin1 = -z[j4 + zBase];
        if (ieee)
        {
            // pingPong 0 reads slots j4-1 and j4+1 and writes j4-2 and j4. Any other value reads
            // j4 and j4+2 and writes j4-3 and j4-1.
            if (pingPong == 0)
            {
                j4 = 4 * first;
                // The loop covers groups first to last - 3 in steps of four. For example, first 1
                // and last 5 run j4 = 4 and 8, and the two following groups are handled after the
                // loop.
                for (; j4 <= 4 * (last - 3); j4 += 4)
                {
                    z[j4 - 2 + zBase] = d + z[j4 - 1 + zBase];
                    // The IEEE form computes one ratio and reuses it for both d and the new entry,
                    // with no sign test, so a zero denominator passes through as an infinity or
                    // NaN.
                    ratio = z[j4 + 1 + zBase] / z[j4 - 2 + zBase];
                    d = d * ratio - shift;
                    dMin = Math.Min(dMin, d);
                    z[j4 + zBase] = z[j4 - 1 + zBase] * ratio;
                    eMin = Math.Min(z[j4 + zBase], eMin);
                }
            }
            else
            {
                j4 = 4 * first;
                for (; j4 <= 4 * (last - 3); j4 += 4)
                {
                    z[j4 - 3 + zBase] = d + z[j4 + zBase];
                    ratio = z[j4 + 2 + zBase] / z[j4 - 3 + zBase];
                    d = d * ratio - shift;
                    dMin = Math.Min(dMin, d);
                    z[j4 - 1 + zBase] = z[j4 + zBase] * ratio;
                    eMin = Math.Min(z[j4 - 1 + zBase], eMin);
                }
            }
            dNm2 = d;
            dMin2 = dMin;
            // First unrolled step. For pingPong 0 it uses j4 = 4(last-2) and j4p2 = j4 - 1; for
            // pingPong 1, j4 moves down by one and j4p2 = j4 + 1.
            j4 = 4 * (last - 2) - pingPong;
            j4p2 = j4 + 2 * pingPong - 1;
            z[j4 - 2 + zBase] = dNm2 + z[j4p2 + zBase];
            z[j4 + zBase] = z[j4p2 + 2 + zBase] * (z[j4p2 + zBase] / z[j4 - 2 + zBase]);
            dNm1 = z[j4p2 + 2 + zBase] * (dNm2 / z[j4 - 2 + zBase]) - shift;
            dMin = Math.Min(dMin, dNm1);
            dMin1 = dMin;
            j4 += 4;
            j4p2 = j4 + 2 * pingPong - 1;
            z[j4 - 2 + zBase] = dNm1 + z[j4p2 + zBase];
            z[j4 + zBase] = z[j4p2 + 2 + zBase] * (z[j4p2 + zBase] / z[j4 - 2 + zBase]);
            dN = z[j4p2 + 2 + zBase] * (dNm1 / z[j4 - 2 + zBase]) - shift;
            dMin = Math.Min(dMin, dN);
        }
        else
        {
            if (pingPong == 0)
            {
                j4 = 4 * first;
                for (; j4 <= 4 * (last - 3); j4 += 4)
                {
                    z[j4 - 2 + zBase] = d + z[j4 - 1 + zBase];
                    // A negative d returns before it feeds the next update. dMin already holds
                    // that d, so the caller sees a negative dMin while dN, dNm1, dNm2 and the tail
                    // slots of z are not written.
                    if (d < 0d)
                    {
                        return;
                    }
                    z[j4 + zBase] = z[j4 + 1 + zBase] * (z[j4 - 1 + zBase] / z[j4 - 2 + zBase]);
                    d = z[j4 + 1 + zBase] * (d / z[j4 - 2 + zBase]) - shift;
                    dMin = Math.Min(dMin, d);
                    eMin = Math.Min(eMin, z[j4 + zBase]);
                }
            }
            else
            {
                j4 = 4 * first;
                for (; j4 <= 4 * (last - 3); j4 += 4)
                {
                    z[j4 - 3 + zBase] = d + z[j4 + zBase];
                    if (d < 0d)
                    {
                        return;
                    }
                    z[j4 - 1 + zBase] = z[j4 + 2 + zBase] * (z[j4 + zBase] / z[j4 - 3 + zBase]);
                    d = z[j4 + 2 + zBase] * (d / z[j4 - 3 + zBase]) - shift;
                    dMin = Math.Min(dMin, d);
                    eMin = Math.Min(eMin, z[j4 - 1 + zBase]);
                }
            }
            dNm2 = d;
            dMin2 = dMin;
            j4 = 4 * (last - 2) - pingPong;
            j4p2 = j4 + 2 * pingPong - 1;
            z[j4 - 2 + zBase] = dNm2 + z[j4p2 + zBase];
            // The same negative check guards the two unrolled steps, made after the new sum slot
            // has been written.
            if (dNm2 < 0d)
            {
                return;
            }
            z[j4 + zBase] = z[j4p2 + 2 + zBase] * (z[j4p2 + zBase] / z[j4 - 2 + zBase]);
            dNm1 = z[j4p2 + 2 + zBase] * (dNm2 / z[j4 - 2 + zBase]) - shift;
            dMin = Math.Min(dMin, dNm1);
            dMin1 = dMin;
            j4 += 4;
            j4p2 = j4 + 2 * pingPong - 1;
            z[j4 - 2 + zBase] = dNm1 + z[j4p2 + zBase];
            if (dNm1 < 0d)
            {
                return;
            }
            z[j4 + zBase] = z[j4p2 + 2 + zBase] * (z[j4p2 + zBase] / z[j4 - 2 + zBase]);
            dN = z[j4p2 + 2 + zBase] * (dNm1 / z[j4 - 2 + zBase]) - shift;
            dMin = Math.Min(dMin, dN);
        }
        // Stores the final dN and eMin into z in the slots just past the last group.
        z[j4 + 2 + zBase] = dN;
        z[4 * last - pingPong + zBase] = eMin;
    }
}
