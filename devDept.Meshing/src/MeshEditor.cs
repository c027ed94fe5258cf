/*
 * Stores a tetrahedral mesh as parallel arrays and keeps them in step as nodes and elements are
 * added, overwritten, removed and compacted. Node-indexed arrays are Points columns, Metrics and
 * Ancestors, where an ancestor is one element that uses the node, or uint.MaxValue when the node
 * is inactive. Element-indexed arrays are Connectivity with four node indices per column,
 * Neighbors with four element indices per column, Colors, ShapeQualities and TouchedFlags. Appends
 * roll back every array already grown when a later one fails, and removals only release a column
 * and recolor it -2 until CompactVertices or RemoveElementsAt squeeze out the gaps. The cavity
 * methods replace a group of elements, pair faces through PairingMap to rebuild Neighbors, and
 * finish by reassigning ancestors, which the ball and shell searches then use as starting
 * elements.
 */
using System;
using devDept.Meshing;

internal class MeshEditor
{
    /// <summary>
    /// Columns are nodes and rows hold the REFERENCE_DIM coordinates; Points.cols() is the length
    /// that Ancestors and Metrics must match, as HasConsistentSizes and VerifyAncestry check.
    /// </summary>
    public Geometry Points; // < \brief set of (active) nodes
    /// <summary>
    /// Built over Points; AllocateIds adds to it the nodes that are inactive and have a positive
    /// metric, and ResetMesh hard-resets it.
    /// </summary>
    public CubeSearch IdPool;
    /// <summary>
    /// Scratch node set handed to the CavityOps edge searches in ResolveEdgeAncestor and
    /// CollectEdgeCavity, so those calls need not build their own.
    /// </summary>
    public readonly TetraNodeSet Workspace = new TetraNodeSet();
    /// <summary>
    /// The mark set that IsMarked, IsFacetMarked, IsEdgeMarked and VerifyBoundaryFaces consult;
    /// MarkDataType fills it from input data and ExportWithStatistics reports its output counts.
    /// </summary>
    public FaceCollector ActiveMarks = new FaceCollector(new TetraNodeSet(), true);
    /// <summary>
    /// Reset together with ActiveMarks in ResetMesh; no other method of this class reads it.
    /// </summary>
    public FaceCollector InactiveMarks = new FaceCollector(new TetraNodeSet(), false);
    /// <summary>
    /// Entry (row r, column e) is the r-th node of element e; a column released by RemoveElement
    /// keeps its index reserved until RemoveElementsAt compacts the columns.
    /// </summary>
    public SparseColumnMatrix Connectivity = new SparseColumnMatrix((uint)TetraNodeSet.ElementCounts.NBR_BOUNDARIES); // < \brief Local Connectivity Matrix
    /// <summary>
    /// Entry (face f, element e) is the element on the other side of face f, or uint.MaxValue for
    /// an open face; AddElementFrom* starts every column as four uint.MaxValue values.
    /// </summary>
    public SparseColumnMatrix Neighbors = new SparseColumnMatrix((uint)TetraNodeSet.ElementCounts.NBR_BOUNDARIES); // < \brief Neighbors.
    /// <summary>
    /// One entry per node: an element index containing that node, or uint.MaxValue when the node is
    /// inactive; IsVertexActive, the ball and shell searches and AllocateIds all read it.
    /// </summary>
    public dense1D_uint Ancestors = new dense1D_uint(); //!< \brief Ancestor information.
    /// <summary>
    /// Per element: 0 and up is a subdomain, -1 (GetUnassignedColor) is not yet assigned, -2
    /// (GetExcludedColor) marks an element removed by RemoveElement.
    /// </summary>
    public dense1D_int Colors = new dense1D_int(); // < \brief Tetra color.
    /// <summary>
    /// Per-node values read and written as Complex; IsVertexFlagged and AllocateIds test their sign
    /// through IsPositiveAt.
    /// </summary>
    public ElementSet Metrics = new ElementSet(); // < \brief List of metrics of length size_nod().
    /// <summary>
    /// Per-element stored qualities; ComputeMinQuality rebuilds the whole array, UpdateQuality and
    /// SetElement write single entries, and ComputeQualityBounds ignores entries equal to
    /// double.MinValue.
    /// </summary>
    public dense1D ShapeQualities = new dense1D(); // < \brief Shape quality of list of tetra of length size_nef().
    public QualityEvaluator Evaluator = new QualityEvaluator(); // < \brief Quality evaluator.
    /// <summary>
    /// Per-element stamp: Touch writes the current stamp when an element is created or overwritten,
    /// RemoveElement writes uint.MaxValue, and KeepLiveElements uses that value to drop removed
    /// elements.
    /// </summary>
    public IndexList TouchedFlags = new IndexList();
    /// <summary>
    /// Grown to cover every node and element index as they are appended and passed to the CavityOps
    /// ball and shell searches together with ScratchIndexA.
    /// </summary>
    public CapacityTracker Capacity = new CapacityTracker();
    public dense1D_uint ScratchIndexA = new dense1D_uint(); // < \brief Aux. variable to avoid memory allocations each call.
    public dense1D_uint ScratchIndexB = new dense1D_uint(); // < \brief Aux. variable to avoid memory allocations each call.
    public dense1D_uint ScratchIndexC = new dense1D_uint(); // < \brief Aux. variable to avoid memory allocations each call.
    /// <summary>
    /// Face-pairing buffer shared by TryReplaceElements and TryReplaceElementsWith; each call
    /// refills it before pairing, so it carries no state between calls that the results depend on.
    /// </summary>
    public CavityBuffer PairingMap = new CavityBuffer(new dense2D_uint(), new TetraNodeSet(), new Triangle(uint.MaxValue), 16);
    public dense2D_uint ScratchMatrixA = new dense2D_uint(); // < \brief Aux. variable to avoid memory allocations each call.
    public dense2D_uint ScratchMatrixB = new dense2D_uint(); // < \brief Aux. variable to avoid memory allocations each call.
    public dense1D ScratchValues = new dense1D(); // < \brief Aux. variable to avoid memory allocations each call.

    /// <summary>
    /// Builds Points and the IdPool over them; of the parameters only metrics and evaluator are
    /// kept, replacing the defaults created in the field initialisers, so the editor works on the
    /// caller's objects.
    /// </summary>
    public MeshEditor(SegmentMath segments, MeshConfig config, QualityEvaluator evaluator, ElementSet metrics, MeshRefiner2 refiner, RefinementOptions options, ConvexHullTool.ConvexHullOptions progress)
    {
        Points = new Geometry((uint)TetraElementBase.ReferenceDimensions.REFERENCE_DIM);
        IdPool = new CubeSearch(Points, (uint)TetraElementBase.ReferenceDimensions.REFERENCE_DIM);
        // The three scratch index lists get 128 entries up front, and ResetMesh repeats this after
        // clearing them.
        ScratchIndexA.reserve(128, 1);
        ScratchIndexB.reserve(128, 1);
        ScratchIndexC.reserve(128, 1);
        Metrics = metrics;
        Evaluator = evaluator;
    }

    /// <summary>
    /// Same setup as the other constructor, but Metrics and Evaluator stay the freshly created
    /// defaults.
    /// </summary>
    public MeshEditor()
    {
        Points = new Geometry((uint)TetraElementBase.ReferenceDimensions.REFERENCE_DIM);
        IdPool = new CubeSearch(Points, (uint)TetraElementBase.ReferenceDimensions.REFERENCE_DIM);
        ScratchIndexA.reserve(128, 1);
        ScratchIndexB.reserve(128, 1);
        ScratchIndexC.reserve(128, 1);
    }

    /// <summary>
    /// Tetrahedra in three dimensions with four nodes and four faces each; loops over faces use
    /// NBR_NODES and NBR_BOUNDARIES interchangeably, which holds because both are 4.
    /// </summary>
    public enum MeshLimits : int
    {
        Dimension = 3,
        NBR_NODES = 4,
        NBR_BOUNDARIES = 4
    }

    /// <summary>
    /// Color tests in this class keep an element as colored only when its value is above -2 and not
    /// -1, so only subdomains 0 and up pass.
    /// </summary>
    public static int GetExcludedColor() //!< Constant index for tetras being removed.
    {
        return -2;
    }

    public static int GetUnassignedColor() //!< Constant index for color not initialized.
    {
        return -1;
    }

    /// <summary>
    /// ActiveSet view over Colors used for quality bounds, element iteration, histograms and
    /// VerifyStoredQualities; it keeps a reference to the array, so later recoloring is seen
    /// without rebuilding the filter.
    /// </summary>
    internal sealed class ColorFilter : ActiveSet
    {
        private readonly dense1D_int colors;

        public ColorFilter(dense1D_int colors)
        {
            this.colors = colors;
        }

        /// <summary>Lets through the elements of a subdomain: colours 0 and up.</summary>
        public override bool IsIndexAllowed(uint index)
        {
            // Example: with Colors {0, -1, -2, 3}, indices 0 and 3 pass, 1 and 2 fail, and index 4
            // fails on the size test before getAt is reached.
            return index < colors.size() && colors.getAt(index) > GetExcludedColor() && colors.getAt(index) != -1;
        }
    }

    /// <summary>
    /// dense1D_uint that also carries a running stamp; a caller can compare a slot with Stamp() to
    /// tell whether that element was touched after the last NextStamp.
    /// </summary>
    internal sealed class IndexList : dense1D_uint //!< Extend the functionality for dense1D_uint.
    {
        private uint count;

        public IndexList()
        {
            count = 0;
        }

        /// <summary>The current stamp.</summary>
        public uint Stamp()
        {
            return count;
        }

        public void SetStamp(uint stamp)
        {
            count = stamp;
        }

        /// <summary>Moves on to a new stamp and returns it.</summary>
        public uint NextStamp()
        {
            return ++count;
        }

        /// <summary>Stamps the element with the current stamp.</summary>
        public void Touch(uint element)
        {
            // Writing past the end first grows the list to element + 1 with uint.MaxValue as fill;
            // e.g. size 3 and Touch(5) gives slots 3 and 4 the same value RemoveElement stores, so
            // they read as untouched.
            if (element >= size())
            {
                resize(element + 1u, uint.MaxValue);
            }
            insert(element, count);
        }
    }

    public FaceCollector GetActiveMarks()
    {
        return ActiveMarks;
    }

    public FaceCollector GetInactiveMarks()
    {
        return InactiveMarks;
    }

    public Geometry GetPoints()
    {
        return Points;
    }

    public SparseColumnMatrix GetConnectivity()
    {
        return Connectivity;
    }

    public ElementSet GetMetrics()
    {
        return Metrics;
    }

    public dense1D_int GetColors()
    {
        return Colors;
    }

    public IndexList GetTouchedFlags()
    {
        return TouchedFlags;
    }

    /// <summary>
    /// Clears marks, all mesh arrays, the IdPool and the scratch buffers, then re-reserves the
    /// scratch lists as the constructors do, so the editor can take a new mesh.
    /// </summary>
    public void ResetMesh() // < Clear all auxiliar structures.
    {
        ActiveMarks.ResetState();
        InactiveMarks.ResetState();
        
        ClearStorage();
        IdPool.HardReset();
        ScratchIndexA.clear_hard();
        ScratchIndexB.clear_hard();
        ScratchIndexC.clear_hard();
        ScratchMatrixA.clear_hard();
        ScratchMatrixB.clear_hard();
        ScratchValues.clear_hard();
        
        ScratchIndexA.reserve(128, 1);
        ScratchIndexB.reserve(128, 1);
        ScratchIndexC.reserve(128, 1);
    }

    /// <summary>
    /// Empties every node and element array in one go so their lengths stay equal; marks, IdPool
    /// and scratch buffers are left as they are.
    /// </summary>
    public void ClearStorage() // < Clear all tetramesh structures.
    {
        Capacity.Clear();
        
        TouchedFlags.clear_hard();
        ShapeQualities.clear_hard();
        Colors.clear_hard();
        Neighbors.clear_hard();
        Connectivity.clear_hard();
        Ancestors.clear_hard();
        Metrics.clear_hard();
        Points.clear_hard();
    }

    /// <summary>
    /// Node arrays are reserved for nodes and element arrays for elements; &amp;&amp; stops at the
    /// first failed reserve, so on false earlier arrays may already be larger while later ones are
    /// not. Capacity gets the larger count, e.g. nodes 100 and elements 500 reserve 500.
    /// </summary>
    public bool ReserveCapacity(uint nodes, uint elements) // < Expand structures
    {
        return Points.ReserveRows(nodes) &&
               Metrics.reserve(nodes, 1) &&
               Ancestors.reserve(nodes, 1) &&
               Connectivity.EnsureColumn(elements) &&
                Neighbors.EnsureColumn(elements) &&
                Colors.reserve(elements, 1) &&
                ShapeQualities.reserve(elements, 1) &&
                TouchedFlags.reserve(elements, 1) &&
                Capacity.Reserve(Math.Max(nodes, elements));
    }

    /// <summary>
    /// Loads marks from the input data and then records its input counts in ActiveMarks; the mark
    /// queries further down read the result.
    /// </summary>
    public void MarkDataType(devDept.Meshing.Tetramesh.data_type data, bool flag)
    {
        ActiveMarks.LoadFromTetramesh(data, flag);
        ActiveMarks.SaveInputCounts(data);
    }

