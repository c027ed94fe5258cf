/// <summary>
/// Holds two arrays of blocks, one of ScalarHolder and one of lt, filled with fresh default
/// instances by the constructor and exposed through plain getters and setters.
/// </summary>
internal sealed class BlockSet
{
    private ScalarHolder[] leftBlocks;

    private lt[] rightBlocks;



    public BlockSet(int leftCount, int rightCount, int unusedA, int unusedB)
    {
        // A count of zero or less leaves the matching array null, so callers of the getters must
        // allow for null.
        if (leftCount > 0)
        {
            leftBlocks = new ScalarHolder[leftCount];
            for (int index = 0; index < leftCount; index++)
            {
                leftBlocks[index] = new ScalarHolder();
            }
        }
        if (rightCount > 0)
        {
            rightBlocks = new lt[rightCount];
            for (int index = 0; index < rightCount; index++)
            {
                rightBlocks[index] = new lt();
            }
        }
    }

    public ScalarHolder[] GetLeftBlocks()
    {
        // Getters and setters pass the array reference itself, so changes made through it are seen
        // here.
        return leftBlocks;
    }

    public void SetLeftBlocks(ScalarHolder[] blocks)
    {
        leftBlocks = blocks;
    }

    public lt[] GetRightBlocks()
    {
        return rightBlocks;
    }

    public void SetRightBlocks(lt[] blocks)
    {
        rightBlocks = blocks;
    }
}
