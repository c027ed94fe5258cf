/*
 * For each value in a monotone sequence, computes the gap to its nearest neighbour as a step
 * bound, raised to a floor scaled by the largest magnitude. ComputeStepBounds takes the number of
 * values to use from the kind letter. It checks that the sequence is non-decreasing or
 * non-increasing, and for the two bounded kinds also non-negative at its smallest end. It then
 * fills steps from the gaps, may cap one end step by that value's distance to zero, and raises
 * every step to the floor. Two parameters come from Evaluator2, and argument errors go to the
 * logger.
 */
using System;
using devDept.Meshing;

internal sealed class StepSizeCalculator
{
    private MeshData meshData;
    private Evaluator2 evaluator;
    private ErrorLogger logger;

    public StepSizeCalculator(MeshData data, Evaluator2 eval, ErrorLogger errorLogger)
    {
        meshData = data;
        evaluator = eval;
        logger = errorLogger;
    }

    public StepSizeCalculator()
    {
        MeshData data = new MeshData();
        Workspace workspace = new Workspace();
        ErrorLogger errorLogger = new ErrorLogger();
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, blockScaler);
        Evaluator2 eval = new Evaluator2(data, setup);

        meshData = data;
        evaluator = eval;
        logger = errorLogger;
    }

    /// <summary>
    /// One letter uses count values and the two bounded letters use min(count, limit). info is -1
    /// for an unknown letter, -2 for a negative count, -3 for a negative bounded length, and -4 for
    /// a sequence that fails the monotone check.
    /// </summary>
    public void ComputeStepBounds(string kind, int count, int limit, double[] values, int valuesOffset,
        ref double[] steps, int stepsOffset, ref int info)
    {
        int k, length, valuesBase, stepsBase;
        bool decreasing = false;
        bool increasing = false;
        bool bounded = false;
        bool lowerKind = false;
        bool upperKind = false;
        double previous;
        double current;
        double minStep = 0.0;
        double safeMin, maxMagnitude = 0.0;
        double epsilon;
        safeMin = 0.0;
        length = 0;

        valuesBase = -1 + valuesOffset;
        stepsBase = -1 + stepsOffset;

        kind = kind.Substring(0, 1);
        info = 0;

        bool fullKind = meshData.SameLetter(kind, ResourceStrings.Lookup(1472301226));
        lowerKind = meshData.SameLetter(kind, ResourceStrings.Lookup(1472301057));
        upperKind = meshData.SameLetter(kind, ResourceStrings.Lookup(1472301210));
        bounded = lowerKind || upperKind;

        if (fullKind)
        {
            length = count;
        }
        else if (bounded)
        {
            length = Math.Min(count, limit);
        }

        if (!fullKind && !bounded)
        {
            info = -1;
        }
        else if (count < 0)
        {
            info = -2;
        }
        else if (length < 0)
        {
            info = -3;
        }
        else
        {
            increasing = true;
            decreasing = true;

            // Both flags start true and one pass clears each at its first violation; equal
            // neighbours keep both, so a constant sequence passes as both.
            for (k = 1; k <= length - 1; k++)
            {
                if (increasing)
                {
                    increasing = increasing && values[k + valuesBase] <= values[k + 1 + valuesBase];
                }
                if (decreasing)
                {
                    decreasing = decreasing && values[k + valuesBase] >= values[k + 1 + valuesBase];
                }
            }

            if (bounded && length > 0)
            {
                if (increasing)
                {
                    increasing = increasing && 0.0 <= values[1 + valuesBase];
                }
                if (decreasing)
                {
                    decreasing = decreasing && values[length + valuesBase] >= 0.0;
                }
            }

            if (!(increasing || decreasing))
            {
                info = -4;
            }
        }

        if (info != 0)
        {
            logger.Report(ResourceStrings.Lookup(1472301218), -info);
            return;
        }

        // An empty sequence leaves steps untouched; a single value gets a looked-up parameter as
        // its step.
        if (length == 0)
        {
            return;
        }
        else
        if (length == 1)
        {
            steps[1 + stepsBase] = evaluator.QueryParameter(ResourceStrings.Lookup(1472301233));
        }
        else
        {
            // Inner values take the smaller of the gaps on either side, and each end takes the one
            // gap it has. Example: 1, 3, 4, 8 have gaps 2, 1, 4, giving steps 2, 1, 1, 4.
            previous = Math.Abs(values[2 + valuesBase] - values[1 + valuesBase]);
            steps[1 + stepsBase] = previous;

            for (k = 2; k <= length - 1; k++)
            {
                current = Math.Abs(values[k + 1 + valuesBase] - values[k + valuesBase]);

                steps[k + stepsBase] = Math.Min(previous, current);
                previous = current;
            }
            steps[length + stepsBase] = previous;
        }

        if (bounded)
        {
            // For the lower kind with count above limit, or the upper kind with count below limit,
            // the end holding the smallest value is also capped by that value, its distance to
            // zero. An increasing sequence caps the first step and a decreasing one the last.
            if ((lowerKind && count > limit) || (upperKind && count < limit))
            {
                if (increasing)
                {
                    steps[1 + stepsBase] = Math.Min(steps[1 + stepsBase], values[1 + valuesBase]);
                }
                if (decreasing)
                {
                    steps[length + stepsBase] = Math.Min(steps[length + stepsBase], values[length + valuesBase]);
                }
            }
        }

        epsilon = evaluator.QueryParameter(ResourceStrings.Lookup(1472301226));
        safeMin = evaluator.QueryParameter(ResourceStrings.Lookup(1472301257));

        // Because the values are monotone, the largest magnitude is at one of the two ends. When
        // both ends are zero the floor is epsilon. Otherwise it is the larger of epsilon times
        // that magnitude and safeMin; with epsilon 0.001 and ends -2 and 5 it is at least 0.005.
        maxMagnitude = Math.Max(Math.Abs(values[1 + valuesBase]), Math.Abs(values[length + valuesBase]));
        if (maxMagnitude == 0.0)
        {
            minStep = epsilon;
        }
        else
        {
            minStep = Math.Max(epsilon * maxMagnitude, safeMin);
        }
        for (k = 1; k <= length; k++)
        {
            steps[k + stepsBase] = Math.Max(steps[k + stepsBase], minStep);
        }
    }
}