    // tetramesh stats.
    public uint GetVertexCount() //!< Total number of current nodes.
    {
        // Counts every column, inactive ones included; IsVertexActive tells which of them are
        // live.
        return Points.cols();
    }

    /// <summary>
    /// Column capacity already allocated in Points, which can exceed GetVertexCount.
    /// </summary>
    public uint GetVertexCapacity() // < Maximum number of nodes currently in memory.
    {
        return Points.cols_capacity();
    }

    // < Insert a new node with the given metric
    public uint AddVertex(double[] position, Complex metric)
    {
        // The size is read before appending because AppendColumn can return an index below it, a
        // column being reused; then the existing Ancestors and Metrics slots are overwritten
        // instead of appended. The node starts inactive with ancestor uint.MaxValue until an
        // element claims it.
        uint count = Ancestors.size();
        uint index = Points.AppendColumn(position);
        uint invalid = uint.MaxValue;
        if (index != uint.MaxValue)
        {
            if (index < count)
            {
                Ancestors.insert(index, invalid);
                Metrics.SetAt(index, (double)metric);
            }
            else if (!Ancestors.push_back(invalid) || !Metrics.push_back((double)metric))
            {
                Ancestors.resize(count);
                Metrics.Initialize(count);
                Points.DeleteColumn(index);
                index = invalid;
            }
            else if (Capacity.Size() <= index)
            {
                Capacity.Extend(index + 1 - Capacity.Size());
            }
        }
        return index;
    } // AddVertex

    /// <summary>
    /// Reserves room for existing plus incoming columns and adds each column of positions through
    /// AddVertex; the return value reports only whether those reservations succeeded.
    /// </summary>
    public bool AppendVertexMatrix(dense2D positions)
    {
        bool ok;
        Complex metric;
        uint index;
        ElementSet metrics = new ElementSet();

        uint count = positions.cols();
        index = count + Points.cols();
        ok = Points.ReserveRows(index) && Ancestors.reserve(index, 1) && Metrics.reserve(index, 1);
        metric = new Complex();
        if (ok)
        {
            for (index = 0; index < metrics.size(); index++)
            {
                metrics.ReadAt(index, metric);
                // Each position is copied as three values starting at the column's storage offset.
                double[] position = ArrayFactory.CreateColumnVector(positions.data_col(index), positions, 3);
                this.AddVertex(position, metric);
            }
            // Columns not covered by the local metric set are added with a zero metric.
            metric = metric.Set(0d);
            for (; index < count; index++)
            {
                double[] position = ArrayFactory.CreateColumnVector(positions.data_col(index), positions, 3);
                this.AddVertex(position, metric);
            }
        }
        return ok;
    }
    
    /// <summary>
    /// The k-th node added is column order[k] of positions, with metric metrics[order[k]] when that
    /// index is in range and zero otherwise; e.g. order {2, 0, 1} adds column 2 first. The return
    /// value reports only the reservations.
    /// </summary>
    public bool InsertVerticesAt(dense2D positions, ElementSet metrics, dense1D_uint order)
    {
        uint pos, source, total;
        Complex metric;
        uint k;
        double[] position;

        uint count = positions.cols();
        total = count + Points.cols();
        bool ok = Points.ReserveRows(total) && Ancestors.reserve(total, 1) && Metrics.reserve(total, 1);
        metric = new Complex();
        uint dim = (uint)TetraElementBase.ReferenceDimensions.REFERENCE_DIM;
        if (ok)
        {
            pos = order.begin();
            for (k = 0; k < count; k++)
            {
                source = order.getAt(pos);
                if (source < metrics.size())
                {
                    source = order.getAt(pos);
                    metrics.ReadAt(source, metric);
                }
                else
                {
                    metric = new Complex(0d);
                }
                source = order.getAt(pos);
                position = new double[(int)dim];
                // Copies REFERENCE_DIM coordinates from the chosen column into a fresh array
                // before handing it to AddVertex.
                VectorKernels.copy_n(positions.data_col(source), positions, 0, position, (uint)position.Length);
                this.AddVertex(position, metric);
                pos++;
            }
        }
        return ok;
    } // InsertVerticesAt

    /// <summary>
    /// Only the ancestor entry changes; coordinates and metric stay, so DuplicateVertex or
    /// WriteVertex still see the old values.
    /// </summary>
    public void ClearAncestor(uint node)//!< Removing one node.
    {
        Ancestors.insert(node, uint.MaxValue);
    }

    /// <summary>
    /// Deactivates each node referenced in entries first up to last, skipping uint.MaxValue
    /// entries; TryReplaceElements calls it on an element's four node entries before overwriting
    /// them, and AssignAncestorsRange later reactivates the nodes the new elements use.
    /// </summary>
    public void ResetAncestorsFromRange(uint first, uint last, dense2D_uint connectivity) //!< Removing a set of nodes referenced in a connectivity matrix.
    {
        uint invalid = uint.MaxValue;
        for (; first != last; first++)
        {
            if (connectivity.getAt(first) != invalid)
            {
                uint node = connectivity.getAt(first);
                Ancestors.insert(node, invalid);
            }
        }
    }

    /// <summary>
    /// Deactivates the node, deletes its column and zeroes its metric, so IsVertexFlagged reports
    /// it with neither flag.
    /// </summary>
    public void RemoveVertex(uint node) //!< Hard removing one node.
    {
        this.ClearAncestor(node);
        Points.DeleteColumn(node);
        Metrics.SetAt(node, (double)new Complex(0d));
    }
    
    /// <summary>
    /// Applies RemoveVertex to nodes[first] up to but not including nodes[last].
    /// </summary>
    public void RemoveVertexRange(uint first, uint last, dense1D_uint nodes) //!< Hard removing a set of nodes referenced in a connectivity matrix.
    {
        for (; first != last; first++)
        {
            uint node = nodes.getAt(first);
            this.RemoveVertex(node);
        }
    }

    //
    // Access to a node
    //
    public uint DuplicateVertex(uint node)
    {
        // The copy takes the node's coordinates and metric and is appended through AddVertex, so
        // it starts inactive and the result is uint.MaxValue if the append fails.
        double[] position = ArrayFactory.CreateColumnVector(Points.data_col(node), Points, (uint)TetraElementBase.ReferenceDimensions.REFERENCE_DIM);
        Complex metric = new Complex();
        Metrics.ReadAt(node, metric);
        return this.AddVertex(position, metric);
    }

    public double[] GetVertexCoordinates(uint node)
    {
        return ArrayFactory.CreateColumnVector(Points.data_col(node), Points, (uint)TetraElementBase.ReferenceDimensions.REFERENCE_DIM);
    }

    /// <summary>
    /// Copies exactly Dimension (3) coordinates into target from index 0, so target must hold at
    /// least three values.
    /// </summary>
    public void CopyVertexTo(uint node, double[] target) //!< Copying a node's position.
    {
        ArrayAlgorithms.CopyOyRangeToArray(Points.data_col(node), Points.data_col(node) + (uint)MeshLimits.Dimension, Points, 0, target);
    }
    
    /// <summary>
    /// Writes the first three values of position into the node's column; Metrics and Ancestors are
    /// unchanged.
    /// </summary>
    public void WriteVertex(uint node, double[] position) //!< Giving a node's position.
    {
        ArrayAlgorithms.CopyArrayRangeToOy(0, (uint)MeshLimits.Dimension, position, Points.data_col(node), Points);
    }

    public void SetMetric(uint node, Complex metric) //!< Giving a node's metric.
    {
        Metrics.ReadAt(node, metric);
    }
    
    public void GetMetric(uint node, Complex metric) //!< Reading a node's metric.
    {
        Metrics.ReadAt(node, metric);
    }

    public void SetMetricValue(uint node, Complex metric) //!< Giving a node's metric.
    {
        // Stores the metric converted to double at the node's slot.
        Metrics.SetAt(node, (double)metric);
    }

    public bool IsVertexActive(uint node) //!< Is the node ith valid.
    {
        uint ancestor = Ancestors.getAt(node);
        // A node counts as active when it lies within Ancestors and has an ancestor element;
        // ClearAncestor, RemoveVertex and the rebuild methods change that.
        return node < Ancestors.size() && ancestor != uint.MaxValue;
    }

    public bool IsVertexFlagged(uint node, bool flag) //!< Is the node ith valid and infinitary on true or finitary on false.
    {
        // Example: flag true selects active nodes whose metric is positive, flag false active
        // nodes whose metric is not positive; an inactive node fails both.
        return IsVertexActive(node) && Metrics.IsPositiveAt(node) == flag;
    }

    public void CollectActiveVertices(dense1D_uint nodes)
    {
        // Appends, without clearing nodes first, every active node index in ascending order.
        for (uint count = Points.cols(), node = 0; node < count; node++)
        {
            if (IsVertexActive(node))
            {
                uint value = node;
                nodes.push_back(value);
            }
        }
    }

    public void CollectFlaggedVertices(bool flag, uint found, ref dense1D_uint nodes)
    {
        // Appends the matching node indices in ascending order without clearing nodes first.
        for (uint count = Points.cols(), node = 0; node < count; node++)
        {
            if (this.IsVertexFlagged(node, flag))
            {
                uint value = node;
                nodes.push_back(value);
                found++;
            }
        }
    }

    //
    // Managing ancestors
    //
    public uint CompactByFlag(uint first, uint last, dense1D_uint nodes, bool flag)
    {
        // In-place filter of nodes[first, last): kept entries move to the front in their old order
        // and the new end is returned, entries past it left untouched. Example: {4, 7, 9} with 7
        // failing becomes {4, 9, 9} and first + 2 is returned.
        uint write = first;
        while (first < last)
        {
            uint node = nodes.getAt(first);
            first++;
            if (this.IsVertexFlagged(node, flag))
            {
                uint value = node;
                nodes.insert(write, value);
                write++;
            }
        }
        return write;
    }

    public void FilterValidVertices(dense1D_uint nodes) //!< \brief Removing from set all invalid nodes.
    {
        // Keeps, in order, the nodes whose ancestor element is colored 0 or up, then shrinks the
        // list; e.g. nodes {3, 8} where 8's ancestor is colored -1 leave {3}.
        uint write, read, node, ancestor;
        uint end = nodes.end();
        write = nodes.begin();
        read = write;
        while (read < end)
        {
            node = nodes.getAt(read);
            read++;
            ancestor = Ancestors.getAt(node);
            if (ancestor != uint.MaxValue && IsElementColored(ancestor))
            {
                uint value = node;
                nodes.insert(write, value);
                write++;
            }
        }
        nodes.resize(write - nodes.begin());
    }

    //
    // This function is prepared for TetraColor invalid tetras.
    //
    public static void BuildColoredNodeIndex(SparseColumnMatrix connectivity, dense1D_int colors, dense1D_uint ancestors) //!< Extract the nodes in valid tetras.
    {
        // For each element colored 0 or up, writes that element as ancestor of each of its nodes;
        // later elements overwrite earlier ones, so a shared node ends with its highest-index
        // colored element. Nodes of other elements are not reset here.
        uint offset, element, local;
        uint colorPos = colors.begin();
        offset = connectivity.begin();
        int color;

        uint count = connectivity.cols();
        uint boundaryCount;
        uint nodes = (uint)MeshLimits.NBR_NODES;

        element = 0;
        while (element < count)
        {
            color = colors.getAt(colorPos);
            if (color > MeshEditor.GetExcludedColor() && color != -1)
            {
                for (boundaryCount = TetraNodeSet.BoundaryCountFor(offset), local = 0; local < boundaryCount; local++)
                {
                    uint node = connectivity.getAt(offset + local);
                    uint owner = element;
                    ancestors.insert(node, owner);
                }
            }
            element++;
            colorPos++;
            // Offsets advance by four per element from the start of the storage, so element e's
            // nodes are read at begin + 4e.
            offset += nodes;
        }
    }

    public void RebuildVertexAncestry() //!< Extract the nodes in valid tetras.
    {
        // Applies BuildColoredNodeIndex to this mesh's own Connectivity, Colors and Ancestors.
        MeshEditor.BuildColoredNodeIndex(Connectivity, Colors, Ancestors);
    }

    //
    // This function is prepared for TetraColor invalid tetras.
    //
    public void RebuildAncestors() //!< Two steps method to delete from mesh all nodes but the referenced in valid tetras.
    {
        // The first pass gives ancestors from every element not colored -2, including unassigned
        // ones; RebuildVertexAncestry then overwrites them with colored elements, so a node
        // touching any colored element ends pointing at one, while a node only in unassigned
        // elements keeps one of those.
        uint offset, element, local;
        uint colorPos = Colors.begin();
        offset = Connectivity.begin();
        uint count = Connectivity.cols();
        uint nodeCount = Points.cols();
        uint boundaryCount;
        const uint nodes = (uint)MeshLimits.NBR_NODES;
        Ancestors.clear();
        // Clearing and refilling with uint.MaxValue sizes Ancestors to Points.cols() and leaves
        // every node not found in a kept element inactive.
        Ancestors.resize(nodeCount, uint.MaxValue);

        element = 0;
        while (element < count)
        {
            if (Colors.getAt(colorPos) != GetExcludedColor())
            {
                for (boundaryCount = TetraNodeSet.BoundaryCountFor(offset), local = 0; local < boundaryCount; local++)
                {
                    uint node = Connectivity.getAt(offset + local);
                    uint owner = element;
                    Ancestors.insert(node, owner);
                }
            }
            element++;
            colorPos++;
            offset += nodes;
        }
        RebuildVertexAncestry();
    }

