/// <summary>
/// Stores one point set, with either 2 or 3 rows, and answers index queries on it through
/// CubeSearch. BuildMeshIndex validates the points and indices, puts the points in the slot that
/// matches their row count, runs bau on a new CubeSearch and then calls CountWithinMesh. Each query
/// method builds a new CubeSearch from the stored points. So until BuildMeshIndex succeeds, queries
/// return only their defaults, 0 and uint.MaxValue.
/// </summary>
internal sealed class MeshIndexer
{
    private devDept.Meshing.dense2D planarPoints;
    private devDept.Meshing.dense2D spatialPoints;


    public MeshIndexer()
    {
        planarPoints = null;
        spatialPoints = null;
    }


    public void ResetMeshes()
    {
        planarPoints = null;
        spatialPoints = null;
    }


    public int BuildMeshIndex(devDept.Meshing.dense2D points, devDept.Meshing.dense1D_uint indices)
    {
        uint columnCount = points.cols();
        int result = 0;
        // Return codes: -1 for a row count other than 2 or 3, -2 when MeshChecks.bwg rejects the
        // indices against the column count, and 0 otherwise.
        if (points.rows() != 2 && points.rows() != 3)
        {
            return -1;
        }
        if (!MeshChecks.bwg(indices, columnCount))
        {
            return -2;
        }
        // Clears both point sets before building, so only the set built below stays stored.
        ResetMeshes();
        if (points.rows() == 2)
        {
            planarPoints = points;
            CubeSearch planarTracker = new CubeSearch(points, 2);
            planarTracker.bau(indices.size());
        }
        else if (points.rows() == 3)
        {
            spatialPoints = points;
            CubeSearch spatialTracker = new CubeSearch(points, 3);
            spatialTracker.bau(indices.size());
        }
        // result stays 0 after its initialisation, so every build that gets this far runs
        // CountWithinMesh, and its count is not returned.
        if (result == 0)
        {
            CountWithinMesh(indices);
        }
        return result;
    }


    public uint CountWithinMesh(devDept.Meshing.dense1D_uint indices)
    {
        var tracker = new ConvergenceTracker(1);
        var sorted = new devDept.Meshing.dense1D_uint();
        uint count = 0;
        sorted.copy(indices);
        MeshChecks.bwg(sorted, tracker);
        // The planar slot is tried first; after a build at most one slot is non-null.
        if (planarPoints != null)
        {
            CubeSearch planarTracker = new CubeSearch(planarPoints, 2);
            count = planarTracker.bau(sorted.begin(), sorted.end(), sorted);
        }
        else if (spatialPoints != null)
        {
            CubeSearch spatialTracker = new CubeSearch(spatialPoints, 3);
            count = spatialTracker.bau(sorted.begin(), sorted.end(), sorted);
        }
        return count;
    }


    public uint FindMeshIndex(uint index)
    {
        // uint.MaxValue is returned when no point set is stored.
        uint result = uint.MaxValue;
        if (planarPoints != null)
        {
            CubeSearch planarTracker = new CubeSearch(planarPoints, 2);
            result = planarTracker.dij(index);
        }
        else if (spatialPoints != null)
        {
            CubeSearch spatialTracker = new CubeSearch(spatialPoints, 3);
            result = spatialTracker.dij(index);
        }
        return result;
    }
}
