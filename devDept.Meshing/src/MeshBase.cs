/*
 * Keeps a set of flagged node ids and two hash sets of EdgeKey entries: edges, and a secondary
 * face set, filled from dense index arrays. LoadFromDenseIndices resets all state and sizes the
 * flag list from the largest node id. It then flags the isolated nodes and adds one EdgeKey per
 * connectivity column through AddEdge. nodeFlags is indexed by node id, and hardEntryCount is kept
 * equal to its number of true entries by every method here that sets or clears flags. When
 * validateNodes is set, adding an edge flags its endpoints, and edge lookup also requires both
 * endpoints to be flagged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using devDept.Meshing;

using mesh = devDept.Meshing.Tetramesh;

internal class MeshBase : BoundLimits.NodeMarks
{

    //costruttori

    public MeshBase(bool validate)
    {
        hardEntryCount = 0u;                               //aggiunte nodi a lista nodi effettivi
        validateNodes = validate;
        edgeSet = new System.Collections.Generic.HashSet<EdgeKey>(edgeHasher);//hash set contanente gli spigoli aggiunti
        // Both sets are rebuilt here with their EdgeComparer, replacing the comparer-less sets
        // from the field initializers.
        faceSet = new System.Collections.Generic.HashSet<EdgeKey>(faceHasher);
    }

    //DATI

    //----------------------------------------------------------------------
    // implementa set di spigoli conformi
    //----------------------------------------------------------------------
    protected uint hardEntryCount;                     //numero delle aggiunte nodi a lista nodi effettivi
    /// <summary>
    /// Entry i is true when node i is flagged. Ids at or beyond the list length read as unflagged.
    /// </summary>
    protected System.Collections.Generic.List<bool> nodeFlags = new System.Collections.Generic.List<bool>();
    public EdgeKey.EdgeComparer edgeHasher = new EdgeKey.EdgeComparer(8);
    protected System.Collections.Generic.HashSet<EdgeKey> edgeSet = new System.Collections.Generic.HashSet<EdgeKey>();
    public EdgeKey.EdgeComparer faceHasher = new EdgeKey.EdgeComparer(8);
    protected System.Collections.Generic.HashSet<EdgeKey> faceSet = new System.Collections.Generic.HashSet<EdgeKey>();

    /// <summary>
    /// When true, AddEdge flags both endpoints of every edge it receives, and ContainsEdge also
    /// requires both of them to be flagged.
    /// </summary>
    public bool validateNodes;



    //metodi

    //----------------------------------------------------------------------
    // Auxiliary Functions For Existing Node List
    //----------------------------------------------------------------------
    public virtual void LoadFromTetramesh(mesh.data_type data, bool closeFaces)
    {
        LoadFromDenseIndices(data.isolated_nodes, data.connectB, closeFaces);
    }

    public void LoadFromDenseIndices(dense1D_uint isolatedNodes, dense2D_uint connectivity, bool closeFaces)
    {
        // calcola il numero massimo di nodi di una mesh costituiti dagli isolated_nodes E dalla connettività degli elementi
        uint isolatedBound = 0u;
        uint edgeBound = 0u;
        ResetState();
        // An empty array leaves its bound at 0, so empty input still reserves a capacity of 1.
        if (!isolatedNodes.empty())
        {
            isolatedBound = VectorKernels2.MaximumValueUIntDense(isolatedNodes);
        }
        if (!connectivity.empty())
        {
            edgeBound = VectorKernels2.MaximumValueUIntSegment(connectivity);
        }
        uint nodeBound = Math.Max(isolatedBound, edgeBound);
        // Only Capacity is set. Count stays 0 after ResetState, and FlagNode grows the list as
        // nodes are flagged.
        this.nodeFlags.Capacity = System.Convert.ToInt32(nodeBound) + 1;
        this.edgeHasher.Reserve(System.Convert.ToInt32(connectivity.cols()));//assegna le colonne della connB alla dimensione 
        this.edgeSet = new System.Collections.Generic.HashSet<EdgeKey>(this.edgeHasher);//nuovo hash set con la dimensione appena settata
        this.faceSet = new System.Collections.Generic.HashSet<EdgeKey>(this.faceHasher);
        // Isolated nodes are flagged first. After that, each connectivity column is added as one
        // edge.
        this.FlagNodes(isolatedNodes);
        this.AddEdgesFromColumns(connectivity, closeFaces);
	}

    public virtual void ResetState()
    {
        this.ClearFlags();
        this.ClearSets();
    }

    /// <summary>
    /// unisce i nodi e gli spigoli di un altro insieme
    /// </summary>
    /// <param name="other"></param>
    public void MergeState(FaceCollector other)
    {
        this.MergeFlags(other);
        // Each of the other instance's sets is walked by ConnectivityBuilder.VisitAllNodes with a
        // visitor built over the matching set here: edges go to edgeSet and faces to faceSet.
        ConnectivityBuilder.VisitAllNodes(other.edgeSet, new ConnectivityBuilder.NodeSetVisitor(this.edgeSet));
        ConnectivityBuilder.VisitAllNodes(other.faceSet, new ConnectivityBuilder.NodeSetVisitor(this.faceSet));
    }

    public void ClearFlags()
    {
        this.nodeFlags.Clear();
        this.hardEntryCount = 0;
    }

    public uint GetHardCount()//metodo getter
    {
        return this.hardEntryCount;
    }


    public virtual bool IsNodeFlagged(uint node)
    {
        // The bound check comes first, so an id past the end returns false instead of indexing out
        // of range.
        return node < this.nodeFlags.Count && this.nodeFlags[System.Convert.ToInt32(node)];
    }

    /// <summary>
    /// Returns true only when the node was not flagged before. For example, with 3 entries,
    /// flagging node 5 appends entries 3, 4 and 5 as false, sets entry 5, and raises the count by
    /// one. A repeated call returns false and changes nothing.
    /// </summary>
    public virtual bool FlagNode(uint node)
    {
        bool added = !this.IsNodeFlagged(node);
        if (added)
        {
            if (this.nodeFlags.Count <= node)
            {
                for (int k = this.nodeFlags.Count; k < (node + 1); k++)
                    this.nodeFlags.Add(false);
            }
            this.nodeFlags[System.Convert.ToInt32(node)] = true;
            this.hardEntryCount += 1;
        }
        return added;
    }

    /// <summary>
    /// Walks size() entries starting at begin() through getAt, and returns how many were newly
    /// flagged, so duplicates in the input count once.
    /// </summary>
    public virtual uint FlagNodes(dense1D_uint nodes)
    {
        uint before = this.GetHardCount();
        uint size = nodes.size();
        uint position = nodes.begin();
        uint k = 0;
        while (k < size)
        {
            this.FlagNode(nodes.getAt(position));
            k++;
            position++;
        }
        return (this.GetHardCount() - before);
    }

    /// <summary>
    /// unisce i nodi marcati di un altro insieme
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public uint MergeFlags(FaceCollector other)
    {
        int target, removeIndex, source, addIndex;
        uint k;
        int size;
        uint before = this.GetHardCount();
        // This list is padded with false to the longer of the two lengths before the other's flags
        // are OR-ed in. Nodes already flagged here are not counted again, and the return value is
        // the number newly flagged.
        size = Math.Max(this.nodeFlags.Count, other.nodeFlags.Count);
        for (removeIndex = this.nodeFlags.Count - 1; removeIndex >= size; removeIndex--)
            this.nodeFlags.RemoveAt(removeIndex);
        for (addIndex = this.nodeFlags.Count; addIndex < size; addIndex++)
            this.nodeFlags.Add(false);
        target = 0;
        source = 0;
        k = 0;
        while (k < other.nodeFlags.Count)
        {
            if (other.nodeFlags[source] && !this.nodeFlags[target])
            {
                this.nodeFlags[target] = true;
                this.hardEntryCount += 1;
            }
            k++;
            target++;
            source++;
        }
        return (this.GetHardCount() - before);
    }

    /// <summary>
    /// Only writes true into the caller's list, over the shorter of the two lengths. Entries
    /// already true in flags are never cleared, and the tail of the longer list is ignored.
    /// </summary>
    public void CopyFlagsInto(System.Collections.Generic.List<bool> flags)
    {
        uint count = System.Convert.ToUInt32(Math.Min(this.nodeFlags.Count, flags.Count));
        int source = 0;
        int target = 0;
        uint k = 0;
        while (k < count)
        {
            if (this.nodeFlags[source])
                flags[target] = true;
            k++;
            source++;
            target++;
        }
    }


    /// <summary>
    /// Returns one past the highest flagged id, or 0 when none is flagged. For flags [T, F, T, F,
    /// F], the two trailing false entries are dropped and 3 is returned.
    /// </summary>
    public uint GetActiveNodeCount()
    {
        int index;
        int count = (index = this.nodeFlags.Count);
        while (count != 0 && !this.nodeFlags[--index])
            count--;
        return System.Convert.ToUInt32(count);
    }

    /// <summary>
    /// Appends flagged ids in ascending order, without clearing nodes first.
    /// </summary>
    public void CollectFlaggedNodes(dense1D_uint nodes)
    {
        int count = this.nodeFlags.Count;
        int index = 0;
        uint node = 0;
        while (node < count)
        {
            if (this.nodeFlags[index])
                nodes.push_back(node);
            node++;
            index++;
        }
    }

    /// <summary>
    /// Same ascending walk, handing each flagged id to filter.Add.
    /// </summary>
    public void VisitFlaggedNodes(MeshUtils.UniqueIndexFilter filter)
    {
        int count = this.nodeFlags.Count;
        int index = 0;
        uint node = 0;
        while (node < count)
        {
            if (this.nodeFlags[index])
                filter.Add(node);
            node++;
            index++;
        }
    }

    public HashSet<EdgeKey> GetEdgeSet()
    {
        return this.edgeSet;
    }

    public uint GetEntryCount()
    {
        // Counts both sets, so AddEdge and AddEdgesFromColumns report growth of either one.
        return (uint)(this.edgeSet.Count + this.faceSet.Count);
    }

    public override bool ContainsEdge(EdgeKey edge)
    {
        // With validateNodes false, only edgeSet membership decides. faceSet is never consulted.
        return (!this.validateNodes || (this.IsNodeFlagged(edge.ValueAt(0u)) && this.IsNodeFlagged(edge.ValueAt(1u)))) && this.edgeSet.Contains(edge);
    }

    public virtual bool AddEdge(EdgeKey edge, bool closeFaces)
    {
        uint before = this.GetEntryCount();
        Tuple<EdgeKey,bool> result = new Tuple<EdgeKey,bool>(new EdgeKey(),false);
        if (this.validateNodes)
        {
            // Endpoints are flagged even when the edge then fails IsValid.
            this.FlagNode(edge.ValueAt(0u));
            this.FlagNode(edge.ValueAt(1u));
        }
        if (edge.IsValid())
        {
            result = new Tuple<EdgeKey, bool>(edge, this.edgeSet.Add(edge));
            if (result.Item2)
            {
                this.edgeHasher.Count++;
                // After the count increment, if the hasher asks for a rehash, the set is emptied
                // and every key re-added from a copy. This makes HashSet recompute each stored
                // hash through edgeHasher.
                if (this.edgeHasher.NeedsRehash())
                {
                    System.Collections.Generic.HashSet<EdgeKey> copy = new HashSet<EdgeKey>(this.edgeSet);
                    this.edgeSet.Clear();
                    HashSet<EdgeKey>.Enumerator iterator = copy.GetEnumerator();
                    while (iterator.MoveNext())
                    {
                        EdgeKey current = iterator.Current;
                        this.edgeSet.Add(current);
                    }
                }
            }
            // A face entry is recorded only when closeFaces is set, the edge was already in
            // edgeSet, and edgeHasher.LastKey's first value equals this edge's second value. The
            // face set is then rehashed in the same way.
            if (closeFaces && !result.Item2 && (this.edgeHasher.LastKey.ValueAt(0u) == edge.ValueAt(1u)) && this.faceSet.Add(edge))
            {
                this.faceHasher.Count++;
                if (this.faceHasher.NeedsRehash())
                {
                    HashSet<EdgeKey> copy = new HashSet<EdgeKey>(this.faceSet);
                    this.faceSet.Clear();
                    HashSet<EdgeKey>.Enumerator iterator = copy.GetEnumerator();
                    while (iterator.MoveNext())
                    {
                        EdgeKey current = iterator.Current;
                        this.faceSet.Add(current);
                    }
                }
            }
        }
        // True when either set grew.
        return (this.GetEntryCount() > before);
    }


    public uint AddEdgesFromColumns(dense2D_uint connectivity, bool closeFaces)
    {
        uint offset, column;
        uint before = this.GetEntryCount();
        // Each column becomes one EdgeKey built at that column's start offset. The offset starts
        // at data() and advances by ld() per column. The result is the number of entries added to
        // both sets together.
        uint columns = connectivity.cols();
        uint stride = connectivity.ld();
        offset = connectivity.data();
        column = 0;
        while (column < columns)
        {
            this.AddEdge(new EdgeKey(offset, (dense1D_uint)connectivity), closeFaces);
            column++;
            offset += stride;
        }
        return (this.GetEntryCount() - before);
    }


    public void ClearSets()
    {
        if (edgeSet != null) { this.edgeSet.Clear(); }
        if (faceSet != null) { this.faceSet.Clear(); }
    }

    /// <summary>
    /// rimuove uno spigolo dagli insiemi di spigoli
    /// </summary>
    /// <param name="edge"></param>
    public virtual void RemoveEdge(EdgeKey edge)
    {
        // Removes the edge from both sets. Its endpoint flags stay set, and the hasher counts are
        // not decreased.
        this.edgeSet.Remove(edge);
        this.faceSet.Remove(edge);
    }

    public virtual uint AddEdgesFromMatrix(dense2D_uint connectivity, bool closeFaces)
    {
        return this.AddEdgesFromColumns(connectivity, closeFaces);
    }


    //! for summary statistics
    public virtual void SaveInputCounts(mesh.data_type data)
    {
        // The edge count covers edgeSet only, so face entries are not included.
        data.hard_nodes_in = this.hardEntryCount;
        data.hard_edges_in = System.Convert.ToUInt32(this.edgeSet.Count);
    }

    public virtual void SaveOutputCounts(mesh.data_type data)
    {
        data.hard_nodes_out = this.hardEntryCount;
        data.hard_edges_out = System.Convert.ToUInt32(this.edgeSet.Count);
    }
}