    public void AssignAncestorsOf(uint element)
    {
        // Makes element the ancestor of each of its nodes, which also activates them; the node
        // count comes from TetraNodeSet.BoundaryCountFor on the element's offset.
        uint offset = GetElementOffset(element);
        uint count = TetraNodeSet.BoundaryCountFor(offset);
        uint local = 0;
        while (local < count)
        {
            uint node = Connectivity.getAt(offset);
            uint owner = element;
            Ancestors.insert(node, owner);
            local++;
            offset++;
        }
    }
    
    public void AssignAncestorsRange(uint first, uint last, dense1D_uint elements)
    {
        // Calls AssignAncestorsOf for elements[first] up to but not including elements[last].
        while (first != last)
        {
            uint element = elements.getAt(first);
            first++;
            AssignAncestorsOf(element);
        }
    }

    //
    // Mesh stats.
    //
    public uint GetElementCount()
    {
        // Includes released columns; GetUsedElementCount counts only active ones.
        return Connectivity.cols();
    }

    public uint GetElementCapacity()
    {
        return Connectivity.cols_capacity();
    }

    //
    // Operations of tetras
    //
    public void SetElement(uint column, dense2D_uint source, uint element, double quality)
    {
        // Overwrites element's four nodes from source starting at column, stores quality and
        // touches the element; Neighbors and Ancestors are not changed, so callers such as
        // TryReplaceElements set them afterwards.
        VectorKernels.copy_n(column, source, Connectivity.data_col(element), Connectivity, (uint)MeshEditor.MeshLimits.NBR_NODES);
        double value = quality;
        ShapeQualities.insert(element, value);
        TouchedFlags.Touch(element);
    }

    public uint AddElementFromNodes(uint start, uint[] nodes, int color, double quality)
    {
        uint element;
        uint invalid = uint.MaxValue;
        // Indexing nodes[start] up front throws before any column is added if start is outside the
        // array.
        _ = nodes[start];
        uint count;
        uint[] neighbors;
        uint[] column = ArrayFactory2.CloneArrayFrom(start, nodes);
        // Appends a node column, then a neighbor column of four uint.MaxValue, then color and
        // quality; each failure releases what was already added, so the element arrays keep equal
        // lengths and uint.MaxValue is returned. The new element has no neighbors and no node gets
        // it as ancestor here.
        element = Connectivity.AddColumn(column);
        if (element != invalid)
        {
            neighbors = new uint[4];
            ArrayFactory2.FillArray(neighbors, invalid);
            if (Neighbors.AddColumn(neighbors) == invalid)
            {
                Connectivity.ReleaseColumn(element);
                element = invalid;
            }
        }
        if (element != invalid)
        {
            count = Colors.size();
            // An index below Colors.size() is a reused column, so color and quality overwrite that
            // slot instead of being appended.
            if (element < count)
            {
                int colorValue = color;
                Colors.insert(element, colorValue);
                double qualityValue = quality;
                ShapeQualities.insert(element, qualityValue);
            }
            else
            {
                int colorValue = color;
                double qualityValue = quality;
                // If either append fails, both arrays are cut back to the old size and both
                // columns released before reporting uint.MaxValue.
                if (!Colors.push_back(colorValue) || !ShapeQualities.push_back(qualityValue))
                {
                    Colors.resize(count);
                    ShapeQualities.resize(count);
                    Connectivity.ReleaseColumn(element);
                    Neighbors.ReleaseColumn(element);
                    element = invalid;
                }
                else if (Capacity.Size() <= element)
                {
                    Capacity.Extend(element + 1 - Capacity.Size());
                }
            }
        }
        if (element != invalid)
        {
            TouchedFlags.Touch(element);
        }
        return element;
    }

    /// <summary>
    /// Same steps and rollback as AddElementFromNodes, but the four node indices are read from a
    /// dense1D_uint starting at start.
    /// </summary>
    public uint AddElementFromList(uint start, dense1D_uint nodes, int color, double quality)
    {
        uint element;
        uint invalid = uint.MaxValue;
        nodes.getAt(start);
        uint count;
        uint[] neighbors;
        uint[] column = ArrayFactory2.ExtractArray(start, nodes, 4);
        element = Connectivity.AddColumn(column);
        if (element != invalid)
        {
            neighbors = new uint[4];
            ArrayFactory2.FillArray(neighbors, invalid);
            if (Neighbors.AddColumn(neighbors) == invalid)
            {
                Connectivity.ReleaseColumn(element);
                element = invalid;
            }
        }
        if (element != invalid)
        {
            count = Colors.size();
            if (element < count)
            {
                int colorValue = color;
                Colors.insert(element, colorValue);
                double qualityValue = quality;
                ShapeQualities.insert(element, qualityValue);
            }
            else
            {
                int colorValue = color;
                double qualityValue = quality;
                if (!Colors.push_back(colorValue) || !ShapeQualities.push_back(qualityValue))
                {
                    Colors.resize(count);
                    ShapeQualities.resize(count);
                    Connectivity.ReleaseColumn(element);
                    Neighbors.ReleaseColumn(element);
                    element = invalid;
                }
                else if (Capacity.Size() <= element)
                {
                    Capacity.Extend(element + 1 - Capacity.Size());
                }
            }
        }
        if (element != invalid)
        {
            TouchedFlags.Touch(element);
        }
        return element;
    }

    /// <summary>
    /// Same steps and rollback as AddElementFromNodes, with the four node indices read from a
    /// dense2D_uint starting at the storage offset start, such as a data_col value; AddElementBlock
    /// and both cavity replacements use it.
    /// </summary>
    public uint AddElementFromMatrix(uint start, dense2D_uint nodes, int color, double quality)
    {
        uint element;
        uint invalid = uint.MaxValue;
        nodes.getAt(start);
        uint count;
        uint[] neighbors;
        uint[] column = ArrayFactory2.ExtractArray(start, nodes, 4);
        element = Connectivity.AddColumn(column);
        if (element != invalid)
        {
            neighbors = new uint[4];
            ArrayFactory2.FillArray(neighbors, invalid);
            if (Neighbors.AddColumn(neighbors) == invalid)
            {
                Connectivity.ReleaseColumn(element);
                element = invalid;
            }
        }
        if (element != invalid)
        {
            count = Colors.size();
            if (element < count)
            {
                int colorValue = color;
                Colors.insert(element, colorValue);
                double qualityValue = quality;
                ShapeQualities.insert(element, qualityValue);
            }
            else
            {
                int colorValue = color;
                double qualityValue = quality;
                if (!Colors.push_back(colorValue) || !ShapeQualities.push_back(qualityValue))
                {
                    Colors.resize(count);
                    ShapeQualities.resize(count);
                    Connectivity.ReleaseColumn(element);
                    Neighbors.ReleaseColumn(element);
                    element = invalid;
                }
                else if (Capacity.Size() <= element)
                {
                    Capacity.Extend(element + 1 - Capacity.Size());
                }
            }
        }
        if (element != invalid)
        {
            TouchedFlags.Touch(element);
        }
        return element;
    }

    /// <summary>
    /// Adds each column of block as an element of the given color with quality 0; an empty block
    /// returns true at once.
    /// </summary>
    public bool AddElementBlock(dense2D_uint block, int color)
    {
        uint reserve, k;
        bool ok;
        uint count = block.cols();
        uint needed = Connectivity.GetActiveColumnCount() + count;
        ok = true;
        if (block.empty())
        {
            return true;
        }
        // When the new total exceeds capacity, all element arrays are reserved for the larger of
        // the need and twice the capacity; e.g. capacity 100, 30 active and 80 new give need 110
        // and a reservation of 200. The result reports only these reservations.
        if (needed > Connectivity.cols_capacity())
        {
            reserve = Math.Max(needed, 2 * Connectivity.cols_capacity());
            ok = Connectivity.EnsureColumn(reserve) &&
                Neighbors.EnsureColumn(reserve) &&
                Colors.reserve(reserve, 1) &&
                ShapeQualities.reserve(reserve, 1) &&
                Capacity.Reserve(reserve) &&
                TouchedFlags.reserve(reserve, 1);
        }
        if (ok)
        {
            for (k = 0; k < count; k++)
            {
                this.AddElementFromMatrix(block.data_col(k), block, color, 0d);
            }
        }
        return ok;
    } // AddElementBlock

    //
    // Ancestor class control
    //
    public void RemoveElement(uint element)
    {
        // Releases both columns, sets color -2 and stamp uint.MaxValue; the index stays taken
        // until RemoveElementsAt compacts. Neighbor links pointing here and node ancestors are not
        // changed, which RemoveExcludedElements and the cavity methods handle themselves.
        Connectivity.ReleaseColumn(element);
        Neighbors.ReleaseColumn(element);
        int color = GetExcludedColor();
        Colors.insert(element, color);
        TouchedFlags.insert(element, uint.MaxValue);
    }

    public void RemoveElementRange(uint first, uint last, dense1D_uint elements)
    {
        // Calls RemoveElement for elements[first] up to but not including elements[last].
        for (; first != last; first++)
        {
            uint element = elements.getAt(first);
            this.RemoveElement(element);
        }
    }

    public void ClearElements() //!< Basic tetramesh structures.
    {
        // Empties every element array and refills Ancestors from uint.MaxValue, so nodes keep
        // their coordinates but no longer name an element.
        Connectivity.clear_hard();
        Neighbors.clear_hard();
        ShapeQualities.clear_hard();
        Colors.clear_hard();
        TouchedFlags.clear_hard();
        Ancestors.CopyFrom(uint.MaxValue);
    }

    public void KeepLiveElements(dense1D_uint elements)
    {
        // In-place filter that keeps, in order, elements whose stamp is not uint.MaxValue, which
        // drops those passed to RemoveElement, then shrinks the list.
        uint end = elements.end();
        uint write, read;
        write = read = elements.begin();
        while (read < end)
        {
            uint element = elements.getAt(read);
            read++;
            if (TouchedFlags.getAt(element) != uint.MaxValue)
            {
                uint value = element;
                elements.insert(write, value);
                write++;
            }
        }
        elements.resize(write - elements.begin());
    }
    
    // Access to a tetra

    public uint GetUsedElementCount()
    {
        return Connectivity.GetActiveColumnCount();
    }

    /// <summary>
    /// An element is found when its index is below Connectivity.cols() and its color is not -2, so
    /// unassigned elements count; nodes and neighbors then receive storage offsets into
    /// Connectivity and Neighbors, not element indices.
    /// </summary>
    public bool TryGetElementData(uint element, ref uint nodes, ref uint neighbors, ref int color)
    {
        bool found = false;
        color = Colors[element];
        if (element < Connectivity.cols() && color != GetExcludedColor())
        {
            found = true;
            nodes = Connectivity.data_col(element);
            neighbors = Neighbors.data_col(element);
        }
        Connectivity.is_valid_col(element);
        return found;
    }

    /// <summary>
    /// Like TryGetElementData but discards the color.
    /// </summary>
    public bool TryGetElementNodes(uint element, ref uint nodes, ref uint neighbors)
    {
        int color = 0;
        return this.TryGetElementData(element, ref nodes, ref neighbors, ref color);
    }

    /// <summary>
    /// Returns only the node offset; the neighbor offset and color are discarded.
    /// </summary>
    public bool TryGetElementOffset(uint element, ref uint nodes)
    {
        int color = 0;
        uint neighbors = 0;
        return this.TryGetElementData(element, ref nodes, ref neighbors, ref color);
    }

    /// <summary>
    /// Whether the element is live, whatever its colour: color is overwritten by the element's own,
    /// and IsElementActive rests on that.
    /// </summary>
    public bool HasColor(uint element, int color)
    {
        // Both offsets are discarded; only the found result is returned.
        uint nodes = 0;
        uint neighbors = 0;
        return this.TryGetElementData(element, ref nodes, ref neighbors, ref color);
    } // HasColor
    
    public bool IsElementActive(uint element) //!< Check if the ith tetras is valid.
    {
        // Elements colored -1 count as active here, unlike IsElementColored, which needs color 0
        // or up.
        return this.HasColor(element, 0);
    }

    public uint GetElementOffset(uint element)
    {
        // Storage offset of the element's first node; its four nodes sit at that offset and the
        // three after it, as AssignAncestorsOf and VerifyAncestry read them.
        return Connectivity.data_col(element);
    }

    /// <summary>
    /// Fills both offsets without the color check TryGetElementData makes.
    /// </summary>
    public void GetElementOffsets(uint element, ref uint nodes, ref uint neighbors)
    {
        nodes = Connectivity.data_col(element);
        neighbors = Neighbors.data_col(element);
    }

    public uint CopyElementNodes(uint element, uint start, uint[] target)
    {
        // Copies the element's four node indices into target starting at start and returns what
        // CopyDense1DRangeToArray returns.
        return ArrayAlgorithms.CopyDense1DRangeToArray(Connectivity.data_col(element), Connectivity.data_col(element) + (uint)MeshLimits.NBR_NODES, Connectivity, start, target);
    }

    public uint FindIncidentElements(dense1D_uint nodes, uint start, dense1D_uint elements)
    {
        // Delegates to GeometryUtil.AccumulateColumnRanges over Connectivity; VerifyTopology
        // passes a ball of elements here to gather the node indices of its star.
        return GeometryUtil.AccumulateColumnRanges(Connectivity, nodes, start, elements);
    }

    public uint FindIncidentElementsFiltered(dense1D_uint nodes, uint start, MeshUtils.SelectionState selection)
    {
        return GeometryUtil.AccumulateColumnEntries(Connectivity, nodes, start, selection);
    }

    public uint CollectElementsWhere(MeshUtils.SelectionState selection)
    {
        dense1D_uint all = new dense1D_uint(Connectivity.ToDense());
        return GeometryUtil.AccumulateColumnEntries(Connectivity, all, 0, selection);
    }

    public TetraNodeSet GetElementVertices(uint element)
    {
        // Returns a new TetraNodeSet filled with the element's four node indices, so changes to it
        // do not reach Connectivity.
        TetraNodeSet nodes = new TetraNodeSet();
        this.CopyElementNodes(element, 0, nodes.GetIndices());
        return nodes;
    }

    public bool BuildElementAdjacency(dense1D_uint elements, dense2D_uint adjacency)
    {
        // Appends the node columns of the listed elements to adjacency; TryReplaceElements uses it
        // to lay out the old elements locally.
        return AdjacencyOps.AppendColumnsByIndex(Connectivity, elements, adjacency);
    }

    public uint FindNeighborIndex(uint element, uint face)
    {
        // Element across the given face of element, or uint.MaxValue when the face is open.
        return Neighbors.functorMethod(face, element);
    }

    // It's the opposite neighbor
    public void SetNeighbor(uint element, uint face, uint neighbor)
    {
        // Only this side of the link is written; the neighbor's own entry, found with
        // FindNeighborSlot, must be set separately, as the cavity methods do.
        uint value = neighbor;
        Neighbors.insertAt(face, element, value);
    }

    public uint CountColoredElements()
    {
        // Counts the colors that CountPositiveNotSentinel accepts, with -2 passed as the sentinel.
        return ArrayAlgorithms.CountPositiveNotSentinel(Colors.begin(), Colors.end(), Colors, GetExcludedColor());
    }

    public bool IsElementColored(uint element) //!< Inform about the state of a tetra.
    {
        // True only for an index within Colors whose color is 0 or up; -1, -2 and out-of-range
        // indices give false.
        if (element < Colors.size())
        {
            int color = Colors.getAt(element);
            if (color > GetExcludedColor() && color != -1)
            {
                return true;
            }
        }
        return false;
    }

    public double ComputeColoredQuality() //!< for valid tetras.
    {
        // Sums over the Connectivity columns that ColorFilter lets through, so only elements
        // colored 0 or up take part.
        return GeometryUtil.SumMaskedColumns(Points, Connectivity, new ColorFilter(Colors));
    } // ComputeColoredQuality

    public int GetColor(uint element)
    {
        return Colors[element];
    }

    public void SetAllColors(int color)
    {
        // Every element not colored -2 gets the new color, unassigned ones included, so removed
        // elements stay removed.
        uint count = Connectivity.cols();
        uint pos = Colors.begin();
        uint k = 0;
        while (k < count)
        {
            if (Colors.getAt(pos) != GetExcludedColor())
            {
                int value = color;
                Colors.insert(pos, value);
            }
            k++;
            pos++;
        }
    } // SetAllColors

    public void SetColorsAt(dense1D_uint elements, dense1D_int colors)
    {
        // Pairs elements[k] with colors[k], so colors must be at least as long as elements; an
        // empty list returns at once.
        uint count = elements.size();
        if (count == 0)
        {
            return;
        }
        uint elementPos = elements.begin();
        uint colorPos = colors.begin();
        uint k = 0;
        while (k < count)
        {
            uint element = elements.getAt(elementPos);
            int color = colors.getAt(colorPos);
            Colors.insert(element, color);
            k++;
            elementPos++;
            colorPos++;
        }
    } // SetColorsAt

    public void FillColorsAt(dense1D_uint elements, int color)
    {
        // Gives every listed element the same color, excluded ones included; an empty list returns
        // at once.
        uint count = elements.size();
        if (count == 0)
        {
            return;
        }
        uint pos = elements.begin();
        uint k = 0;
        while (k < count)
        {
            uint element = elements.getAt(pos);
            int value = color;
            Colors.insert(element, value);
            k++;
            pos++;
        }
    }

    public bool ReachesColoredElement(uint first, uint last, dense1D_uint elements)
    {
        // Returns true when no element in the range is colored, the empty range included, and
        // false as soon as one is; e.g. {3, 5} with only 5 colored gives false. EdgeTouchesColored
        // and FacetTouchesColored negate it.
        if (first == last)
        {
            return true;
        }
        for (; first != last && !IsElementColored(elements.getAt(first)); first++)
        {
        }
        return first == last;
    }

    public bool AllHaveColor(uint first, dense1D_uint elements, uint last, int color)
    {
        // True for an empty range; stops at the first element whose color differs.
        bool same = true;
        for (; same && first != last; first++)
        {
            uint element = elements.getAt(first);
            same = Colors.getAt(element) == color;
        }
        return same;
    }

    public bool HaveSameColor(uint first, uint second)
    {
        return Colors.getAt(first) == Colors.getAt(second);
    }

    public bool SameColorRange(uint first, uint last, dense1D_uint elements)
    {
        // Takes the first element's color and checks the rest against it; empty and one-element
        // ranges give true.
        bool same = true;
        if (last != first)
        {
            uint element = elements.getAt(first);
            int color = Colors.getAt(element);
            first++;
            same = this.AllHaveColor(first, elements, last, color);
        }
        return same;
    }

    //
    // Connectivity matrix
    //
    public bool IsMarked(uint node)
    {
        // Reads only ActiveMarks; InactiveMarks has no say in any mark query.
        return ActiveMarks.IsNodeFlagged(node);
    }

    public bool IsFacetMarked(Triangle facet)
    {
        return ActiveMarks.ContainsFace(facet);
    }

    public bool IsEdgeMarked(EdgeKey edge)
    {
        return ActiveMarks.ContainsEdge(edge);
    }

    public uint CountMarkedVertices(dense2D_uint nodes, bool flag)
    {
        return ActiveMarks.AddFaces(nodes, flag);
    }

    public uint CountMarkedInRange(uint first, dense2D_uint nodes, uint last)
    {
        // Counts entries of nodes[first, last) that IsMarked accepts; both read paths take the
        // entry at the same index first.
        uint count = 0;
        for (; first != last; first++)
        {
            uint node;
            if (nodes.shift() != 0)
            {
                node = nodes[first];
            }
            else
            {
                node = nodes.getAt(first);
            }
            if (IsMarked(node))
            {
                count++;
            }
        }
        return count;
    }

    public bool AllMarkedInArray(uint first, uint last, uint[] nodes)
    {
        // Precondition: first must be a valid index into nodes even when the range is empty,
        // because the first entry is read before the loop; the bound check keeps later reads
        // inside the array when first reaches its end.
        uint node = nodes[first];
        while (first != last && IsMarked(node))
        {
            first++;
            if (first < (uint)(nodes.Length))
            {
                node = nodes[first];
            }
        }
        return first == last;
    }

    public bool AllMarkedInRange(uint first, uint last, dense2D_uint nodes)
    {
        // Same rule as AllMarkedInArray over a dense2D_uint: true for an empty range, otherwise
        // true only if every entry up to last is marked.
        uint node = nodes.getAt(first);
        while (first != last && IsMarked(node))
        {
            first++;
            if (first < nodes.size())
            {
                node = nodes.getAt(first);
            }
        }
        return first == last;
    }

    // Shape qualities
    public dense1D GetShapeQualities()
    {
        return ShapeQualities;
    }

    public double GetShapeQuality(uint element)
    {
        return ShapeQualities.getAt(element);
    }

    public double ComputeElementQuality(uint element)
    {
        // Evaluates UnitMeasure of the element's nodes on Points each time; nothing is stored in
        // ShapeQualities.
        return GetElementVertices(element).UnitMeasure(Points);
    }

    public double GetMinQualityInRange(uint first, uint last, dense1D_uint elements)
    {
        // Reads stored qualities only and starts at 1, so the result is at most 1; e.g. stored
        // {0.4, 0.7} gives 0.4 and an empty range gives 1.
        uint start = ShapeQualities.begin();
        double minimum = 1;
        while (first != last)
        {
            uint element = elements.getAt(first);
            first++;
            double quality = ShapeQualities.getAt(start + element);
            minimum = Math.Min(minimum, quality);
        }
        return minimum;
    }

    public double ComputeMinEvaluation(dense2D_uint elements, double threshold)
    {
        double minimum;
        uint offset, k;
        // Evaluates each column of elements, stepping by the leading dimension, and stops once the
        // minimum drops below threshold. Example with threshold 0.2 and qualities 0.5, 0.1, 0.9:
        // the scan ends after 0.1 and returns 0.1.
        uint count = elements.cols();
        uint stride = elements.ld();
        offset = elements.data();
        minimum = 1;
        k = 0;
        while (k < count && minimum >= threshold)
        {
            double quality = Evaluator.EvaluateNorm(Points, Metrics, new TetraNodeSet(offset, elements));
            minimum = Math.Min(minimum, quality);
            k++;
            offset += stride;
        }
        return minimum;
    }

    public double EvaluateElement(uint element)
    {
        // Evaluates from the current Connectivity column without storing the result.
        TetraNodeSet nodes = new TetraNodeSet(Connectivity.data_col(element), Connectivity);
        return Evaluator.EvaluateNorm(Points, Metrics, nodes);
    }

    public double EvaluateElementNodes(TetraNodeSet nodes)
    {
        // Evaluates a caller-built node set against this mesh's points and metrics, so it can
        // score elements not yet in Connectivity.
        return Evaluator.EvaluateNorm(Points, Metrics, nodes);
    }

    // Fill the dense1D with weighted shape quality for all nodes.

    public bool EvaluateColumnsThreshold(dense2D_uint elements, dense1D qualities, double threshold)
    {
        // Clears qualities, then pushes each column's quality and stops at the first one at or
        // below threshold, which is still pushed; true only when every column passed. Example with
        // threshold 0.3: 0.6 then 0.3 leave {0.6, 0.3} and return false.
        uint count = elements.cols();
        uint stride = elements.ld();
        uint offset = elements.data();

        qualities.clear();
        uint k = 0;
        while (k < count)
        {
            double quality = Evaluator.EvaluateNorm(Points, Metrics, new TetraNodeSet(offset, elements));
            double value = quality;
            qualities.push_back(value);
            if (quality <= threshold)
            {
                break;
            }
            k++;
            offset += stride;
        }
        return k == count;
    }

    public bool EvaluateIndicesThreshold(dense1D_uint elements, dense1D qualities, double threshold)
    {
        // Same as EvaluateColumnsThreshold, but each element index is turned into its Connectivity
        // offset before evaluation.
        uint count = elements.size();
        uint pos = elements.begin();
        uint offset = 0;

        qualities.clear();
        uint k = 0;
        while (k < count)
        {
            uint element = elements.getAt(pos);
            offset = GetElementOffset(element);
            double quality = Evaluator.EvaluateNorm(Points, Metrics, new TetraNodeSet(offset, Connectivity));
            double value = quality;
            qualities.push_back(value);
            if (quality <= threshold)
            {
                break;
            }
            k++;
            pos++;
        }
        return k == count;
    }

    public void AssignQualities(dense1D_uint elements, dense1D qualities)
    {
        // Stores qualities[k] as the stored quality of elements[k]; qualities must be at least as
        // long as elements.
        uint qualityPos, elementPos, k, element;
        uint count = elements.size();
        elementPos = elements.begin();
        qualityPos = qualities.begin();
        k = 0;
        while (k < count)
        {
            qualities.getAt(qualityPos);
            element = elements.getAt(elementPos);
            EvaluateElement(element);
            ShapeQualities.insert(element, qualities.getAt(qualityPos));
            k++;
            elementPos++;
            qualityPos++;
        }
    }
    
    public double ComputeMinQuality(bool coloredOnly)
    {
        uint element, pos;
        double minimum, quality;
        // Rebuilds ShapeQualities as Connectivity.cols() zeros and returns 0 if that resize fails;
        // released and, with coloredOnly, uncolored elements keep 0.
        uint count = Connectivity.cols();
        double zero;
        uint offset = 0;
        minimum = 1;
        zero = 0;
        ShapeQualities.clear();
        if (!ShapeQualities.resize(count, zero))
        {
            return 0;
        }
        pos = ShapeQualities.data();
        for (element = 0; element < count; element++)
        {
            ShapeQualities.insert(pos, zero);
            if (this.TryGetElementOffset(element, ref offset))
            {
                if (!coloredOnly || IsElementColored(element))
                {
                    // The minimum starts at 1; a value not below it that fails IsNonNegative makes
                    // the result 0 and ends the scan, leaving later entries at zero.
                    quality = Evaluator.EvaluateNorm(Points, Metrics, new TetraNodeSet(offset, Connectivity));
                    double value = quality;
                    ShapeQualities.insert(pos, value);
                    if (quality < minimum)
                    {
                        minimum = quality;
                    }
                    else if (!ArrayAlgorithms.IsNonNegative(quality))
                    {
                        minimum = 0;
                        break;
                    }
                }
            }
            pos++;
        }
        return minimum;
    }

    public double UpdateQuality(uint element)
    {
        // Evaluates the element from its current nodes and stores the result, so ShapeQualities
        // follows moved nodes.
        uint offset = GetElementOffset(element);
        double quality = Evaluator.EvaluateNorm(Points, Metrics, new TetraNodeSet(offset, Connectivity));
        double value = quality;
        ShapeQualities.insert(element, value);
        return quality;
    }

    public double UpdateQualityRange(uint first, uint last, dense1D_uint elements)
    {
        // Starts at 1, so an empty range gives 1 and the result never exceeds 1 even if qualities
        // do.
        double minimum = 1;
        // The loop passes elements[first] to UpdateQuality.
        for (; first != last; first++)
        {
            double quality = UpdateQuality(elements.getAt(first));
            minimum = Math.Min(minimum, quality);
        }
        return minimum;
    }

    //
    // Shape metrics of tetramesh
    //
    public Tuple<double, double> ComputeQualityBounds(ActiveSet filter)
    {
        // Scans stored qualities of allowed elements, skipping double.MinValue entries, and
        // returns (min, max); when none qualify it returns (0, 0). Example: allowed stored values
        // {0.3, 0.8} give (0.3, 0.8).
        Tuple<double, double> bounds;
        double quality;
        uint element, pos;
        bool found;
        uint count = Connectivity.cols();
        pos = ShapeQualities.begin();
        bounds = new Tuple<double, double>(double.MaxValue, double.MinValue);
        found = false;
        element = 0;
        while (element < count)
        {
            quality = ShapeQualities.getAt(pos);
            if (filter.IsIndexAllowed(element) && quality != double.MinValue)
            {
                if (quality < bounds.Item1)
                {
                    bounds = new Tuple<double, double>(quality, bounds.Item2);
                }
                if (quality > bounds.Item2)
                {
                    bounds = new Tuple<double, double>(bounds.Item1, quality);
                }
                found = true;
            }
            element++;
            pos++;
        }
        if (!found)
        {
            bounds = new Tuple<double, double>(0, 0);
        }
        return new Tuple<double, double>(bounds.Item1, bounds.Item2);
    } // ComputeQualityBounds

    public Tuple<double, double> GetQualityBounds()
    {
        // Both bounds are taken over elements colored 0 or up; the scan runs twice, once per item.
        return new Tuple<double, double>(this.ComputeQualityBounds(new ColorFilter(Colors)).Item1, this.ComputeQualityBounds(new ColorFilter(Colors)).Item2);
    }

    public double GetMinimumQuality()
    {
        // Same filter as GetQualityBounds, so only colored elements count and an empty selection
        // gives 0.
        return GetQualityBounds().Item1;
    }

    public ElementIterator CreateElementIterator(bool flag)
    {
        // Iterates over elements ColorFilter allows, with flag passed to ElementIterator
        // unchanged.
        return new ElementIterator(Connectivity, Neighbors, flag, new ColorFilter(Colors));
    }

    //
    // Exporting and importing TetraMeshes to/from data_types
    //
    public bool ExportMeshData(devDept.Meshing.Tetramesh.data_type data, uint firstNode)
    {
        // data.pos is resized to Dimension rows and firstNode columns, then Points columns from
        // firstNode onward are appended after them; the other arrays are assigned to data's fields
        // as they are.
        uint count = Points.cols();
        data.pos.resize((uint)MeshLimits.Dimension, firstNode);
        bool ok = data.pos.push_back(Points.sub_matrix(0, firstNode, (uint)MeshLimits.Dimension, count - firstNode));

        data.metrics = Metrics;
        data.connectM = Connectivity;
        data.neighbors = Neighbors;
        data.shape_qualities = ShapeQualities;
        data.ancestors = Ancestors;
        data.colors = Colors;
        return ok;
    } // ExportMeshData

    public bool ExportWithStatistics(devDept.Meshing.Tetramesh.data_type data, uint firstNode)
    {
        // After export, node count is positions minus nodes whose ancestor is uint.MaxValue, nefs
        // counts every Connectivity column including released ones, subdomains is the largest
        // color plus 1 (e.g. colors {0, 2, -2} give 3), and the histogram is rebuilt from stored
        // qualities.
        bool ok = this.ExportMeshData(data, firstNode);
        ActiveMarks.SaveOutputCounts(data);
        data.nods = data.pos.cols() - ArrayAlgorithms.CountMatchingValues(data.ancestors.begin(), data.ancestors.end(), data.ancestors, 4294967295.0);
        data.total_nods = data.pos.cols();
        data.nefs = data.connectM.cols();
        if (!data.colors.empty())
        {
            data.subdomains = VectorKernels2.MaximumValueIntDense(data.colors) + 1;
        }
        data.histo_Qs.clear_hits();
        data.histo_Qs.process(data.shape_qualities);
        return ok;
    } // ExportWithStatistics

    public void CompactVertices(dense1D_uint order) //!< Extract the valids columns and ordering them.
    {
        // order maps each old node k to its new index or uint.MaxValue; nothing else changes
        // unless compaction removed columns. Then Connectivity node indices are renumbered,
        // ancestors moved to their new slots and cut to the new count, and metrics gathered the
        // same way.
        uint count = Points.cols();
        uint target;
        uint invalid = uint.MaxValue;
        if (Points.CompactColumns(order) < count)
        {
            MeshUtils.GatherIndicesInPlace(Connectivity, order);
            for (uint k = 0; k < order.size(); k++) //insertion in ancestors.
            {
                target = order.getAt(k);
                if (target != invalid)
                {
                    Ancestors.insert(target, Ancestors.getAt(k));
                }
            }
            Ancestors.resize(Points.cols());
            if (!Metrics.empty())
            {
                Metrics.Gather(order, Points.cols());
            }
        }
    }

    public void RemoveElementsAt(dense1D_uint order)
    {
        // Same scheme as CompactVertices for elements: order maps old element k to its new index
        // or uint.MaxValue; Neighbors columns are compacted and their entries renumbered,
        // Ancestors' element indices renumbered, and Colors, TouchedFlags and ShapeQualities moved
        // and cut to the new column count.
        uint count = Connectivity.cols();
        uint k, target;
        uint invalid = uint.MaxValue;
        if (Connectivity.CompactColumns(order) < count)
        {
            Neighbors.CompactColumns(order);
            MeshUtils.GatherIndicesInPlace(Neighbors, order);
            MeshUtils.GatherIndicesInPlace(Ancestors, order);
            for (k = 0; k < order.size(); k++)
            {
                target = order.getAt(k);
                if (target != invalid)
                {
                    Colors.insert(target, Colors.getAt(k));
                }
            }
            for (k = 0; k < order.size(); k++)
            {
                target = order.getAt(k);
                if (target != invalid)
                {
                    TouchedFlags.insert(target, TouchedFlags.getAt(k));
                }
            }
            for (k = 0; k < order.size(); k++)
            {
                target = order.getAt(k);
                if (target != invalid)
                {
                    ShapeQualities.insert(target, ShapeQualities.getAt(k));
                }
            }
            Colors.resize(Connectivity.cols());
            TouchedFlags.resize(Connectivity.cols());
            ShapeQualities.resize(Connectivity.cols());
        }
    }

    public void ResetElementIndexing()
    {
        // An empty order is passed so that CompactColumns fills it.
        dense1D_uint order = new dense1D_uint();
        this.RemoveElementsAt(order);
    }

    // Functions to be applied on triangle level
    //
    public bool TryInterpolateEdge(EdgeKey edge, double[] position, Complex metric)
    {
        // Interpolates position and metric at parameter 0.5 between the edge's two nodes and
        // reports whether ComputeCoefficients succeeded.
        uint first = edge.ValueAt(0);
        uint second = edge.ValueAt(1);
        return Metrics.ComputeCoefficients(Points, first, second, 0.5, position, metric);
    }

    public void InterpolateEdge(EdgeKey edge, double[] position)
    {
        uint first = edge.ValueAt(0);
        uint second = edge.ValueAt(1);
        // Writes the edge midpoint into position, e.g. nodes (0, 0, 0) and (2, 4, 6) give (1, 2,
        // 3).
        VectorKernels.InterpolateRange(0.5, Points.data_col(first), Points, Points.data_col(second), Points, 0, position, (uint)MeshLimits.Dimension);
    }

    public bool ValidateNeighbors()
    {
        SparseColumnMatrix connectivity = Connectivity;
        dense2D_uint neighbors = Neighbors;
        // Rebuilds the neighbor table from Connectivity; Neighbors is written back only when
        // BuildNeighbors returns a non-negative result.
        int result = CavityOps.BuildNeighbors(connectivity, neighbors, 2, 5);
        if (result >= 0)
        {
            Neighbors.CopyFrom(neighbors, Neighbors.GetRowCount());
        }
        return result >= 0;
    }

    //******************************** Trying boundary conformity **********************************

    public bool TryReplaceElements(dense1D_uint elements, dense2D_uint connectivity, dense1D qualities, dense1D_uint created)
    {
        // Replaces elements by the columns of connectivity with qualities[k] for the k-th new
        // element, all in the first old element's color. On success created holds the new element
        // indices; on false the mesh arrays are unchanged.
        uint k;
        dense1D_uint cavity;
        dense2D_uint localNeighbors, localConnectivity;
        uint position, slot, element, neighbor, faces, newCount;
        uint oldCount = elements.size();
        newCount = connectivity.cols();
        uint column, face, offset;
        bool ok;
        uint invalid, write, cavitySize, localCount, nodes;
        uint reused = Math.Min(oldCount, newCount);
        cavity = ScratchIndexB;
        localConnectivity = ScratchMatrixA;
        localNeighbors = ScratchMatrixB;
        PairList pairs;
        uint last;
        IndexCursor cursor = new IndexCursor(cavity);
        CavityCursor cavityCursor = new CavityCursor(localNeighbors, PairingMap);
        pairs = new PairList();
        invalid = uint.MaxValue;
        faces = (uint)TetraNodeSet.ElementCounts.NBR_BOUNDARIES;
        nodes = (uint)MeshEditor.MeshLimits.NBR_NODES;
        int color;
        uint faceIndex, slotIndex;
        uint nodesPerElement = (uint)MeshEditor.MeshLimits.NBR_NODES;
        created.clear();
        if (oldCount + newCount == 0)
        {
            return true;
        }
        // With at least one old or new element, elements must not be empty here, because its first
        // entry supplies the color.
        uint first = elements.front();
        color = GetColor(first);
        //
        // clearing and resizing buffer space before looking for elements around.
        //
        localConnectivity.clear();
        // Scratch matrices are cleared and reserved for old plus new elements, which also covers
        // the outside neighbors appended later.
        localNeighbors.clear();
        if (!localConnectivity.reserve((uint)TetraNodeSet.ElementCounts.NBR_BOUNDARIES, oldCount + newCount, 1) ||
            !localNeighbors.reserve(faces, oldCount + newCount, 1))
        {
            return false;
        }
        if (!created.reserve(newCount + oldCount, 1))
        {
            return false;
        }
        // The old elements are laid out as local columns and paired through PairingMap; the
        // unpaired faces land in cavity as codes position * 4 + face, the position counting within
        // elements.
        AdjacencyOps.AppendColumnsByIndex(Connectivity, elements, localConnectivity);
        cavity.clear();
        PairingMap.TryInsertInMatrix(localConnectivity, Math.Max(oldCount, newCount) * faces);
        PairingMap.InsertRows(oldCount, 0);
        ok = CavityOps.PairFaces(PairingMap, pairs, cursor, 2);
        cavitySize = cavity.size();
        localConnectivity.clear();
        if (!ok)
        {
            cavity.clear();
            return false;
        }
        localConnectivity.push_back(connectivity);
        // it needs all the neighbors of the faces around.
        k = 0;
        // Each cavity face code is turned into the element across it and that element's slot
        // pointing back, as neighbor * 4 + slot; open faces are dropped because nothing outside
        // needs relinking there.
        position = write = cavity.begin();
        while (k < cavitySize)
        {
            uint code = cavity.getAt(position);
            element = code / faces;
            faceIndex = code % faces;
            element = elements.getAt(element);
            neighbor = FindNeighborIndex(element, faceIndex);
            if (neighbor != invalid)
            {
                slotIndex = FindNeighborSlot(neighbor, element);
                uint value = neighbor * faces + slotIndex;
                cavity.insert(write, value);
                write++;
            }
            k++;
            position++;
        }
        cavity.resize(write - cavity.begin());
        cavitySize = cavity.size();
        // Sorting groups codes of the same outside element, so the scan below appends each outside
        // element once to created and its nodes once after the new columns.
        ArrayAlgorithms.SortUintRange(cavity.begin(), cavity.end(), cavity); // erasing repeated and sorting.
        k = 0;
        position = cavity.begin();
        last = invalid;
        while (k < cavitySize)
        {
            neighbor = cavity.getAt(position) / faces;
            uint shift;
            if (neighbor != last)
            {
                last = neighbor;
                uint value = neighbor;
                created.push_back(value);
                localConnectivity.__push_back(GetElementVertices(neighbor).GetIndices(), 1);
            }
            // Rebases each code to the local column just appended; uint arithmetic wraps, so
            // neighbor * 4 + slot plus the shift equals (cols - 1) * 4 + slot. Example: neighbor
            // 57, slot 2, five local columns gives 230 plus a wrapped -212, which is 18, column 4
            // slot 2.
            shift = (localConnectivity.cols() - 1 - neighbor) * faces;
            cavity.insert(position, cavity.getAt(position) + shift);
            k++;
            position++;
        }
        localCount = localConnectivity.cols();
        localNeighbors.resize(faces, localCount, invalid);
        PairingMap.Clear();
        // Pairs faces of the new columns, with the rebased outside faces inserted as fixed
        // entries, to fill localNeighbors with local column indices.
        PairingMap.InsertRows(newCount, 0);
        k = 0;
        position = cavity.begin();
        while (k < cavitySize)
        {
            uint code = cavity.getAt(position);
            PairingMap.InsertIndex(code);
            k++;
            position++;
        }
        ok = CavityOps.PairFaces(PairingMap, cavityCursor, pairs, 2);
        if (ok)
        {
            // A valid patch never lists the same neighbor twice for one element, which
            // HasDistinctRows checks per column.
            ok = HasDistinctRows(localNeighbors);
        }
        if (!ok)
        {
            cavity.clear();
            localConnectivity.clear();
            localNeighbors.clear();
            return false;
        }
        k = 0;
        column = localConnectivity.begin();
        // The first min(old, new) new elements reuse old indices: their old nodes are deactivated,
        // then their columns overwritten.
        while (k < reused)
        {
            element = elements.getAt(k);
            uint value = element;
            created.push_back(value);
            offset = Connectivity.data_col(element);
            this.ResetAncestorsFromRange(offset, offset + nodes, Connectivity);
            double quality = qualities.getAt(k);
            this.SetElement(column, localConnectivity, element, quality);
            k++;
            column += nodes;
        }
        k = reused;
        // Remaining new elements are appended with the first old element's color.
        while (k < newCount)
        {
            double quality = qualities.getAt(k);
            element = this.AddElementFromMatrix(column, localConnectivity, color, quality);
            uint value = element;
            created.push_back(value);
            k++;
            column += nodes;
        }
        // Old elements beyond the new count have their nodes deactivated and are removed.
        for (; k < oldCount; k++)
        {
            element = elements.getAt(k);
            offset = Connectivity.data_col(element);
            this.ResetAncestorsFromRange(offset, offset + nodes, Connectivity);
            this.RemoveElement(element);
        }
        // created held the outside elements followed by the new ones; rotating moves the new ones
        // first, so created[j] is the global index of local column j.
        ArrayAlgorithms.RotateBlocks(created.begin(), created.begin() + localCount - newCount, created.end(), created);
        k = 0;
        slot = localNeighbors.begin();
        // Local column numbers in localNeighbors become global element indices through created.
        while (k < localCount * nodesPerElement)
        {
            if (localNeighbors.getAt(slot) != invalid)
            {
                uint local = localNeighbors.getAt(slot);
                localNeighbors.insert(slot, created.getAt(local));
            }
            k++;
            slot++;
        }
        k = 0;
        slot = localNeighbors.begin();
        // New elements take their whole neighbor column from the local result.
        while (k < newCount)
        {
            neighbor = created.getAt(k);
            VectorKernels.copy_n(slot, localNeighbors, Neighbors.data_col(neighbor), Neighbors, faces);
            k++;
            slot += faces;
        }
        // Outside elements get only the entries pairing found, so their links to elements outside
        // the patch stay.
        while (k < localCount)
        {
            neighbor = created.getAt(k);
            for (face = 0; face < faces; face++)
            {
                if (localNeighbors.getAt(slot + face) != invalid)
                {
                    uint value = localNeighbors.getAt(slot + face);
                    this.SetNeighbor(neighbor, face, value);
                }
            }
            k++;
            slot += faces;
        }
        // Only new element indices remain in created, and they become ancestors of their nodes,
        // reactivating nodes deactivated above.
        created.resize(newCount);
        this.AssignAncestorsRange(created.begin(), created.end(), created);
        cavity.clear();
        localConnectivity.clear();
        localNeighbors.clear();
        return true;
    }

    /// <summary>
    /// Builds one new element per face code in faceCodes by joining apex with that face, then links
    /// them to each other and to the outside. Codes are global element * 4 + face. faceCodes is
    /// overwritten in place with the outside element's code or uint.MaxValue, so the caller's list
    /// changes.
    /// </summary>
    public bool TryReplaceElementsWith(dense1D_uint elements, dense1D_uint faceCodes, uint apex, dense1D qualities, dense1D_uint created)
    {
        uint k, column, faceCount;
        dense2D_uint localConnectivity, localNeighbors;
        uint nodes, slot, codePos, elementPos, element, neighbor, reused, invalid;
        uint oldCount = elements.size();
        faceCount = faceCodes.size();
        reused = Math.Min(oldCount, faceCount);
        localConnectivity = ScratchMatrixA;
        localNeighbors = ScratchMatrixB;
        uint local, rows, code, face, value;
        CavityCursor cavityCursor = new CavityCursor(localNeighbors, PairingMap);
        PairList pairs = new PairList();
        invalid = uint.MaxValue;
        nodes = (uint)MeshEditor.MeshLimits.NBR_NODES;
        rows = (uint)MeshEditor.MeshLimits.NBR_NODES;
        created.clear();
        if (oldCount + faceCount == 0)
        {
            return true; // always conforming
        }
        uint offset;
        int color;
        // With at least one old or new element, elements must not be empty here, because its first
        // entry supplies the color.
        uint first = elements.front();
        color = GetColor(first);
        //
        // Creating a closed patch of tetras.
        //
        localConnectivity.clear();
        // Each new column holds apex first and then the three nodes of the source face.
        localNeighbors.clear();
        if (!localConnectivity.resize(rows, faceCount) ||
            !localNeighbors.resize(nodes, faceCount, invalid))
        {
            return false;
        }
        if (!created.reserve(faceCount, 1))
        {
            return false;
        }
        column = localConnectivity.begin();
        k = 0;
        codePos = faceCodes.begin();
        while (k < faceCount)
        {
            uint faceCode = faceCodes.getAt(codePos);
            element = faceCode / nodes;
            face = faceCode % nodes;
            offset = GetElementOffset(element);
            uint apexValue = apex;
            localConnectivity.insert(column, apexValue);
            column++;
            column = TetraNodeSet.CollectFaceNodesInto2D(face, offset, Connectivity, column, localConnectivity);
            neighbor = FindNeighborIndex(element, face);
            // The element across the face and its back slot become the code kept for the later
            // outside link.
            if (neighbor != invalid) // in this case, the patch is already referenced in the neighbors.
            {
                local = FindNeighborSlot(neighbor, element);
                neighbor = neighbor * nodes + local;
            }
            uint neighborCode = neighbor;
            faceCodes.insert(codePos, neighborCode);
            k++;
            codePos++;
        }
        // Faces of the new columns are paired among themselves to fill localNeighbors with local
        // column indices.
        PairingMap.TryInsertInMatrix(localConnectivity, faceCount * (nodes - 1));
        PairingMap.InsertRows(faceCount, 1);
        if (!CavityOps.PairFaces(PairingMap, cavityCursor, pairs, 2))
        {
            localConnectivity.clear();
            localNeighbors.clear();
            return false;
        }
        elementPos = elements.begin();
        column = localConnectivity.begin();
        k = 0;
        // New elements reuse old indices first; extra ones are appended and unused old ones
        // removed through RemoveElementRange.
        while (k < reused)
        {
            element = elements.getAt(elementPos);
            uint elementValue = element;
            created.push_back(elementValue);
            double quality = qualities.getAt(k);
            this.SetElement(column, localConnectivity, element, quality);
            k++;
            elementPos++;
            column += rows;
        }
        k = reused;
        while (k < faceCount)
        {
            double quality = qualities[k];
            element = this.AddElementFromMatrix(column, localConnectivity, color, quality);
            uint elementValue = element;
            created.push_back(elementValue);
            k++;
            column += rows;
        }
        if (reused < oldCount)
        {
            RemoveElementRange(elements.begin() + reused, elements.end(), elements);
        }
        slot = localNeighbors.begin();
        k = 0;
        // Local column numbers in localNeighbors become the new global element indices through
        // created.
        while (k < faceCount * nodes)
        {
            value = localNeighbors.getAt(slot);
            if (value != invalid)
            {
                localNeighbors.insert(slot, created.getAt(value));
            }
            k++;
            slot++;
        }
        elementPos = created.begin();
        codePos = faceCodes.data();
        slot = localNeighbors.begin();
        k = 0;
        while (k < faceCount)
        {
            // Where the source face had an outside element, that element is pointed at the new one
            // and the new element's first neighbor entry at it; the whole column is then copied
            // into Neighbors.
            code = faceCodes.getAt(codePos);
            uint target;
            if (code != invalid)
            {
                neighbor = code / nodes;
                local = code % nodes;
                uint createdElement = created.getAt(elementPos);
                this.SetNeighbor(neighbor, local, createdElement);
                uint neighborValue = neighbor;
                localNeighbors.insert(slot, neighborValue);
            }
            target = created.getAt(elementPos);
            VectorKernels.copy_n(slot, localNeighbors, Neighbors.data_col(target), Neighbors, nodes);
            k++;
            elementPos++;
            codePos++;
            slot += nodes;
        }
        // Every new element becomes ancestor of its nodes; nodes of removed old elements are not
        // deactivated first here.
        this.AssignAncestorsRange(created.begin(), created.end(), created);
        localConnectivity.clear();
        localNeighbors.clear();
        return true;
    }

    public int FillMarkIndices(dense2D_uint marks) //!< Returns the number of modified tetrahedra.
    {
        // Clears marks and appends the primary and then the secondary face sets of ActiveMarks.
        marks.clear();
        GeometryUtil.AppendKoSet(GetActiveMarks().PrimaryFaceSet(), marks);
        GeometryUtil.AppendKoSet(GetActiveMarks().SecondaryFaceSet(), marks);
        return 1;
    } // FillMarkIndices

    public CubeSearch GetIdPool()
    {
        return IdPool;
    }

    public uint AllocateIds(dense1D_uint nodes)
    {
        // Works on a sorted, deduplicated copy of nodes and adds to IdPool only those that are
        // inactive and have a positive metric; the result is how much IdPool grew, and an empty
        // list returns 0.
        uint before = IdPool.GetCount();
        dense1D_uint sorted = new dense1D_uint();
        if (nodes.empty())
        {
            return 0;
        }
        IdPool.TrySetIndex(before + nodes.size());
        sorted.copy(nodes);
        ArrayAlgorithms.SortUintRange(sorted.begin(), sorted.end(), sorted);
        sorted.resize(ArrayAlgorithms.RemoveAdjacentDuplicates(sorted.begin(), sorted.end(), sorted) - sorted.begin());
        {
            uint node;
            uint pos = sorted.begin();
            for (; pos != sorted.end(); pos++)
            {
                node = sorted.getAt(pos);
                if ((Ancestors.getAt(node) == uint.MaxValue) && Metrics.IsPositiveAt(node))
                {
                    IdPool.Add(node);
                }
            }
        }
        return IdPool.GetCount() - before;
    }

    public uint CountAssignedAncestors() //!< Number of nodes with ancestors.
    {
        // Size minus the entries equal to uint.MaxValue, given here as 4294967295.0.
        return Ancestors.size() - ArrayAlgorithms.CountMatchingValues(Ancestors.begin(), Ancestors.end(), Ancestors, 4294967295.0);
    }

    public uint SubtractAssigned(uint value)
    {
        // uint.MaxValue passes through unchanged; otherwise the result is floored at zero, e.g.
        // value 10 with 4 assigned gives 6 and with 12 assigned gives 0.
        if (value >= uint.MaxValue)
        {
            return uint.MaxValue;
        }
        uint assigned = CountAssignedAncestors();
        return value - Math.Min(assigned, value);
    }

    public void CollectElementCavity(uint node, dense1D_uint elements, ref bool closed, uint start)
    {
        // closed starts false; start uint.MaxValue means begin from the node's ancestor, and an
        // inactive node with no start leaves elements and closed as they were set here.
        closed = false;
        ScratchIndexA.clear();
        if (start == uint.MaxValue)
        {
            start = Ancestors.getAt(node);
        }
        if (start != uint.MaxValue)
        {
            CavityOps.CollectBall(node, start, Connectivity, Neighbors, elements, ref closed, ScratchIndexA, Capacity);
        }
    }

    public void CollectCavityFresh(uint node, dense1D_uint elements, ref bool closed, uint start)
    {
        // Clears elements first, so the result holds only this ball.
        elements.clear();
        this.CollectElementCavity(node, elements, ref closed, start);
    }

    public uint ResolveEdgeAncestor(EdgeKey edge)
    {
        uint first = edge.ValueAt(0);
        uint second = edge.ValueAt(1);
        uint ancestor = Ancestors.getAt(first);
        uint other = Ancestors.getAt(second);
        // The search starts from the first node's ancestor and always runs unless DebugFlags is
        // enabled and both nodes share the same ancestor, in which case that shared element is
        // returned.
        if (!DebugFlags.Enabled() || (other != ancestor))
        {
            CavityOps.FindEdgeElement(first, second, ref ancestor, Connectivity, Neighbors, ScratchIndexA, Capacity, Workspace);
        }
        return ancestor;
    }

    /* Finding the tetramesh boundary over a line considering that the line is not parallel to any boundary.*/
    public void CollectEdgeCavity(EdgeKey edge, dense1D_uint elements, dense1D_uint faces, ref bool closed, uint start)
    {
        uint firstNode = edge.ValueAt(0);
        uint secondNode = edge.ValueAt(1);
        uint first = firstNode;
        uint second = secondNode;
        // start uint.MaxValue means begin from the first node's ancestor; elements and faces
        // receive what CollectShell finds.
        if (start == uint.MaxValue)
        {
            start = Ancestors.getAt(first);
        }
        CavityOps.CollectShell(first, second, start, Connectivity, Neighbors, elements, faces, ref closed, ScratchIndexA, Capacity, Workspace);
    }

    public void CollectEdgeCavityList(EdgeKey edge, dense1D_uint elements, ref bool closed, uint start)
    {
        // Clears elements and uses a throwaway faces list.
        elements.clear();
        dense1D_uint faces = new dense1D_uint();
        this.CollectEdgeCavity(edge, elements, faces, ref closed, start);
    }

    public void CollectEdgeCavityFresh(EdgeKey edge, dense1D_uint elements, dense1D_uint faces, ref bool closed, uint start)
    {
        // Clears both lists first, so they hold only this shell.
        elements.clear();
        faces.clear();
        this.CollectEdgeCavity(edge, elements, faces, ref closed, start);
    }

    public void CollectElementsBelowThreshold(Triangle facet, dense1D_uint elements)
    {
        uint offset, read, write;
        EdgeKey edge = new EdgeKey();
        bool closed = false;
        uint boundaries = (uint)(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
        // Takes an edge from the facet, collects the shell around it, then keeps in place the
        // elements for which FindOppositeNode finds a local index below four.
        facet.SetNeighbors(0, edge);
        this.CollectEdgeCavityList(edge, elements, ref closed, uint.MaxValue);
        // Read and write positions walk the list together; entries move only once something has
        // been dropped, so surviving order is kept.
        for (read = write = elements.begin(); read != elements.end(); read++)
        {
            uint element = elements.getAt(read);
            offset = Connectivity.data_col(element);
            if (TetraNodeSet.FindOppositeNode(facet, offset, Connectivity) < boundaries)
            {
                if (write < read)
                {
                    elements.insert(write, elements.getAt(read));
                }
                write++;
            }
        }
        elements.resize(write - elements.begin());
    }

    public uint FindSwapVertex(Triangle facet, dense1D_uint elements)
    {
        // Returns only the first result of FindSwapCandidates; the second is discarded.
        uint first = 0;
        uint second = 0;
        this.FindSwapCandidates(facet, ref first, ref second, elements);
        return first;
    }

    /// <summary>
    /// elements is the candidate buffer and is overwritten. Both results start as uint.MaxValue;
    /// the first candidate's faces are compared with facet, and Compare result 1 makes it first
    /// with the next candidate second, -1 the reverse.
    /// </summary>
    public void FindSwapCandidates(Triangle facet, ref uint first, ref uint second, dense1D_uint elements) //!< Find the container tetras for a given face.
    {
        dense1D_uint candidates = elements;
        uint face, element;
        int orientation;
        Triangle local = new Triangle();
        orientation = 0;
        uint offset;
        const uint nodes = (uint)MeshLimits.NBR_NODES;
        ref uint firstRef = ref first;
        ref uint secondRef = ref second;
        int none = -1;
        uint invalid = (uint)none;
        // (uint)-1 in an unchecked cast is uint.MaxValue, the same marker used elsewhere.
        secondRef = (uint)none;
        firstRef = invalid;
        this.CollectElementsBelowThreshold(facet, candidates);
        if (candidates.empty())
        {
            return;
        }
        element = candidates.getAt(0);
        offset = Connectivity.data_col(element);
        for (face = 0; face < nodes; face++)
        {
            TetraNodeSet.CollectFaceNodesAcc(face, offset, Connectivity, 0, local.GetIndices());
            orientation = Triangle.TriangleCompare.Compare(facet, local);
            if (orientation == 1)
            {
                // A boundary facet has only one owner, so the other side stays uint.MaxValue.
                first = element; second = candidates.size() > 1 ? candidates.getAt(1) : invalid;
                // If no face of the first candidate matches facet, both results stay
                // uint.MaxValue.
                return;
            }
            else if (orientation == -1)
            {
                first = candidates.size() > 1 ? candidates.getAt(1) : invalid; second = element;
                return;
            }
        }
    } // FindSwapCandidates

    //
    // Node dynamics
    //
    public uint RemoveExcludedElements() //!< Detach all tetras with an uninitialized color from their neighbors and delete them.
    {
        uint element, neighbor, removed, face, colorStart, invalid;
        int color;
        uint count = Connectivity.cols(); colorStart = Colors.begin(); removed = 0; invalid = uint.MaxValue;
        uint slot, faces = (uint)MeshLimits.NBR_NODES;
        for (element = 0; element < count; element++)
        {
            // Only color -1 elements are removed; neighbors colored 0 or up get their back link
            // set to uint.MaxValue, turning that face open, while links in neighbors colored -1 or
            // -2 are left.
            if (Colors.getAt(colorStart + element) == GetUnassignedColor())
            {
                for (face = 0; face < faces; face++)
                {
                    neighbor = FindNeighborIndex(element, face);
                    if (neighbor != invalid)
                    {
                        color = Colors.getAt(colorStart + neighbor);
                        if (color > GetExcludedColor() && color != -1)
                        {
                            slot = FindNeighborSlot(neighbor, element);
                            Neighbors.insertAt(slot, neighbor, invalid);
                        }
                    }
                }
                this.RemoveElement(element);
                removed++;
            }
        }
        // One RebuildAncestors after all removals clears ancestors that pointed at removed
        // elements, which now carry color -2.
        if (removed > 0)
        {
            this.RebuildAncestors();
        }
        return removed;
    }

    public uint FindNeighborSlot(uint element, uint neighbor)
    {
        // Searches the element's neighbor column for neighbor and returns its face slot, or 4 when
        // absent; e.g. column {9, uint.MaxValue, 3, 7} and neighbor 3 give 2. Callers pass the
        // neighbor first to find the slot pointing back.
        uint offset = Neighbors.data_col(element);
        uint slot = 0;
        uint faces = (uint)(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
        uint current = Neighbors.getAt(offset);
        while (slot < faces && current != neighbor)
        {
            slot++;
            offset++;
            // Stops reading at the end of the Neighbors storage so a column near it cannot run
            // over.
            if (offset >= Neighbors.GetSize())
            {
                current = uint.MaxValue;
            }
            else
            {
                current = Neighbors.getAt(offset);
            }
        }
        return slot;
    }

    public bool HasUniqueNeighbors(uint element)
    {
        uint face, other;
        bool unique;
        // True when no two linked faces name the same element; repeated uint.MaxValue entries are
        // allowed. Example: {5, 5, uint.MaxValue, uint.MaxValue} gives false, {5, uint.MaxValue,
        // uint.MaxValue, 8} true.
        uint offset = Neighbors.data_col(element);
        unique = true;
        {
            uint nodes = (uint)(MeshEditor.MeshLimits.NBR_NODES);
            for (face = 0; face < nodes; face++)
            {
                uint neighbor = Neighbors.getAt(offset + face);
                if (neighbor != uint.MaxValue)
                {
                    for (other = face + 1; other < nodes; other++)
                    {
                        uint value = Neighbors.getAt(offset + other);
                        unique &= !(value == neighbor);
                    }
                }
            }
        }
        return unique;
    }

    public static bool HasDistinctRows(dense2D_uint matrix)
    {
        // Same test as HasUniqueNeighbors on every four-row column of a matrix, stopping at the
        // first column that repeats a value; an empty matrix gives true.
        bool distinct;
        uint row, other, column;
        uint start = matrix.begin();
        uint nodes, value;
        uint count = matrix.cols();
        distinct = true;
        uint invalid = uint.MaxValue;
        nodes = (uint)MeshLimits.NBR_NODES;
        if (matrix.empty())
        {
            return distinct;
        }
        for (column = 0; distinct && column < count; column++)
        {
            for (row = 0; row < nodes; row++)
            {
                value = matrix.getAt(start + row);
                if (value != invalid)
                {
                    for (other = row + 1; other < nodes; other++)
                    {
                        uint compared = matrix.getAt(start + other);
                        distinct &= !(compared == value);
                    }
                }
            }
            start += nodes;
        }
        return distinct; // Algorithm correctness.
    }

    public bool AllHaveUniqueNeighbors(uint first, uint last, dense1D_uint elements)
    {
        // Stops at the first element whose neighbors repeat; an empty range gives true.
        for (; first != last; first++)
        {
            uint element = elements.getAt(first);
            if (!this.HasUniqueNeighbors(element))
            {
                return false;
            }
        }
        return true;
    }

    // Search of nodes

    public bool TryGetEdgeAncestor(EdgeKey edge, ref uint ancestor) // Return a tetra containing the edge.
    {
        // Both nodes must lie within Ancestors; otherwise the result is uint.MaxValue and false.
        uint first = edge.ValueAt(0);
        uint second = edge.ValueAt(1);
        ancestor = uint.MaxValue;
        if (first < Ancestors.size() && second < Ancestors.size())
        {
            ancestor = ResolveEdgeAncestor(edge);
        }
        return ancestor != uint.MaxValue;
    }

    public bool HasEdgeAncestor(EdgeKey edge)//!< Check that a tetra containing the edge exists.
    {
        // Discards the element found and keeps only whether one exists.
        uint ancestor = 0;
        return this.TryGetEdgeAncestor(edge, ref ancestor);
    }

    public bool TryFindFacetOwner(Triangle facet, ref uint owner, dense1D_uint elements)
    {
        // Facets of one node return that node's ancestor, of two nodes the edge ancestor; larger
        // facets search the shell around the first two nodes, or the ball when they are equal, and
        // take the first element holding every later node. elements is the search buffer and is
        // overwritten.
        uint local;
        uint count = facet.CountBoundaries();
        dense1D_uint candidates = elements;
        uint pos, element, boundaries, ancestor, offset;
        bool closed = false;
        boundaries = (uint)TetraNodeSet.ElementCounts.NBR_BOUNDARIES;
        owner = uint.MaxValue;
        for (local = 0; local < count; local++)
        {
            // Any node outside Ancestors ends the search with false before anything is collected.
            if (facet.GetNodeAt(local) >= Ancestors.size())
            {
                return false;
            }
        }
        if (count == 1)
        {
            ancestor = Ancestors.getAt(facet.GetNodeAt(0));
            owner = ancestor;
        }
        else if (count == 2)
        {
            this.TryGetEdgeAncestor(new EdgeKey(facet.GetNodeAt(0), facet.GetNodeAt(1)), ref owner);
        }
        else
        {
            if (facet.GetNodeAt(0) != facet.GetNodeAt(1))
            {
                this.CollectEdgeCavityList(new EdgeKey(facet.GetNodeAt(0), facet.GetNodeAt(1)), candidates, ref closed, uint.MaxValue);
            }
            else
            {
                this.CollectCavityFresh(facet.GetNodeAt(0), candidates, ref closed, uint.MaxValue);
            }
            for (pos = candidates.begin(); pos != candidates.end() && owner == uint.MaxValue; pos++)
            {
                element = candidates.getAt(pos);
                offset = GetElementOffset(element);
                // The first two nodes are already in every shell element, so only the third node
                // onward is looked up.
                for (local = 2; local < count; local++)
                {
                    if (TetraNodeSet.IndexOfValueIn2D(facet.GetNodeAt(local), offset, Connectivity) >= boundaries)
                    {
                        break;
                    }
                }
                if (local == count)
                {
                    owner = element;
                }
            }
        }
        return owner != uint.MaxValue;
    }

    public bool EdgeTouchesColored(EdgeKey edge, dense1D_uint elements)
    {
        bool closed = false;
        // True when the shell around the edge holds a colored element; an empty shell gives false.
        this.CollectEdgeCavityList(edge, elements, ref closed, uint.MaxValue);
        return !ReachesColoredElement(elements.begin(), elements.end(), elements);
    }

    public bool FacetTouchesColored(Triangle facet, dense1D_uint elements) //!< filtering nodes.
    {
        // True when an element kept by CollectElementsBelowThreshold is colored; elements is
        // overwritten with those candidates.
        this.CollectElementsBelowThreshold(facet, elements);
        return !ReachesColoredElement(elements.begin(), elements.end(), elements);
    }

    /// <summary>
    /// Builds, for the nodes listed, which live elements from firstElement onward use each of them:
    /// one pass counts uses per node, running totals of the counts give the size of adjacency, and
    /// a second pass writes each element at its node's cursor and advances it.
    /// </summary>
    public void BuildNodeAdjacency(GrowableVector nodes, uint firstElement, dense1D_uint offsets, dense1D_uint adjacency) //!< for visualization.
    {
        dense1D_uint counters;
        uint element, local, offset, write, count, k, j;
        uint elementCount = Connectivity.cols(); offset = 0; uint invalid = uint.MaxValue; counters = new dense1D_uint();
        uint nodesPerElement = (uint)MeshLimits.NBR_NODES;
        offsets.clear(); adjacency.clear();
        offsets.resize(nodes.size() + 3, 0); counters = offsets.sub_vector(2, offsets.size() - 2);
        for (element = firstElement; element < elementCount; element++)
        {
            if (this.TryGetElementOffset(element, ref offset))
            {
                k = 0;
                while (k < nodesPerElement)
                {
                    uint node = Connectivity.getAt(offset);
                    // Nodes not in the list give uint.MaxValue from IndexOf and are skipped.
                    local = nodes.IndexOf(node);
                    if (local != invalid)
                    {
                        count = counters.getAt(local);
                        count++;
                        counters.insert(local, count);
                    }
                    k++;
                    offset++;
                }
            }
        }
        // Example: node counts {2, 1} become running totals {2, 3}, so adjacency gets three
        // entries.
        MeshChecks.PartialSum(counters.begin(), counters.end(), counters, counters.begin(), counters);
        uint total = counters.back();
        adjacency.resize(total);
        counters = offsets.sub_vector(1, offsets.size() - 1);
        for (element = firstElement; element < elementCount; element++)
        {
            if (this.TryGetElementOffset(element, ref offset))
            {
                j = 0;
                while (j < nodesPerElement)
                {
                    uint node = Connectivity.getAt(offset);
                    local = nodes.IndexOf(node);
                    if (local != invalid)
                    {
                        write = counters.getAt(local);
                        uint value = element;
                        adjacency.insert(write, value);
                        write++;
                        counters.insert(local, write);
                    }
                    j++;
                    offset++;
                }
            }
        }
        // The two extra slots reserved at resize are dropped again at the end.
        offsets.pop_back(2);
    }

    public double GetEdgeLength(EdgeKey edge)
    {
        // Delegates to EdgeKey.Distance on Points.
        return edge.Distance(Points);
    }

    public double GetEdgeMetric(EdgeKey edge)
    {
        // Delegates to EdgeKey.Length on Points.
        return edge.Length(Points);
    }

    public double GetEdgeValue(EdgeKey edge, bool flag)
    {
        uint first = edge.ValueAt(0);
        uint second = edge.ValueAt(1);
        // Distance between the edge's two nodes computed by Metrics.ComputeDistance, with flag
        // passed through.
        return Metrics.ComputeDistance(Points, first, second, flag);
    } // GetEdgeValue

    public double GetPairValue(uint first, uint second, bool flag)
    {
        // Same computation as GetEdgeValue for two node indices given directly.
        return Metrics.ComputeDistance(Points, first, second, flag);
    }

    // Stats for visualization.
    public void FillHistogram(histogram histo)
    {
        // Clears the histogram and feeds it GetEdgeValue(edge, false) for each edge the iterator
        // yields over elements colored 0 or up.
        ElementIterator iterator = new ElementIterator(Connectivity, Neighbors, true, new ColorFilter(Colors));
        EdgeKey edge = new EdgeKey(uint.MaxValue, uint.MaxValue);
        int state = 0;
        histo.clear_hits();
        while (iterator.Next(ref edge, ref state))
        {
            double value = this.GetEdgeValue(edge, false);
            histo.process(value);
        }
    }

    public void ComputeMetricStatistics(dense2D_uint elements, bool flag, ref double minimum, ref double maximum, ref double mean)
    {
        // Delegates to Metrics.ComputeStatistics over the given element columns; the three results
        // come back through the ref parameters.
        Metrics.ComputeStatistics(Points, elements, ref minimum, ref maximum, ref mean, flag);
    }

    //
    // Methods to check the color constraint and data structures robustness. Debugging methods.
    //
    public bool IsConsistentlyOriented()/**<Check if there is a neighborhood correspondence between adjacent tetra. 
                       * Only used for correctness tests.*/
    {
        // Fails at once when Connectivity and Neighbors differ in column count; then for each live
        // element and linked face the neighbor must be live, must link back, and the shared face
        // read from both sides must compare as -1.
        uint invalid, element, face, neighborsOffset, neighbor;
        Triangle faceNodes, otherFaceNodes;
        uint slot, nodes;
        uint offset = 0;
        uint otherOffset = 0;
        neighborsOffset = 0;
        uint count = Connectivity.cols();
        invalid = uint.MaxValue;
        faceNodes = new Triangle(invalid);
        otherFaceNodes = new Triangle(invalid);
        nodes = (uint)MeshLimits.NBR_NODES;
        uint triangleBoundaries = (uint)Triangle.ElementCounts.NBR_BOUNDARIES;
        if (Connectivity.cols() != Neighbors.cols())
        {
            return false;
        }
        for (element = 0; element < count; element++)
        {
            if (this.TryGetElementNodes(element, ref offset, ref neighborsOffset))
            {
                face = 0;
                while (face < nodes)
                {
                    neighbor = Neighbors.getAt(neighborsOffset);
                    if (neighbor != invalid)
                    {
                        if (!this.TryGetElementOffset(neighbor, ref otherOffset))
                        {
                            return false;
                        }
                        slot = FindNeighborSlot(neighbor, element);
                        if (slot >= nodes)
                        {
                            return false;
                        }
                        // Any slots past the first three are blanked so earlier faces cannot leave
                        // values behind.
                        if (triangleBoundaries > 3)
                        {
                            ArrayFactory2.FillArray(faceNodes.GetIndices(), invalid);
                            ArrayFactory2.FillArray(otherFaceNodes.GetIndices(), invalid);
                        }
                        TetraNodeSet.CollectFaceNodesAcc(face, offset, Connectivity, 0, faceNodes.GetIndices());
                        TetraNodeSet.CollectFaceNodesAcc(slot, otherOffset, Connectivity, 0, otherFaceNodes.GetIndices());
                        if (Triangle.TriangleCompare.Compare(faceNodes, otherFaceNodes) != -1)
                        {
                            return false;
                        }
                    }
                    face++; neighborsOffset++;
                }
            }
        }
        return true;
    } // IsConsistentlyOriented

    public bool HasConsistentSizes()/**< \brief Test that the size of the main structures is coherent .*/
    {
        // Node arrays must match Points.cols() and element arrays Connectivity.cols();
        // TouchedFlags is not part of the check.
        return (Points.cols() == Ancestors.size()) &&
               (Points.cols() == Metrics.size()) &&
               (Connectivity.cols() == Neighbors.cols()) &&
               (Connectivity.cols() == ShapeQualities.size()) &&
               (Connectivity.cols() == Colors.size());
    }

    public bool AllElementsPositive()/**< Testing that all referenced tetras have non-null positive volume.*/
    {
        uint element;
        bool positive;
        double volume;
        uint offset = 0;
        uint count = Connectivity.cols();
        // Released elements are skipped without reading a volume, so they keep the last value,
        // which starts at 1, and do not fail the test by themselves.
        volume = 1;
        positive = true;
        for (element = 0; element < count; element++)
        {
            if (this.TryGetElementOffset(element, ref offset)) // if the tetra is useful
            {
                volume = TetraNodeSet.TetraVolume(Points, offset, Connectivity);
            }
            positive = volume > 0;
            if (!positive)
            {
                break;
            }
        }
        return positive;
    } // AllElementsPositive

    public bool VerifyStoredQualities()/**< \brief Testing that the recorded shape quality metrics of each tetra is correct. Notice the quality expression.*/
    {
        uint element;
        double stored;
        bool valid;
        ColorFilter filter = new ColorFilter(Colors);
        uint offset = 0;
        uint count = Connectivity.cols();
        valid = true;
        for (element = 0; element < count; element++)
        {
            if (this.TryGetElementOffset(element, ref offset) && filter.IsIndexAllowed(element))
            {
                stored = ShapeQualities.getAt(element);
                double computed = Evaluator.EvaluateNorm(Points, Metrics, new TetraNodeSet(offset, Connectivity));
                // Needs a stored value above 1e-12 and agreement within a relative tolerance; e.g.
                // stored 0.5 allows a difference under 5e-13.
                valid = stored > 0.000000000001 && System.Math.Abs(computed - stored) < 0.000000000001 * stored;
                if (!valid)
                {
                    break;
                }
            }
        }
        return valid;
    } // VerifyStoredQualities

    public bool VerifyBoundaryFaces() //!< Testing that every open face of a valid tetra is marked as boundary.
    {
        uint element, face;
        bool valid;
        Triangle faceNodes;
        uint offset = 0;
        uint invalid;
        uint neighborsOffset = 0;
        uint count = Connectivity.cols();
        faceNodes = new Triangle();
        valid = true;
        invalid = uint.MaxValue;
        for (element = 0; valid && element < count; element++)
        {
            // Only live elements colored 0 or up are checked; each open face must be found in
            // ActiveMarks through IsFacetMarked.
            if (this.TryGetElementNodes(element, ref offset, ref neighborsOffset) && IsElementColored(element)) // if the tetra is useful
            {
                uint boundaries = new TetraNodeSet().BoundaryCountOf(offset);
                for (face = 0; face < boundaries; face++)
                {
                    if (Neighbors.getAt(neighborsOffset + face) == invalid)
                    {
                        ArrayFactory2.FillArray(faceNodes.GetIndices(), invalid);
                        TetraNodeSet.CollectFaceNodesAcc(face, offset, Connectivity, 0, faceNodes.GetIndices());
                        //
                        // Checking if the face belongs to the boundary.
                        //
                        valid = this.IsFacetMarked(faceNodes);
                        if (!valid)
                        {
                            break;
                        }
                    }
                }
            }
        }
        return valid;
    } // VerifyBoundaryFaces

    public bool VerifyAncestry()/**< \brief Testing correctness of ancestors among nodes.*/
    {
        bool valid;
        uint node, element;
        uint offset = 0;
        uint invalid, local, nodes;
        uint nodeCount = Points.cols();
        uint elementCount = Connectivity.cols();
        // Fails at once if Ancestors and Points differ in length.
        valid = Points.cols() == Ancestors.size(); invalid = uint.MaxValue;
        nodes = (uint)MeshLimits.NBR_NODES;
        if (!valid)
        {
            return false;
        }
        for (node = 0; node < nodeCount; node++)
        {
            element = Ancestors.getAt(node);
            if (element != invalid)
            {
                // Each ancestor must be a live element that contains its node.
                valid = this.TryGetElementOffset(element, ref offset) && (TetraNodeSet.IndexOfValueIn2D(node, offset, Connectivity) < nodes);
            }
            if (!valid) { break; }
        }

        for (element = 0; valid && element < elementCount; element++)
        {
            if (this.TryGetElementOffset(element, ref offset))
            {
                for (local = 0; valid && local < nodes; local++)
                {
                    node = Connectivity.getAt(offset);
                    // In the other direction, every node used by a live element must have some
                    // ancestor.
                    valid = node == invalid || !(Ancestors.getAt(node) == invalid);
                    offset++;
                }
                if (!valid)
                {
                    break;
                }
            }
        }
        return valid;
    } // VerifyAncestry

    public bool VerifyTopology(dense1D_uint excluded)
    { // Checking the tetramesh Euler characteristic.
        // For each active node not in excluded, the ball must be closed and hold at least four
        // elements, and the ball size must equal 2 * star - 6, star counting the distinct nodes of
        // the ball including the centre.
        dense1D_uint star;
        bool result;
        uint node, cavitySize;
        dense1D_uint cavity;
        uint starSize, value, dim;
        uint count = Points.cols();
        result = true;
        bool closed = false;
        star = new dense1D_uint();
        cavity = new dense1D_uint();
        uint invalid = uint.MaxValue;
        dim = (uint)MeshLimits.Dimension;
        for (node = 0; node < count; node++)
        {
            // valid node in kernel
            if (Ancestors.getAt(node) != invalid)
            {
                value = node;
                if (ArrayAlgorithms.FindFirstIndex(excluded, (int)excluded.begin(), (int)excluded.end(), value) == excluded.end())
                {
                    //
                    // Checking multiplicity in a container tetrahedra.
                    //
                    this.CollectCavityFresh(node, cavity, ref closed, uint.MaxValue);
                    // closed comes from CollectCavityFresh, so an open ball fails the check at
                    // once.
                    result = closed;
                    if (!result)
                    {
                        break;
                    }
                    cavitySize = cavity.size();
                    result = cavitySize >= dim + 1;
                    if (!result)
                    {
                        break;
                    }
                    star.clear();
                    this.FindIncidentElements(cavity, star.begin(), star);
                    ArrayAlgorithms.SortUintRange(star.begin(), star.end(), star);
                    star.resize(ArrayAlgorithms.RemoveAdjacentDuplicates(star.begin(), star.end(), star) - star.begin());
                    starSize = star.size(); // number of nodes in the star.
                    if (dim == 3)
                    {
                        // Follows from Euler's formula for the closed triangulated surface around
                        // the node: with n = star - 1 surface nodes it has 2n - 4 triangles, one
                        // per element. Example: one node inside a tetra split in four gives star 5
                        // and 4 elements, and 2 * 5 - 6 = 4.
                        result &= (cavitySize == 2 * starSize - 6);
                    }
                    else
                    {
                        result &= (cavitySize == starSize - 1);
                    }
                    if (!result)
                    {
                        break;
                    }
                }
            }
        }
        return result;
    } // VerifyTopology

    public void SetDebugMode(bool enabled)
    {
    }
}
