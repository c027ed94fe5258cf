/*
 * Represents a triangular mesh element as three node indices into the columns of a coordinate
 * matrix, and provides connectivity queries, geometric measures, point location and
 * segment-triangle intersection for it. Most of the work is done by static helpers that take a
 * coordinate matrix, a start offset and a connectivity array. The same code therefore serves a
 * single element, where the instance methods pass offset 0 and the element's own indices, or any
 * element stored in a flat connectivity array. Where the code numbers edges, local edge k joins
 * the two nodes other than local node k, in the cyclic order of the table {1, 2, 0, 1}. Point
 * location runs from ClassifyPoint through a 2D or 3D local-coordinate solver to a barycentric
 * test, and ProjectEdgeWithFlags builds on it by intersecting a segment's line with the triangle
 * plane and then clipping against the edges. A nested comparer and comparison class let triangles
 * with the same nodes in either orientation count as equal in hash sets.
 */
using System;
using System.Collections.Generic;
using devDept.Meshing;
using static System.Convert;
using static System.Math;

sealed partial class Triangle
    : ElementNode
{
    #region public const enum

    /// <summary>
    /// NBR_EDGES and NBR_EX_EDGES are defined through NBR_BOUNDARIES, so all four members equal 3;
    /// an enum member may refer to one declared after it.
    /// </summary>
    public enum ElementCounts
    {
        NBR_NODES = 3,
        NBR_EDGES = NBR_BOUNDARIES,
        NBR_EX_EDGES = NBR_BOUNDARIES,
        NBR_BOUNDARIES = 3,
    };

    #endregion

    #region public methods
    #region constructors

    /// <summary>
    /// All three indices start at 0, the default for a new uint array, until a caller fills them.
    /// </summary>
    public Triangle() { indices = new uint[ 3 ]; }

    /// <summary>
    /// Repeats one node in every slot, so HasDistinctNodes is false for the result.
    /// </summary>
    public Triangle(uint val) { indices = new uint[ ] { val, val, val }; }

    public Triangle(uint val0, uint val1, uint val2) { indices = new uint[ ] { val0, val1, val2 }; }

    /// <summary>
    /// The edge's two node indices go to slots 0 and 1 through CopyPair and the extra node goes to
    /// slot 2, so the edge becomes local edge 2, the one opposite slot 2.
    /// </summary>
    public Triangle(EdgeKey n, uint other) {
        indices = new uint[ 3 ];
        VectorKernels.CopyPair(0U, n.GetIndices(), 0U, indices);
        indices[2] = other;
    }

    /// <summary>
    /// Fills the three slots from the index table through copy_n, with num_row as the source
    /// argument and a count of 3.
    /// </summary>
    public Triangle(uint num_row, dense2D_uint other) {
        indices = new uint[ 3 ];
        VectorKernels.copy_n(num_row, other, 0U, indices, 3U);
    }

    #endregion
    #region invariant

    /// <summary>
    /// These four counts all evaluate to 3: NBR_EDGES and NBR_NODES are both 3, and
    /// CountBoundariesAt ignores its argument.
    /// </summary>
    public uint GetBoundaryTotal() { return ToUInt32((uint)ElementCounts.NBR_EDGES); }

    public uint GetBoundaryCount() { return ToUInt32((uint)ElementCounts.NBR_NODES); }

    public uint CountBoundaries() { return ToUInt32((uint)ElementCounts.NBR_EDGES); }

    public uint CountBoundariesAt(uint i) { return ToUInt32((uint)ElementCounts.NBR_NODES); }

    /// <summary>
    /// Passes 3 through ToUInt16 before it widens back to uint, so the value is still 3.
    /// </summary>
    public static uint GetBoundaryCountUShort() { return ToUInt16((uint)ElementCounts.NBR_NODES); }

    /// <summary>
    /// Returns the first member, in the set's enumeration order, whose nodes all occur in this
    /// triangle; an empty set or no match gives null. With three distinct nodes on each side, this
    /// means the same node set in any order or orientation.
    /// </summary>
    public Triangle FindAdjacentInSet(System.Collections.Generic.HashSet<Triangle> s) {
        foreach ( Triangle t in s )
            if ( ContainsAllNodes(t) != null ) {
                return t;
            }
        return null;
    }

    /// <summary>
    /// Checks that every node of the other triangle appears among this triangle's nodes, in any
    /// order. Returns the other triangle on success and null on the first node that is not found.
    /// The loop reads other.GetIndices() up to this triangle's length, so both node arrays must hold three
    /// entries.
    /// </summary>
    public Triangle ContainsAllNodes(Triangle other) {
        int i, j;

        for ( i = 0; i < indices.Length; i++ ) {
            for ( j = 0; j < indices.Length; j++ ) {
                if ( other.GetIndices()[i] == indices[j] ) {
                    break;
                }
            }
            // j reaches the array length only when the inner loop ran to the end without a break,
            // which means other's node i matched none of ours. Example: ours (4, 7, 9) and other
            // (9, 4, 7) find every node and return other; other (9, 4, 8) returns null at i = 2.
            if ( j == indices.Length ) {/*not found*/
                return null;
            }
        }

        return other;
    } /*ContainsAllNodes*/

    /// <summary>
    /// Reads the stored slot directly; i must be 0, 1 or 2, otherwise the array access throws.
    /// </summary>
    public uint GetNodeAt(uint i) { return indices[i]; }

    /// <summary>
    /// Returns the local slot (0 to 2) of the given global node, or uint.MaxValue when the node is
    /// absent; with a repeated node the lowest slot wins.
    /// </summary>
    public uint IndexOfNode(uint lindex) { return FindLocalIndex(lindex, 0U, indices); }

    public bool HasNode(uint nodeIndex) { return ContainsNode(nodeIndex, 0U, indices); }

    /// <summary>
    /// Returns a new key holding the nodes of local edge lindex, the edge opposite that slot:
    /// lindex 0 gives slots 1 and 2, lindex 1 gives slots 2 and 0, and lindex 2 gives slots 0 and
    /// 1.
    /// </summary>
    public EdgeKey GetNeighbors(uint lindex)
    {
        EdgeKey ret_val = new EdgeKey();

        GatherEdgeNodesFromArray(lindex, 0U, indices, 0U, ret_val.GetIndices());
        return ret_val;
    }

    /// <summary>
    /// Gives the local slot of the node that is not on the given edge, or uint.MaxValue when the
    /// edge is not one of this triangle's edges.
    /// </summary>
    public uint IndexOfOppositeNode(EdgeKey which) { return ComputeOppositeNode(which.ValueAt(0U), which.ValueAt(1U), 0U, indices); }

    /// <summary>
    /// Does the same gathering as GetNeighbors, but writes into the array returned by the caller's
    /// edge key instead of a new key.
    /// </summary>
    public void SetNeighbors(uint lindex, EdgeKey edge) { GatherEdgeNodesFromArray(lindex, 0U, indices, 0U, edge.GetIndices()); }

    /// <summary>
    /// Reverses orientation: (a, b, c) becomes (c, b, a), which TriangleCompare.Compare reports as
    /// -1 against the original.
    /// </summary>
    public void SwapFirstAndLast() { ArrayAlgorithms.SwapUintArrayElements(0U, 2U, indices); }

    /// <summary>
    /// The two swaps, in this order, turn (a, b, c) into (b, a, c) and then into (b, c, a). That is
    /// a cyclic shift that keeps orientation, so Compare against the original gives 1.
    /// </summary>
    public void RotateNodes() {
        ArrayAlgorithms.SwapUintArrayElements(0U, 1U, indices);
        ArrayAlgorithms.SwapUintArrayElements(1U, 2U, indices);
    }

    /// <summary>
    /// False when any node index repeats, as for a triangle built with the single-value
    /// constructor.
    /// </summary>
    public bool HasDistinctNodes()
    {
        return HasDistinctEntries(0U, indices);
    }

    /// <summary>
    /// Writes the triangle normal into area. The argument is ref because ComputeGradient may
    /// replace the caller's array with a different one, so callers must read the result from their
    /// variable after the call.
    /// </summary>
    public void ComputeEdgeValues(dense2D coordinates, ref double[ ] area) {
        ComputeGradient(coordinates, 0U, indices, ref area);
    } /*ComputeEdgeValues*/

    /// <summary>
    /// Computes the same normal as ComputeEdgeValues, then scales it with NormalizeArray.
    /// </summary>
    public void ComputeEdgeVectors(dense2D coordinates, ref double[ ] area) {
        ComputeNormalizedGradient(coordinates, 0U, indices, ref area);
    } /*ComputeEdgeVectors*/

    /// <summary>
    /// Works like ComputeEdgeVectors but reads node positions from a fixed-size matrix.
    /// </summary>
    public void ComputeFixedEdges(matrix_fixed coordinates, ref double[ ] area) {
        ComputeNormalizedFixedGradient(coordinates, 0U, indices, ref area);
    } /*ComputeFixedEdges*/

    /// <summary>
    /// Finds the longest edge. max_edge_index receives its local edge number (edge k is opposite
    /// node k). After the Sqrt, max_squared_edge_length holds that edge's plain length rather than
    /// its square.
    /// </summary>
    public void FindClosestNodeDistance(dense2D coordinates, ref uint max_edge_index, ref double max_squared_edge_length) {
        FindMaxProduct(coordinates, 0U, indices, ref max_edge_index, ref max_squared_edge_length);
        max_squared_edge_length = Sqrt(max_squared_edge_length);
    }
    /// <summary>
    /// Returns the longest edge length. Example: nodes (0,0), (3,0), (0,4) give squared lengths 25,
    /// 16 and 9 for edges 0, 1 and 2, so the result is 5.
    /// </summary>
    public double MeasureDistance(dense2D coordinates) {
        uint max_edge_index = 0;
        double max_squared_edge_length = 0;
        FindClosestNodeDistance(coordinates, ref max_edge_index, ref max_squared_edge_length);
        return max_squared_edge_length;
    }
    /// <summary>
    /// Returns the doubled triangle area from ComputeTriangleMeasure: signed for two-row
    /// coordinates, non-negative for three rows.
    /// </summary>
    public double ComputeEdgeMetric(dense2D coordinates) {
        return ComputeTriangleMeasure(coordinates, 0U, indices);
    } /*ComputeEdgeMetric*/

    /// <summary>
    /// Returns the perimeter; the 3-4-5 triangle above gives 12.
    /// </summary>
    public double ComputeEdgeCost(dense2D coordinates) {
        return ComputeEdgeLengthSum(coordinates, 0U, indices);
    }

    /// <summary>
    /// Returns the smallest, over the three nodes, of each node's squared height to the line
    /// through the other two; a collapsed triangle gives 0.
    /// </summary>
    public double ComputeEdgeScore(dense2D coordinates) {
        return ComputeMinAngle(coordinates, 0U, indices);
    } /*ComputeEdgeScore*/

    /// <summary>
    /// Returns the ComputeFixedQuality shape ratio, clamped to [-1, 1], reached through
    /// ComputeMaxAngle.
    /// </summary>
    public double GetDistanceTo(dense2D c) { return ComputeMaxAngle(c, 0U, indices); }

    /// <summary>
    /// The override reports the same shape ratio as GetDistanceTo.
    /// </summary>
    public override double ComputeAngle(dense2D c) { return GetDistanceTo(c); }

    /// <summary>
    /// The first array is the point being located and the second receives its local coordinates.
    /// tolerance2 serves as the classification tolerance, and bounded picks the barycentric test
    /// (true) or the distance-to-edge test (false); the result is true only for code -1.
    /// </summary>
    public bool CheckPointInside(dense2D coordinates, double[ ] xi, double[ ] eta, double tolerance2, bool bounded) {
        return IsPointInsideTriangle(coordinates, 0U, indices,
                                xi, eta,
                                tolerance2,
                                bounded);
    } /*CheckPointInside*/

    /// <summary>
    /// Calls ComputeCircumcenter: eta receives the circumcenter, and xi receives the squared
    /// circumradius, or double.MaxValue for a nearly collinear triangle. The length of eta sets how
    /// many coordinates are used.
    /// </summary>
    public void ComputeBarycentric(dense2D coordinates, ref double xi, double[ ] eta) {
        ComputeCircumcenter(coordinates, 0U, indices, ref xi, eta);
    }

    /// <summary>
    /// Computes the same centroid as ProjectOntoMesh, reading nodes from a fixed-size matrix.
    /// </summary>
    public void ProjectOntoFixed(matrix_fixed coordinates, double[ ] eta) {
        ComputeFixedSegmentAverage(coordinates, 0U, indices, eta);
    }

    /// <summary>
    /// Writes the centroid, the plain average of the three node columns, into eta; the length of
    /// eta sets how many components are averaged.
    /// </summary>
    public void ProjectOntoMesh(dense2D coordinates, double[ ] eta) {
        ComputeSegmentAverage(coordinates, 0U, indices, eta);
    }

    /// <summary>
    /// Intersects the line through the two edge nodes with the triangle plane, after copying three
    /// components of each node column. xi receives the intersection point and tolerance2 its line
    /// parameter (0 at the first node, 1 at the second). The result is false for a parallel line or
    /// a collapsed triangle.
    /// </summary>
    public bool TryProjectEdge(dense2D coordinates, EdgeKey point, double[ ] xi, ref double tolerance2) {
        double[ ] p1 = ArrayFactory.CreateColumnVector(coordinates.data_col(point.ValueAt(0U)), (dense1D)coordinates, 3U);
        double[ ] p2 = ArrayFactory.CreateColumnVector(coordinates.data_col(point.ValueAt(1U)), (dense1D)coordinates, 3U);
        return TryComputeProjection(coordinates,
                                 0U,
                                 indices,
                                 p1, p2,
                                 ref xi,
                                 ref tolerance2);
    } /*TryProjectEdge*/

    /// <summary>
    /// Does the same plane intersection as TryProjectEdge, with the line given directly by point
    /// (parameter 0) and line (parameter 1); xi_on_line receives the intersection point.
    /// </summary>
    public bool TryRefineEdge(dense2D coordinates, double[ ] point, double[ ] line, double[ ] xi_on_line, ref double tolerance) {
        return TryComputeProjection(coordinates,
                                   0U,
                                   indices,
                                   point, line,
                                   ref xi_on_line,
                                   ref tolerance);
    }

    /// <summary>
    /// True when the edge's segment meets this triangle according to ProjectEdgeWithFlags and the
    /// edge is not one of the triangle's own edges. x is the tolerance, and bounded chooses whether
    /// it is relative to the segment length.
    /// </summary>
    public bool TestEdgeCrossing(dense2D coordinates, EdgeKey point, double x, bool bounded) {
        return IsEdgeInside(coordinates, 0U, indices, point, x, bounded);
    } /*TestEdgeCrossing*/

    /// <summary>
    /// Checks the three entries starting at node; any two equal entries give false. The array must
    /// hold index node + 2.
    /// </summary>
    public static bool HasDistinctEntries(uint node, uint[ ] number) {
        return number[node] != number[node + 1]
             && number[node] != number[node + 2]
             && number[node + 1] != number[node + 2];
    } /*HasDistinctEntries*/

    /// <summary>
    /// Runs the same check over a 2D index table, addressed by flat position through getAt.
    /// </summary>
    public static bool HasDistinctEntriesIn(uint node, dense2D_uint number) {
        return number.getAt(node) != number.getAt(node + 1U)
            && number.getAt(node) != number.getAt(node + 2U)
            && number.getAt(node + 1U) != number.getAt(node + 2U);
    } /*HasDistinctEntriesIn*/

    /// <summary>
    /// Tests slots in the order 0, 1, 2 and stops at the first match, so for (5, 5, 7) node 5
    /// yields 0; uint.MaxValue marks absence.
    /// </summary>
    public static uint FindLocalIndex(uint num, uint num_index, uint[ ] number) {
        uint iloc = uint.MaxValue;

        if ( num == number[num_index] ) {
            iloc = 0;
        }
        else if ( num == number[num_index + 1U] ) {
            iloc = 1;
        }
        else if ( num == number[num_index + 2U] ) {
            iloc = 2;
        }

        return iloc;
    } /*FindLocalIndex*/

    public static bool ContainsNode(uint num, uint num_index, uint[ ] number) {
        return num == number[num_index]
            || num == number[num_index + 1]
            || num == number[num_index + 2];
    } /*ContainsNode*/

    /// <summary>
    /// Wrapper that takes the edge as a key and returns the same slot as ComputeOppositeNode.
    /// </summary>
    public static uint FindOppositeIndex(EdgeKey which, uint num_index, uint[ ] number) {
        return ComputeOppositeNode(which.ValueAt(0U), which.ValueAt(1U), num_index, number);
    }

    /// <summary>
    /// The local slots sum to 0 + 1 + 2 = 3, so 3 minus the two edge slots is the remaining slot.
    /// Example: number (4, 7, 9) with edge (9, 4) gives slots 2 and 0, so the result is 1. Equal
    /// edge nodes, or a node not in the triangle, give uint.MaxValue. With a repeated node, as in
    /// (4, 4, 9) with edge (4, 9), the result is slot 1, which holds node 4 of the edge.
    /// </summary>
    public static uint ComputeOppositeNode(uint num1, uint num2, uint num_index, uint[ ] number) {
        uint ip1 = FindLocalIndex(num1, num_index, number);
        uint ip2 = FindLocalIndex(num2, num_index, number);
        uint ret_val = uint.MaxValue;

        if ( num1 != num2 && ip1 != uint.MaxValue && ip2 != uint.MaxValue ) {
            ret_val = 3U - ip1 - ip2;
        }
        return ret_val;
    } /*ComputeOppositeNode*/

    /// <summary>
    /// Appends the two nodes of local edge i (the edge opposite slot i) at positions count and
    /// count + 1, then returns count + 2, so several edges can be packed into one buffer by
    /// chaining the returned count. The four-entry table m lets i + 1 wrap without a modulo; i must
    /// be 0 to 2.
    /// </summary>
    public static uint GatherEdgeNodes(uint i, uint index, dense2D_uint data, uint count, uint[ ] node) {
        uint[ ] m = new uint[ ] {
            1,
            2,
            0,
            1
        };

        node[count] = data[index + m[i]];
        count++;
        node[count] = data[index + m[i + 1U]];
        count++;

        return count;
    } /*GatherEdgeNodes*/

    /// <summary>
    /// Identical to GatherEdgeNodes, but reads the connectivity from a plain array.
    /// </summary>
    public static uint GatherEdgeNodesFromArray(uint i, uint index, uint[ ] data, uint count, uint[ ] node) {
        uint[ ] m = new uint[ ] {
            1,
            2,
            0,
            1
        };

        node[count] = data[index + m[i]];
        count++;
        node[count] = data[index + m[i + 1U]];
        count++;

        return count;
    } /*GatherEdgeNodesFromArray*/

    /// <summary>
    /// Passes its arguments and result straight through GatherEdgeNodes.
    /// </summary>
    public static uint CopyEdgeNodes(uint i, uint index, dense2D_uint data, uint count, uint[ ] node) {
        return GatherEdgeNodes(i,
                            index,
                            data,
                            count,
                            node);
    } /*CopyEdgeNodes*/

    /// <summary>
    /// Passes straight through GatherEdgeNodesFromArray; ProjectEdgeWithFlags uses it to fetch each
    /// edge in turn.
    /// </summary>
    public static uint CopyEdgeNodesFromArray(uint i, uint index, uint[ ] data, uint count, uint[ ] node) {
        return GatherEdgeNodesFromArray(i,
                            index,
                            data,
                            count,
                            node);
    } /*CopyEdgeNodesFromArray*/

    /// <summary>
    /// Uses the same algorithm as ComputeGradient, reading node columns from a fixed-size matrix,
    /// including the possible rebinding of area to qvec.
    /// </summary>
    public static void ComputeFixedGradient(matrix_fixed coordinates, uint index, uint[ ] number, ref double[ ] area) {
        uint p0 = coordinates.data_col(number[index]),
                p1 = coordinates.data_col(number[index + 1]),
                p2 = coordinates.data_col(number[index + 2]);
        double[ ] pvec = new double[ 3 ],
                qvec = new double[ 3 ];

        VectorKernels.DifferenceTriple(p0, coordinates, p2, coordinates, 0U, pvec);
        VectorKernels.DifferenceTriple(p1, coordinates, p2, coordinates, 0U, qvec);

        VectorKernels.DifferenceTriple(p1, coordinates, p0, coordinates, 0U, area);

        double pnorm = VectorKernels2.SquaredNormArray(pvec);
        double qnorm = VectorKernels2.SquaredNormArray(qvec);

        if ( VectorKernels2.SquaredNormArray(area) > Min(pnorm, qnorm) ) {
            VectorKernels.CrossProduct(0U, pvec, 0U, qvec, 0U, area);
        }
        else {
            VectorKernels.CrossProduct(0U, pvec, 0U, area, 0U, qvec);
            area = qvec;
        }
    } /*ComputeFixedGradient*/

    /// <summary>
    /// Computes the triangle normal, whose length is twice the area, for nodes p0, p1, p2 taken at
    /// offset index. pvec = p0 − p2, qvec = p1 − p2, and area first holds p1 − p0. Both branches
    /// give the same vector in exact arithmetic, because (p0 − p2) × (p1 − p0) = (p0 − p2) × (p1 −
    /// p2); the test only chooses which pair of edge vectors enters the cross product.
    /// </summary>
    public static void ComputeGradient(dense2D coordinates, uint index, uint[ ] number, ref double[ ] area) {
        uint p0 = coordinates.data_col(number[index]),
                p1 = coordinates.data_col(number[index + 1]),
                p2 = coordinates.data_col(number[index + 2]);
        double[ ] pvec = new double[ 3 ],
                qvec = new double[ 3 ];

        VectorKernels.DifferenceTriple(p0, coordinates, p2, coordinates, 0U, pvec);
        VectorKernels.DifferenceTriple(p1, coordinates, p2, coordinates, 0U, qvec);

        VectorKernels.DifferenceTriple(p1, coordinates, p0, coordinates, 0U, area);

        double pnorm = VectorKernels2.SquaredNormArray(pvec);
        double qnorm = VectorKernels2.SquaredNormArray(qvec);

        // When p1 − p0 is longer than the shorter of the other two edges, the two edges meeting at
        // p2 are crossed; otherwise p0 − p2 is crossed with p1 − p0.
        if ( VectorKernels2.SquaredNormArray(area) > Min(pnorm, qnorm) ) {
            VectorKernels.CrossProduct(0U, pvec, 0U, qvec, 0U, area);
        }
        else {
            // The result lands in qvec and area is rebound to it. The caller's variable then
            // points at qvec, while the array it passed in keeps p1 − p0.
            VectorKernels.CrossProduct(0U, pvec, 0U, area, 0U, qvec);
            area = qvec;
        }
    } /*ComputeGradient*/

    /// <summary>
    /// Normalizes after the ref call, so the scaling applies to whichever array ComputeGradient
    /// left in area.
    /// </summary>
    public static void ComputeNormalizedGradient(dense2D coordinates, uint index, uint[ ] number, ref double[ ] area) {
        ComputeGradient(coordinates, index, number, ref area);
        VectorKernels2.NormalizeArray(area);
    } /*ComputeNormalizedGradient*/

    /// <summary>
    /// Fixed-matrix counterpart of ComputeNormalizedGradient: it normalizes the array
    /// ComputeFixedGradient leaves in area.
    /// </summary>
    public static void ComputeNormalizedFixedGradient(matrix_fixed coordinates, uint index, uint[ ] number, ref double[ ] area) {
        ComputeFixedGradient(coordinates, index, number, ref area);
        VectorKernels2.NormalizeArray(area);
    } /*ComputeNormalizedFixedGradient*/

    /// <summary>
    /// Squared lengths of first, second and third edges of element
    /// </summary>
    /// <param name="index">Begin index of element connectivity</param>
    public static void ComputeEdgeProducts(dense2D coordinates,
                                 uint index,
                                 uint[ ] number,
                                 ref double squared_length0,
                                 ref double squared_length1,
                                 ref double squared_length2) {
        // Edge k is opposite node k, matching GatherEdgeNodes. Distances run over
        // coordinates.rows() components, so the same code serves 2D and 3D.
        uint p0 = coordinates.data_col(number[index]),
                p1 = coordinates.data_col(number[index + 1U]),
                p2 = coordinates.data_col(number[index + 2U]);

        squared_length0 = VectorKernels.SquaredDistanceRange(p1, coordinates, p2, coordinates, coordinates.rows());
        squared_length1 = VectorKernels.SquaredDistanceRange(p2, coordinates, p0, coordinates, coordinates.rows());
        squared_length2 = VectorKernels.SquaredDistanceRange(p0, coordinates, p1, coordinates, coordinates.rows());
    } /*ComputeEdgeProducts*/

    /// <summary>
    /// Picks the longest edge from the squared lengths. The comparisons are strict, so ties keep
    /// the lower edge number; an equilateral triangle reports edge 0.
    /// </summary>
    public static void FindMaxProduct(dense2D coordinates, uint index, uint[ ] number, ref uint max_edge_index, ref double max_squared_edge_length) {
        double n0 = 0, n1 = 0, n2 = 0;
        ComputeEdgeProducts(coordinates, index, number, ref n0, ref n1, ref n2);
        max_edge_index = 0U;
        max_squared_edge_length = n0;
        if ( n1 > max_squared_edge_length ) {
            max_squared_edge_length = n1;
            max_edge_index = 1U;
        }
        if ( n2 > max_squared_edge_length ) {
            max_squared_edge_length = n2;
            max_edge_index = 2U;
        }
    }
    /// <summary>
    /// Sums of three lenghts of element
    /// </summary>
    public static double ComputeEdgeLengthSum(dense2D coordinates, uint index, uint[ ] number) {
        double n0 = 0, n1 = 0, n2 = 0;
        ComputeEdgeProducts(coordinates, index, number, ref n0, ref n1, ref n2);
        return Sqrt(n0) + Sqrt(n1) + Sqrt(n2);
    } /*ComputeEdgeLengthSum*/

    /// <summary>
    /// Fills column 0 of edges with p0 − p2 and column 1 with p1 − p2, using edges.rows()
    /// components. A 2×2 matrix thus holds planar edge vectors and a 3×2 matrix spatial ones.
    /// Connectivity is read from the 2D index table by flat position.
    /// </summary>
    public static void BuildFixedSystem(dense2D coordinates, uint index, dense2D_uint number, matrix_fixed edges) {
        VectorKernels.DifferenceRange(coordinates.data_col(number.getAt(index)), coordinates,
                                      coordinates.data_col(number.getAt(index + 2U)), coordinates,
                                      edges.data_col(0U), edges, edges.rows());
        VectorKernels.DifferenceRange(coordinates.data_col(number.getAt(index + 1U)), coordinates,
                                      coordinates.data_col(number.getAt(index + 2U)), coordinates,
                                      edges.data_col(1U), edges, edges.rows());
    } /*BuildFixedSystem*/

    /// <summary>
    /// Builds the same edge matrix, with connectivity taken from a plain array.
    /// </summary>
    public static void BuildFixedSystemFromArray(dense2D coordinates, uint index, uint[ ] number, matrix_fixed edges) {
        VectorKernels.DifferenceRange(coordinates.data_col(number[index]), coordinates,
                                      coordinates.data_col(number[index + 2U]), coordinates,
                                      edges.data_col(0U), edges, edges.rows());
        VectorKernels.DifferenceRange(coordinates.data_col(number[index + 1U]), coordinates,
                                      coordinates.data_col(number[index + 2U]), coordinates,
                                      edges.data_col(1U), edges, edges.rows());
    } /*BuildFixedSystemFromArray*/

    /// <summary>
    /// Returns the 2D cross product of the two edge columns, which is the doubled signed area:
    /// positive when nodes 0, 1, 2 run counterclockwise. Example: p0 = (1, 0), p1 = (0, 1), p2 =
    /// (0, 0) give columns (1, 0) and (0, 1) and a result of 1.
    /// </summary>
    public static double ComputeFixedArea(matrix_fixed edges) {
        uint e0 = edges.data_col(0U),
                e1 = edges.data_col(1U);
        double ret_val;
        double n0 = VectorKernels2.SquaredNormPairMatrix(e0, edges);
        double n1 = VectorKernels2.SquaredNormPairMatrix(e1, edges);

        // Both formulas equal e0 × e1 in exact arithmetic, because the second is e0 × (e1 − e0).
        // The test on the squared length of e1 − e0, the edge p1 − p0, picks which form is
        // evaluated.
        if ( VectorKernels.SquaredDistancePair(e1, edges, e0, edges) >= Min(n0, n1) ) {
            ret_val = edges[e0] * edges[e1 + 1U] - edges[e0 + 1U] * edges[e1];
        }
        else {
            ret_val = edges[e0] * (edges[e1 + 1U] - edges[e0 + 1U]) - edges[e0 + 1U] * (edges[e1] - edges[e0]);
        }
        return ret_val;
    } /*ComputeFixedArea*/

    /// <summary>
    /// Returns the doubled area of a spatial triangle from its 3×2 edge matrix, as the square root
    /// of CrossNormSquared, so the result is never negative. third holds e1 − e0, the edge p1 − p0,
    /// and as in ComputeFixedArea the two branches use e0 × e1 or e0 × (e1 − e0).
    /// </summary>
    public static double ComputeFixedLength(matrix_fixed edges) {
        uint e0 = edges.data_col(0U);
        double ret_val;
        uint e1 = edges.data_col(1U);
        double[ ] third = new double[ 3 ];

        VectorKernels.DifferenceTriple(e1, edges, e0, edges, 0U, third);
        double n0 = VectorKernels2.SquaredNormTripleMatrix(e0, edges);
        double n1 = VectorKernels2.SquaredNormTripleMatrix(e1, edges);

        if ( VectorKernels2.SquaredNormTripleArray(0U, third) >= Min(n0, n1) ) {
            ret_val = VectorKernels.CrossNormSquared(e0, edges, e1, edges);
        }
        else {
            ret_val = VectorKernels.CrossNormSquared(e0, edges, 0U, third);
        }
        ret_val = Sqrt(ret_val);
        return ret_val;
    } /*ComputeFixedLength*/

    /// <summary>
    /// Returns the doubled area (signed in 2D through ComputeFixedArea, non-negative in 3D) and
    /// writes the three edge lengths, sorted from longest to shortest, into length0, length1 and
    /// length2.
    /// </summary>
    public static double ComputeFixedNorms(matrix_fixed edges, ref double length0, ref double length1, ref double length2) {
        uint e0 = edges.data_col(0U),
                e1 = edges.data_col(1U);
        double[ ] third = new double[ 3 ];
        double ret_val = 0d;

        if ( edges.rows() == 2U ) {
            length0 = Sqrt(VectorKernels2.SquaredNormPairMatrix(e0, edges));
            length1 = Sqrt(VectorKernels2.SquaredNormPairMatrix(e1, edges));
            length2 = Sqrt(VectorKernels.SquaredDistancePair(e1, (dense2D)edges, e0, (dense2D)edges));
            ret_val = ComputeFixedArea(edges);
        }
        else {
            VectorKernels.DifferenceTriple(edges.data_col(1U), edges, edges.data_col(0U), edges, 0U, third);
            length0 = VectorKernels2.SquaredNormTripleMatrix(edges.data_col(0U), edges);
            length1 = VectorKernels2.SquaredNormTripleMatrix(edges.data_col(1U), edges);
            length2 = VectorKernels2.SquaredNormTripleArray(0U, third);
            length0 = Sqrt(length0);
            length1 = Sqrt(length1);
            length2 = Sqrt(length2);

            // The lengths are already square-rooted here; comparing them gives the same order as
            // comparing squared lengths.
            if ( length2 >= Min(length0, length1) ) {
                ret_val = VectorKernels.CrossNormSquared(e0, edges, e1, edges);
            }
            else {
                ret_val = VectorKernels.CrossNormSquared(e0, edges, 0U, third);
            }
            ret_val = Sqrt(ret_val);
        }

        // Three compare-and-swap steps sort the lengths in descending order. Example: (3, 4, 5)
        // becomes (4, 3, 5), then (4, 5, 3), then (5, 4, 3).
        if ( length0 < length1 ) {
            ArrayAlgorithms.SwapValues(ref length0, ref length1);
        }
        if ( length1 < length2 ) {
            ArrayAlgorithms.SwapValues(ref length1, ref length2);
        }
        if ( length0 < length1 ) {
            ArrayAlgorithms.SwapValues(ref length0, ref length1);
        }
        return ret_val;
    } /*ComputeFixedNorms*/

    /// <summary>
    /// Returns the doubled area: signed, from ComputeFixedArea, for two-row coordinates, and
    /// non-negative, from ComputeFixedLength, otherwise. The row count of coordinates selects the
    /// size of the edge matrix.
    /// </summary>
    public static double ComputeTriangleMeasure(dense2D coordinates, uint index, uint[ ] number) {
        double ret_val = 0;

        if ( coordinates.rows() == 2U ) {
            matrix_fixed edges = new matrix_fixed(2U, 2U);
            BuildFixedSystemFromArray(coordinates, index, number, edges);
            ret_val = ComputeFixedArea(edges);
        }
        else {
            matrix_fixed edges = new matrix_fixed(3U, 2U);
            BuildFixedSystemFromArray(coordinates, index, number, edges);
            ret_val = ComputeFixedLength(edges);
        }
        return ret_val;
    } /*ComputeTriangleMeasure*/

    /// <summary>
    /// Squared distance from a node to the line through two other nodes, in plane
    /// </summary>
    /// <param name="loc">Coordinate column of the node</param>
    /// <param name="n0">Coordinate column of the first line node</param>
    /// <param name="n1">Coordinate column of the second line node</param>
    private static double SquaredHeight2D(uint loc, uint n0, uint n1, dense2D coordinates) {
        double[ ] a = new double[ 2 ],
                b = new double[ 2 ];
        double ret_val = 0;

        // Swaps so that n0 is the line node nearer to loc; the offset b is then taken from the
        // nearer end.
        if ( VectorKernels.SquaredDistancePair(loc, coordinates, n1, coordinates) < VectorKernels.SquaredDistancePair(loc, coordinates, n0, coordinates) ) {
            ArrayAlgorithms.SwapValues(ref n0, ref n1);
        }

        VectorKernels.DifferencePair(n1, coordinates, n0, coordinates, 0U, a);
        VectorKernels.DifferencePair(loc, coordinates, n0, coordinates, 0U, b);
        double n = VectorKernels2.SquaredNormArray(a);

        // The squared 2D cross product divided by the squared base length is the squared height.
        // Example: loc (0, 4) with the line (0, 0) to (3, 0) gives a = (3, 0), b = (0, 4), cross
        // 12, and 144 / 9 = 16. A zero-length base skips the division and returns 0, because the
        // cross product is then 0.
        ret_val = VectorKernels.Cross2D(0U, a, 0U, b);
        ret_val *= ret_val;
        if ( n > 0 ) {
            ret_val /= n;
        }
        return ret_val;
    } /*SquaredHeight2D*/

    /// <summary>
    /// Spatial counterpart of SquaredHeight2D: the nearer line node becomes n0, and CrossScalar(u,
    /// v) is divided by the squared length of u unless the base has zero length.
    /// </summary>
    private static double SquaredHeight3D(uint loc, uint n0, uint n1, dense2D coordinates) {
        double[ ] u = new double[ 3 ],
                v = new double[ 3 ];

        if ( VectorKernels.SquaredDistanceTriple(loc, coordinates, n1, coordinates) < VectorKernels.SquaredDistanceTriple(loc, coordinates, n0, coordinates) ) {
            ArrayAlgorithms.SwapValues(ref n0, ref n1);
        }

        VectorKernels.DifferenceTriple(n1, coordinates, n0, coordinates, 0U, u);
        VectorKernels.DifferenceTriple(loc, coordinates, n0, coordinates, 0U, v);
        double ret_val,
                n = VectorKernels2.SquaredNormArray(u);

        ret_val = VectorKernels.CrossScalar(u, v);
        if ( n > 0 ) {
            ret_val /= n;
        }
        return ret_val;
    } /*SquaredHeight3D*/

    /// <summary>
    /// distortion_form is the local node, 0 to 2. The other two nodes are taken through the table m
    /// in the same cyclic order as GatherEdgeNodes. The result is that node's squared height to the
    /// opposite edge's line, computed in 2D or 3D according to the row count.
    /// </summary>
    public static double ComputeVertexAngle(dense2D coordinates, uint index, uint[ ] number, uint distortion_form) {
        uint[ ] m = new uint[ ] {
            1,
            2,
            0,
            1
        };
        double ret_val;
        uint n0 = coordinates.data_col(number[index + distortion_form]),
                n1 = coordinates.data_col(number[index + m[distortion_form]]),
                n2 = coordinates.data_col(number[index + m[distortion_form + 1U]]);

        ret_val = 0;
        if ( coordinates.rows() == 2 ) {
            ret_val = SquaredHeight2D(n0, n1, n2, coordinates);
        }
        else {
            ret_val = SquaredHeight3D(n0, n1, n2, coordinates);
        }
        return ret_val;
    } /*ComputeVertexAngle*/

    /// <summary>
    /// Loops over the three nodes (NBR_BOUNDARIES) and keeps the smallest value; because it starts
    /// from double.MaxValue, any finite result replaces the start value.
    /// </summary>
    public static double ComputeMinAngle(dense2D coordinates, uint index, uint[ ] number) {
        double reg_min = double.MaxValue,
                cdis;

        for ( uint i = ToUInt32((uint)ElementCounts.NBR_BOUNDARIES), j = 0; j < i; j++ ) {
            cdis = ComputeVertexAngle(coordinates, index, number, j);
            if ( cdis < reg_min ) {
                reg_min = cdis;
            }
        }  /*j*/
        return reg_min;
    } /*ComputeMinAngle*/

    /// <summary>
    /// Writes the circumcenter into drv, whose length sets the dimension, and the squared
    /// circumradius into area. Example: p0 = (2, 0), p1 = (0, 2), p2 = (0, 0) give u = (2, 0), v =
    /// (0, 2), uu = vv = 4 and uv = 0. The Gram system then gives l = m = 1, so drv = (1, 1)
    /// relative to p2, area = 2, and drv ends as (1, 1).
    /// </summary>
    public static void ComputeCircumcenter(dense2D coordinates, uint index, uint[ ] number, ref double area, double[ ] /*output*/drv) {
        uint dim = (uint)drv.Length;
        uint p0 = coordinates.data_col(number[index]),
                p1 = coordinates.data_col(number[index + 1U]),
                p2 = coordinates.data_col(number[index + 2U]);
        double[ ] u = new double[ drv.Length ],
                v = new double[ drv.Length ];

        VectorKernels.DifferenceRange(p0, coordinates, p2, coordinates, 0U, u, dim);
        VectorKernels.DifferenceRange(p1, coordinates, p2, coordinates, 0U, v, dim);
        VectorKernels.DifferenceRange(p1, coordinates, p0, coordinates, 0U, drv, dim);
        double uu = VectorKernels2.SquaredNormArray(u);
        double vv = VectorKernels2.SquaredNormArray(v);
        double ww = VectorKernels2.SquaredNormArray(drv);

        // When p1 − p0 is strictly the shortest edge, the base moves to p0: u becomes p2 − p0 and
        // v a copy of p1 − p0. Both vectors then again start at the node that p2 now refers to.
        if ( ww < uu && ww < vv ) {
            v = ArrayFactory.CreateColumnVector(0U, drv);
            VectorKernels2.NegateArrayRange(u);
            vv = ww;
            p2 = p0;
        }

        double uv = VectorKernels.DotAll(u, v);
        // det is the Gram determinant uu·vv − uv², which equals the squared norm of u × v. It is
        // compared with uv² scaled by 1e-12, so nearly collinear nodes set area = double.MaxValue
        // and leave drv holding p1 − p0.
        double det = uu * vv - uv * uv;

        if ( det < 1e-12 * uv * uv ) {
            area = double.MaxValue;
            return;
        }

        double inv_det = 1D / det;
        double l = 0D,
                m = 0D;

        // StepSolver.Solve receives the Gram entries uu, uv, vv, the factor 1/det and the
        // right-hand side uu, vv. drv = 0.5·(l·u + m·v) is the offset from the base node, its
        // squared norm is stored in area, and adding the base node's coordinates turns drv into a
        // position.
        StepSolver.Solve(uu, uv, vv, inv_det, uu, vv, ref l, ref m, 2U);
        VectorKernels.ScaleInto(0.5 * l, u, drv);
        VectorKernels.ScaleRangeAdd(0.5 * m, 0U, v, 0U, drv);
        area = VectorKernels2.SquaredNormArray(drv);
        VectorKernels.AddInPlaceRange(p2, coordinates, 0U, drv, dim);
    } /*ComputeCircumcenter*/

    /// <summary>
    /// Computes the shape ratio 3.4641016151377544 · A / (L · P), where A is the doubled area from
    /// ComputeFixedNorms, L the longest edge and P the perimeter, clamped to [-1, 1]. An
    /// equilateral triangle of side 1 gives A = 0.8660, L = 1, P = 3, and a ratio of about 1. A
    /// flat triangle gives 0, and in 2D clockwise nodes give a negative value.
    /// </summary>
    private static double ComputeFixedQuality(matrix_fixed edges) {
        double ret_val = 0d,
                co = 3.4641016151377544;
        double l0 = 0d,
                l1 = 0d,
                l2 = 0d;
        double area = ComputeFixedNorms(edges, ref l0, ref l1, ref l2);
        double perimeter = l2 + l1 + l0;

        l0 *= perimeter;
        // A zero longest edge means all nodes coincide; the ratio then stays 0 instead of dividing
        // by zero.
        if ( l0 > 0d ) {
            ret_val = co * (area / l0);
        }
        if ( ret_val > 1d ) {
            ret_val = 1d;
        }
        if ( ret_val < -1d ) {
            ret_val = -1d;
        }
        return ret_val;
    } /*ComputeFixedQuality*/

    /// <summary>
    /// Computes the same shape ratio as ComputeMaxAngle, with connectivity read from the 2D index
    /// table; the row count only selects a 2×2 or 3×2 edge matrix.
    /// </summary>
    public static double ComputeMeasureFromDense(dense2D coordinates, uint index, dense2D_uint number) {
        double ret_val = 0;

        if ( coordinates.rows() == 2U ) {
            matrix_fixed edges = new matrix_fixed(2U, 2U);
            BuildFixedSystem(coordinates, index, number, edges);
            ret_val = ComputeFixedQuality(edges);
        }
        else {
            matrix_fixed edges = new matrix_fixed(3U, 2U);
            BuildFixedSystem(coordinates, index, number, edges);
            ret_val = ComputeFixedQuality(edges);
        }
        return ret_val;
    } /*ComputeMeasureFromDense*/

    /// <summary>
    /// Returns the ComputeFixedQuality shape ratio for the element at offset index in a plain
    /// connectivity array.
    /// </summary>
    public static double ComputeMaxAngle(dense2D coordinates, uint index, uint[ ] number) {
        double ret_val = 0;

        if ( coordinates.rows() == 2U ) {
            matrix_fixed edges = new matrix_fixed(2U, 2U);
            BuildFixedSystemFromArray(coordinates, index, number, edges);
            ret_val = ComputeFixedQuality(edges);
        }
        else {
            matrix_fixed edges = new matrix_fixed(3U, 2U);
            BuildFixedSystemFromArray(coordinates, index, number, edges);
            ret_val = ComputeFixedQuality(edges);
        }
        return ret_val;
    } /*ComputeMaxAngle*/

    /// <summary>
    /// Computes the centroid: each output component is the mean of that component over the three
    /// nodes. Unlike the other helpers, node numbers are passed to seg directly rather than through
    /// data_col.
    /// </summary>
    public static void ComputeSegmentAverage(dense2D coordinates, uint index, uint[ ] number, double[ ] out_drv) {
        uint i, dim = (uint)out_drv.Length;
        uint p0 = number[index],
                p1 = number[index + 1U],
                p2 = number[index + 2U];
        dense2D.segment_type drv0 = coordinates.seg(p0),
                drv1 = coordinates.seg(p1),
                drv2 = coordinates.seg(p2);

        for ( i = 0U; i < dim; i++ ) {
            out_drv[i] = 0.3333333333333333 * (drv0[i] + drv1[i] + drv2[i]);
        } /*i*/
    } /*ComputeSegmentAverage*/

    /// <summary>
    /// Computes the same centroid, with node segments read from a fixed-size matrix.
    /// </summary>
    public static void ComputeFixedSegmentAverage(matrix_fixed coordinates, uint index, uint[ ] number, double[ ] out_drv) {
        uint i, dim = Convert.ToUInt32(out_drv.Length);
        uint p0 = number[index],
                p1 = number[index + 1U],
                p2 = number[index + 2U];
        matrix_fixed.segment_type drv0 = coordinates.seg(p0),
                drv1 = coordinates.seg(p1),
                drv2 = coordinates.seg(p2);

        for ( i = 0U; i < dim; i++ ) {
            out_drv[i] = 0.3333333333333333 * (drv0[i] + drv1[i] + drv2[i]);
        } /*i*/
    } /*ComputeFixedSegmentAverage*/

    /// <summary>
    /// Computes the local coordinates of a point in a planar triangle.
    /// </summary>
    ///<param name="index">Start index in connectivity array</param>
    ///<param name="point">Point to locate</param>
    ///<param name="out_drv">Output local coordinates</param>
    /// <returns>Double signed area of triangle</returns>
    public static double ComputeProjectionDistance(dense2D coordinates, uint index, uint[ ] number, double[ ] point, ref double[ ] out_drv) {
        uint p0 = coordinates.data_col(number[index]),
                p1 = coordinates.data_col(number[index + 1]),
                p2 = coordinates.data_col(number[index + 2]);
        double phi;
        double[ ] x0 = new double[ 2 ],
                x1 = new double[ 2 ],
                x2 = new double[ 2 ];
        bool reorient = false;

        // x0 = p0 − p2 and x1 = p1 − p2 are the local axes from p2. xi[0] and xi[1] are therefore
        // the weights of nodes 0 and 1, and node 2 has weight 1 − xi[0] − xi[1].
        VectorKernels.DifferencePair(p0, coordinates, p2, coordinates, 0U, x0);
        VectorKernels.DifferencePair(p1, coordinates, p2, coordinates, 0U, x1);
        VectorKernels.DifferencePair(p1, coordinates, p0, coordinates, 0U, x2);
        double r0 = VectorKernels2.SquaredNormArray(x0);
        double r1 = VectorKernels2.SquaredNormArray(x1);
        double r2 = VectorKernels2.SquaredNormArray(x2);

        // If p1 − p0 is strictly the shortest edge, it replaces x1 as the second axis. The cross
        // product below is unchanged, and the flag tells the end of the method to convert the
        // solved coefficients back.
        if ( r2 < r0 && r2 < r1 ) {
            x1 = ArrayFactory.CreateColumnVector(0U, x2);
            r1 = r2;
            reorient = true;
        }

        // phi is the doubled signed area, so clockwise nodes give a negative value, which
        // ClassifyPoint rejects.
        phi = x0[0] * x1[1] - x0[1] * x1[0];
        double invert;

        invert = 0D;
        ArrayFactory.CreateColumnVector(out_drv, invert);
        // A point equal to node 0 or node 1 gets the exact coordinates (1, 0) or (0, 1) without
        // solving; a point equal to node 2 goes through the solve.
        if ( VectorKernels.EqualsPoint(0U, point, p0, coordinates) ) {
            invert = 1D;
            out_drv[0] = invert;
            return phi;
        }
        if ( VectorKernels.EqualsPoint(0U, point, p1, coordinates) ) {
            invert = 1D;
            out_drv[1] = invert;
            return phi;
        }

        // Zero area returns 0 with out_drv still zero, and ClassifyPoint treats this as
        // degenerate.
        if ( phi == 0 ) {
            return 0;
        }
        double inv_phi = 1D / phi;
        VectorKernels.DifferencePair(0U, point, p2, coordinates, 0U, x2);
        double e = x0[0],
                f = x0[1],
                g = x1[0],
                h = x1[1],
                j = x2[0],
                k = x2[1];
        double l = out_drv[0],
                m = out_drv[1];

        MatrixSolver.Solve2(e, f,
                   g, h,
                   inv_phi, j,
                   k, ref l, ref m, 2U);
        out_drv[0] = l;
        out_drv[1] = m;

        // With x1 = p1 − p0, point − p2 = l(p0 − p2) + m(p1 − p0) = (l − m)(p0 − p2) + m(p1 − p2).
        // Subtracting m therefore restores the weight of node 0, while m stays the weight of node
        // 1.
        if ( reorient ) {
            l = out_drv[0];
            out_drv[0] = l - out_drv[1];
        }
        return phi;
    } /*ComputeProjectionDistance*/

    /// <summary>
    /// Spatial version of ComputeProjectionDistance: it finds the local coordinates of the point's
    /// projection onto the triangle plane from the normal equations of the axes x0 and x1. It
    /// returns the square root of the Gram determinant r0·r1 − r01², the doubled area, which is
    /// never negative; a return of 0 signals a degenerate triangle.
    /// </summary>
    public static double ComputeProjectionNorm(dense2D coordinates, uint index, uint[ ] number, double[ ] point, ref double[ ] out_drv) {
        uint p0 = coordinates.data_col(number[index]),
                p1 = coordinates.data_col(number[index + 1]),
                p2 = coordinates.data_col(number[index + 2]);
        double[ ] x0 = new double[ 3 ],
                x1 = new double[ 3 ],
                x2 = new double[ 3 ];
        bool reorient = false;

        VectorKernels.DifferenceTriple(p0, coordinates, p2, coordinates, 0U, x0);
        VectorKernels.DifferenceTriple(p1, coordinates, p2, coordinates, 0U, x1);
        VectorKernels.DifferenceTriple(p1, coordinates, p0, coordinates, 0U, x2);
        double r0 = VectorKernels2.SquaredNormArray(x0);
        double r1 = VectorKernels2.SquaredNormArray(x1);
        double r2 = VectorKernels2.SquaredNormArray(x2);

        if ( r2 < r0 && r2 < r1 ) {
            x1 = ArrayFactory.CreateColumnVector(0U, x2);
            r1 = r2;
            reorient = true;
        }

        double r01 = VectorKernels.DotAll(x0, x1);
        double phi = r0 * r1 - r01 * r01;
        double invert;

        invert = 0D;
        ArrayFactory.CreateColumnVector(out_drv, invert);
        if ( VectorKernels.EqualsPoint2(0U, point, p0, coordinates) ) {
            invert = 1D;
            out_drv[0] = invert;
            return Sqrt(phi);
        }
        if ( VectorKernels.EqualsPoint2(0U, point, p1, coordinates) ) {
            invert = 1D;
            out_drv[1] = invert;
            return Sqrt(phi);
        }

        // Rejects near-degenerate triangles by comparing the Gram determinant with r0·r1 scaled by
        // 1e-12, a test that does not depend on the triangle's size.
        if ( phi <= 1e-12 * r0 * r1 ) {
            return 0;
        }
        double g,
                h;
        double j = 1.0 / phi;

        VectorKernels.DifferenceTriple(0U, point, p2, coordinates, 0U, x2);
        // g and h are the dot products of point − p2 with the two axes; they form the right-hand
        // side of the normal equations, which StepSolver.Solve solves with 1/phi.
        g = VectorKernels.DotAll(x2, x0);
        h = VectorKernels.DotAll(x2, x1);
        double k = out_drv[0],
                m = out_drv[1];

        StepSolver.Solve(r0, r01, r1,
                   j, g, h, ref k, ref m, 2U);
        out_drv[0] = k;
        out_drv[1] = m;
        // Applies the same back-conversion as the planar version.
        if ( reorient ) {
            k = out_drv[0];
            out_drv[0] = k - out_drv[1];
        }
        return Sqrt(phi);
    } /*ComputeProjectionNorm*/

    /// <summary>
    /// Finds the smallest local coordinate of a point in the triangle.
    /// </summary>
    /// <param name="xi">Local coordinates of the point</param>
    /// <returns>Int value code location</returns>
    public static int FindMinBarycentric(double[ ] xi, double eps) {
        // Returns the slot with the smallest value, or -1 when none is below -eps. The third
        // coordinate, 1 − xi[0] − xi[1], is multiplied by 0.7071067811865476 before the
        // comparison, and ties keep the lower slot. Examples with eps = 1e-6: (0.2, 0.3) gives
        // third 0.354 and returns -1; (0.6, 0.6) gives third -0.141 and returns 2. A negative eps
        // such as -1e-12 requires every value to be at least 1e-12.
        int index = 0;
        double smallest, third;

        smallest = xi[0];
        if ( xi[1] < smallest ) {
            index = 1;
            smallest = xi[1];
        }
        third = (1 - (xi[0] + xi[1])) * 0.7071067811865476;
        if ( third < smallest ) {
            index = 2;
            smallest = third;
        }
        return smallest < -eps ? index : -1;
    } /*FindMinBarycentric*/

    /// <summary>
    /// Turns the local coordinates into distances to the three edge lines before the test: each
    /// weight is multiplied by the doubled area over the opposite edge length, since that ratio is
    /// the height onto that edge. eps is therefore an absolute distance. Returns -3 when any length
    /// or the area is not positive; otherwise returns the slot of the most negative distance, or
    /// -1.
    /// </summary>
    public static int ClassifyBarycentric(double[ ] xi, double eps, double a, double b, double c, double area) {
        int index = 0;
        double smallest;
        double[ ] il = {
            0D,
            0D,
            0D
        };

        if ( a <= 0 || b <= 0 || c <= 0 || area <= 0 ) {
            return Convert.ToInt32(-3);
        }
        il[0] = xi[0] * (area / a);
        il[1] = xi[1] * (area / b);
        smallest = il[0];

        if ( il[1] < smallest ) {
            index = 1;
            smallest = il[1];
        }
        il[2] = (1 - (xi[0] + xi[1])) * (area / c);
        if ( il[2] < smallest ) {
            index = 2;
            smallest = il[2];
        }
        return smallest < -eps ? index : -1;
    } /*ClassifyBarycentric*/

    /// <summary>
    /// Return codes: -3 when the projection reports no positive area or ClassifyBarycentric rejects
    /// its inputs, -1 when the point lies inside within eps, and 0, 1 or 2 naming the most violated
    /// coordinate otherwise. point.Length picks the 2D or 3D solver, and xi receives the
    /// coordinates in both cases.
    /// </summary>
    public static int ClassifyPoint(dense2D coordinates, uint index, uint[ ] number, double[ ] point, double[ ] xi, double eps, bool bounded) {
        double ar;

        ar = point.Length == 2 ? ComputeProjectionDistance(coordinates, index, number, point, ref xi) : ComputeProjectionNorm(coordinates, index, number, point, ref xi);
        if ( ar <= 0 ) {
            return Convert.ToInt32(-3);
        }

        int ret_val;

        // With bounded set, eps applies directly to the local coordinates; the other branch
        // rescales them to distances, so eps is a length there.
        if ( bounded ) {
            return FindMinBarycentric(xi, eps);
        }
        else {
            uint n0 = coordinates.data_col(number[index]),
                    n1 = coordinates.data_col(number[index + 1U]),
                    n2 = coordinates.data_col(number[index + 2U]);

            // Edge lengths are taken over the coordinate dimension.
            double a = VectorKernels.Distance(n1, coordinates, n2, coordinates, coordinates.rows());
            double b = VectorKernels.Distance(n2, coordinates, n0, coordinates, coordinates.rows());
            double c = VectorKernels.Distance(n0, coordinates, n1, coordinates, coordinates.rows());

            ret_val = ClassifyBarycentric(xi, eps, a, b, c, ar);
            return ret_val;
        }
    } /*ClassifyPoint*/

    /// <summary>
    /// Under planarity assumption function evaluates the local triangle coordinates.
    /// </summary>
    public static void SetBarycentric(uint i,//index
                                 double x,
                                 double[ ] xi) {
        // Maps a parameter x along local edge i, running between the nodes that GatherEdgeNodes
        // gives for that edge, to local coordinates. Edge 0 runs from node 1 to node 2, so node 1
        // keeps 1 − x; edge 1 runs from node 2 to node 0, so node 0 gets x; any other i is treated
        // as edge 2, from node 0 to node 1. Example: i = 2, x = 0.25 gives (0.75, 0.25).
        switch ( i ) {
            case 0: {
                xi[0] = 0;
                xi[1] = 1 - x;
                break;
            }
            case 1: {
                xi[0] = x;
                xi[1] = 0;
                break;
            }
            default: {
                xi[0] = 1 - x;
                xi[1] = x;
                break;
            }
        }
    } /*SetBarycentric*/

    /// <summary>
    /// Codes -3 and 0 to 2 all count as outside.
    /// </summary>
    public static bool IsPointInsideTriangle(dense2D coordinates, uint index, uint[ ] number, double[ ] point, double[ ] xi, double eps, bool bounded) {
        return ClassifyPoint(coordinates, index, number, point, xi, eps, bounded) == -1;
    } /*IsPointInsideTriangle*/

    /// <summary>
    /// Squared normal distance from point to the plane of the triangle.
    /// </summary>
    /// <returns>Squared normal distance</returns>
    public static double ComputeWeightedDistance(dense2D coordinates, uint index, uint[ ] number, double[ ] point) {
        double[ ] area;
        uint p0 = coordinates.data_col(number[index]),
                p1 = coordinates.data_col(number[index + 1U]),
                p2 = coordinates.data_col(number[index + 2U]);
        area = new double[ 3 ];
        uint resid_index = 0,
                area_index = 0;

        // The normal comes from ComputeGradient, which may rebind area. Its squared length is zero
        // only for a collapsed triangle, and that case returns 0.
        ComputeGradient(coordinates,
                    index,
                    number,
                    ref area);

        double area_l = VectorKernels2.SquaredNormArray(area);

        if ( area_l == 0 ) {
            return 0;
        }

        double ret_val = 0;

        // (point − node)·n is the same for all three nodes in exact arithmetic, because the nodes
        // lie in the plane. The smallest square is kept and divided by the squared normal length,
        // giving the squared distance to the plane.
        ret_val = VectorKernels.DifferenceDotTriple(resid_index, point, p0, coordinates, area_index, area);
        ret_val *= ret_val;

        double r1 = VectorKernels.DifferenceDotTriple(resid_index, point, p1, coordinates, area_index, area);

        r1 *= r1;
        double r2 = VectorKernels.DifferenceDotTriple(resid_index, point, p2, coordinates, area_index, area);

        r2 *= r2;
        ret_val = MeshUtils.MinOfThree(ret_val, r1, r2);

        return ret_val / area_l;
    } /*ComputeWeightedDistance*/

    /// <summary>
    /// Returns the signed distance from the point to the triangle plane, positive on the side the
    /// normal points to. It is measured from the node nearest the point, with ties going to node 2,
    /// and a collapsed triangle returns 0.
    /// </summary>
    public static double ComputeMinDistance(dense2D coordinates, uint index, uint[ ] number, double[ ] point) {
        double r0, r1, r2;
        double[ ] area;
        uint p0 = coordinates.data_col(number[index]),
                p1 = coordinates.data_col(number[index + 1U]),
                p2 = coordinates.data_col(number[index + 2U]);
        area = new double[ 3 ];
        uint resid_index = 0,
                area_index = 0;

        ComputeGradient(coordinates,
                    index,
                    number,
                    ref area);

        double areasq = VectorKernels2.SquaredNormArray(area);

        if ( areasq == 0 ) {
            return 0;
        }

        r0 = VectorKernels.SquaredDistanceTriple(resid_index, point, p0, coordinates);
        r1 = VectorKernels.SquaredDistanceTriple(resid_index, point, p1, coordinates);
        r2 = VectorKernels.SquaredDistanceTriple(resid_index, point, p2, coordinates);

        double p;

        if ( r0 < r1 && r0 < r2 ) {
            p = VectorKernels.DifferenceDotTriple(resid_index, point, p0, coordinates, area_index, area);
        }
        else if ( r1 < r0 && r1 < r2 ) {
            p = VectorKernels.DifferenceDotTriple(resid_index, point, p1, coordinates, area_index, area);
        }
        else {
            p = VectorKernels.DifferenceDotTriple(resid_index, point, p2, coordinates, area_index, area);
        }
        p /= Sqrt(areasq);
        return p;
    } /*ComputeMinDistance*/

    /// <summary>
    /// Intersects the line from node_coord (parameter 0) to on_line (parameter 1) with the triangle
    /// plane. On a crossing, tolerance receives the line parameter and dot_prod receives 0. For a
    /// parallel line, tolerance is double.MaxValue and dot_prod is the squared distance of the
    /// nearer endpoint to the plane; a collapsed triangle gives double.MaxValue and 0.
    /// </summary>
    public static void ComputeClosestPoint(dense2D coordinates, uint index, uint[ ] number, double[ ] node_coord, double[ ] on_line, double sq_line_length, ref double tolerance, ref double dot_prod) {
        double[ ] area;
        uint i,
                j,
                p0 = coordinates.data_col(number[index]),
                p1 = coordinates.data_col(number[index + 1U]),
                p2 = coordinates.data_col(number[index + 2U]);

        area = new double[ 3 ];
        i = j = 0U;

        ComputeGradient(coordinates, index, number, ref area);

        double area2;

        area2 = VectorKernels2.SquaredNormArray(area);

        if ( area2 == 0 ) {
            tolerance = double.MaxValue;
            dot_prod = 0;
            return;
        }

        double t0, t1, t2;

        t0 = VectorKernels.SquaredDistanceTriple(j, node_coord, p0, coordinates);
        t1 = VectorKernels.SquaredDistanceTriple(j, node_coord, p1, coordinates);
        t2 = VectorKernels.SquaredDistanceTriple(j, node_coord, p2, coordinates);

        // tolerance here is d = (start − node)·n for the node nearest the start point: the start's
        // signed distance to the plane, scaled by the normal length.
        if ( t0 < t1 && t0 < t2 ) {
            tolerance = VectorKernels.DifferenceDotTriple(j, node_coord, p0, coordinates, i, area);
        }
        else if ( t1 < t0 && t1 < t2 ) {
            tolerance = VectorKernels.DifferenceDotTriple(j, node_coord, p1, coordinates, i, area);
        }
        else {
            tolerance = VectorKernels.DifferenceDotTriple(j, node_coord, p2, coordinates, i, area);
        }

        // n is the change in that scaled distance along the whole line. The test against line
        // length and normal length is scale-free: the line counts as crossing when the cosine
        // between line and normal exceeds 1e-12.
        double n = VectorKernels.DifferenceDotTriple(0U, on_line, j, node_coord, i, area);

        if ( n * n > 1e-24 * sq_line_length * area2 ) {
            // Solving d + t·n = 0 gives t = −d / n. Example: start 2 above the plane, end 2 below,
            // normal length L: d = 2L, n = −4L, so t = 0.5.
            tolerance = -tolerance / n;
            dot_prod = 0;
            return;
        }

        double t0_0;

        // d + n is the scaled distance of the end point, so the smaller square divided by the
        // squared normal length is the nearer endpoint's squared distance.
        t0_0 = tolerance + n;
        double t0_min;

        t0_min = Min(tolerance * tolerance, t0_0 * t0_0);
        tolerance = double.MaxValue;
        dot_prod = t0_min / area2;
    } /*ComputeClosestPoint*/

    /// <summary>
    /// Intersects the line through 'node_coord' and 'on_line' with the plane
    /// of the triangle.
    /// </summary>
    /// <param name="coordinates">Elemental coordinates</param>
    /// <param name="index">Begin index in connectivity array</param>
    /// <param name="number">Element connectivity</param>
    /// <param name="node_coord">Start point of the line</param>
    /// <param name="on_line">End point of the line</param>
    /// <param name="coord">Intersection point, or 'node_coord' when there is none</param>
    /// <param name="tolerance2">Line parameter of the intersection</param>
    ///<returns>
    ///True  - The intersection with the plane has been found
    ///False - The line is parallel to the plane
    ///</returns>
    public static bool TryComputeProjection(dense2D coordinates,
                                 uint index,
                                 uint[ ] number,
                                 double[ ] node_coord,
                                 double[ ] on_line,
                                 ref double[ ] coord,
                                 ref double tolerance2) {
        // The squared line length feeds the parallel test in ComputeClosestPoint.
        double sq_node_length = VectorKernels.SquaredDistance(node_coord, on_line);
        double dot_prod = 0d;

        ComputeClosestPoint(coordinates,
                    index,
                    number,
                    node_coord,
                    on_line,
                    sq_node_length,
                    ref tolerance2,
                    ref dot_prod);

        // A parameter outside [0, 1] still counts as found, because the whole line is intersected,
        // not only the segment. Without an intersection, coord is rebound to node_coord itself, so
        // both variables then share one array.
        if ( tolerance2 != double.MaxValue ) {
            EdgeKey.InterpolateSegment(tolerance2, node_coord, on_line, coord);
        }
        else { coord = node_coord; }
        return tolerance2 != double.MaxValue;
    } /*TryComputeProjection*/

    /// <summary>
    /// Locates the segment between 'start' and 'end' against the triangle and
    /// reports whether the segment meets it.
    /// </summary>
    public static void ProjectEdgeWithFlags(
        dense2D coordinates,
                 uint index,
                 uint[ ] number,
                 double[ ] start,
                 double[ ] end,
                 ref double[ ] xi,
                 ref double xi_on_line,
                 ref double[ ] coord_on_line,
                 double tolerance,
                 bool relative,
                 ref double distance2,
                 ref bool inside,
                 ref bool on_segment,
                 ref bool ambiguous) {
        // Holds the running minimum and maximum of the line parameters at which the segment meets
        // triangle edges. The start values 2 and -1 lie outside [0, 1], so the first hit replaces
        // both.
        System.Tuple<double, double> dot_pair = new System.Tuple<double, double>(2d, -1d);
        double sq_length = VectorKernels.SquaredDistance(start, end);
        double length = Sqrt(sq_length);
        double distance_tolerance = tolerance,
                line_tolerance = tolerance;
        double tolerance_for_node = 0d,
                xi_on_edge = 0d,
                tolerance_on_edge = 0d,
                res_dis = 0d;
        double[ ] on_edge_start;
        double[ ] on_edge_end;
        double[ ] on_edge_coord = new double[ 3 ];
        double[ ] barycentric = new double[ 3 ];
        EdgeKey on_edge = new EdgeKey();
        int number_contribute_loc = 0;
        int location;
        bool edge_inside = false,
                edge_on_segment = false,
                edge_ambiguous = false,
                check_edges = false;

        // All outputs are reset first, so every early return leaves inside, on_segment and
        // ambiguous false.
        ArrayFactory.CreateColumnVector(xi, 0d);
        distance2 = 0d;
        coord_on_line = ArrayFactory.CreateColumnVector(0U, start);
        inside = on_segment = ambiguous = false;

        // A zero-length segment has no direction; xi_on_line = double.MaxValue marks that case.
        if ( sq_length == 0d ) {
            xi_on_line = double.MaxValue;
            return;
        }

        // With relative set, tolerance is a fraction of the segment length, so the distance
        // tolerance is scaled by the length. Otherwise tolerance is a distance, and dividing by
        // the length turns it into a parameter tolerance. Example: tolerance 0.01 and length 2
        // give distance 0.02 and parameter 0.01 when relative, or distance 0.01 and parameter
        // 0.005 otherwise.
        if ( relative ) {
            distance_tolerance *= length;
        }
        else {
            line_tolerance /= length;
        }

        // A crossing line yields distance2 = 0, so only a parallel line, or one whose nearer
        // endpoint is too far from the plane, can stop at the next test.
        ComputeClosestPoint(coordinates, index, number, start, end, sq_length, ref xi_on_line, ref distance2);
        if ( distance2 > distance_tolerance * distance_tolerance ) {
            return;
        }

        // double.MaxValue from ComputeClosestPoint means a parallel line or a collapsed triangle.
        bool parallel = xi_on_line == double.MaxValue;

        // A crossing outside the segment is clamped to the nearer endpoint, and that endpoint's
        // squared distance to the plane is recomputed; the !parallel guard keeps double.MaxValue
        // out of the second branch. A parallel line uses the endpoint nearer the plane, taking the
        // end point on a tie.
        if ( xi_on_line <= 0d ) {
            xi_on_line = 0d;
            coord_on_line = start;
            distance2 = ComputeWeightedDistance(coordinates, index, number, start);
        }
        else if ( xi_on_line >= 1d && !parallel ) {
            xi_on_line = 1d;
            coord_on_line = end;
            distance2 = ComputeWeightedDistance(coordinates, index, number, coord_on_line);
        }
        else if ( parallel ) {
            distance2 = ComputeWeightedDistance(coordinates, index, number, start);
            tolerance_on_edge = ComputeWeightedDistance(coordinates, index, number, end);
            if ( distance2 < tolerance_on_edge ) {
                xi_on_line = 0d;
                coord_on_line = ArrayFactory.CreateColumnVector((uint)start.Length, start);
            }
            else {
                xi_on_line = 1d;
                coord_on_line = ArrayFactory.CreateColumnVector((uint)end.Length, end);
                distance2 = tolerance_on_edge;
            }
        }
        else {
            EdgeKey.InterpolateSegment(xi_on_line, start, end, coord_on_line);
        }

        if ( distance2 > distance_tolerance * distance_tolerance ) {
            return;
        }

        // tolerance is passed as eps and relative as the bounded flag, so a relative tolerance is
        // tested on local coordinates and an absolute one on distances to the edges. Code -3, for
        // a degenerate or 2D clockwise triangle, leaves all flags false.
        location = ClassifyPoint(coordinates, index, number, coord_on_line, xi, tolerance, relative);
        if ( location < -1 ) {
            return;
        }

        if ( location == -1 ) {
            inside = true;
            // on_segment compares the line parameter with [0, 1] widened by the parameter
            // tolerance.
            on_segment = xi_on_line > -line_tolerance && xi_on_line < 1d + line_tolerance;
        }

        // A point that is inside with zero tolerance needs no edge checks, and for a parallel
        // segment it is ambiguous when strictly inside. Otherwise, edges are checked only when the
        // tolerance is non-negative.
        if ( inside && FindMinBarycentric(xi, 0d) == -1 ) {
            ambiguous = parallel && FindMinBarycentric(xi, -1e-12) == -1;
        }
        else {
            check_edges = tolerance >= 0d;
        }

        // Each edge is clipped against the segment with EdgeKey.ClipSegment. For a crossing line,
        // only edges whose opposite coordinate is negative, the edges the point lies beyond, are
        // tried; a parallel segment tries all three. The third coordinate uses the same
        // 0.7071067811865476 factor as FindMinBarycentric.
        if ( check_edges || (parallel && !ambiguous) ) {
            barycentric[0] = xi[0];
            barycentric[1] = xi[1];
            barycentric[2] = (1d - (xi[0] + xi[1])) * 0.7071067811865476;
            res_dis = double.MaxValue;
            for ( var jndex = 0U; jndex < 3U; jndex++ ) {
                if ( barycentric[jndex] >= 0d && false == parallel ) {
                    continue;
                }

                CopyEdgeNodesFromArray(jndex, index, number, 0U, on_edge.GetIndices());
                on_edge_start = ArrayFactory.CreateColumnVector(coordinates.data_col(on_edge.ValueAt(0U)), (dense1D)coordinates, 3U);
                on_edge_end = ArrayFactory.CreateColumnVector(coordinates.data_col(on_edge.ValueAt(1U)), (dense1D)coordinates, 3U);
                EdgeKey.ClipSegment(start, end, on_edge_start, on_edge_end,
                                ref tolerance_for_node, ref xi_on_edge,
                                on_edge_coord, tolerance,
                                relative,
                                ref tolerance_on_edge, ref edge_inside, ref edge_on_segment, ref edge_ambiguous);
                // A hit that lies on both the edge and the segment is counted and widens the
                // parameter range.
                if ( edge_inside && edge_on_segment ) {
                    ambiguous = ambiguous || edge_ambiguous;
                    number_contribute_loc++;
                    dot_pair = new System.Tuple<double, double>(Min(dot_pair.Item1, tolerance_for_node),
                                                        dot_pair.Item2);
                    dot_pair = new System.Tuple<double, double>(dot_pair.Item1,
                                         Max(dot_pair.Item2, tolerance_for_node));
                    res_dis = tolerance_on_edge;
                }

                // The candidate is adopted when its distance is no larger than the best so far and
                // its line parameter is not above the smallest hit parameter; xi is then set from
                // the edge parameter through SetBarycentric.
                if ( tolerance_on_edge <= res_dis && tolerance_for_node <= dot_pair.Item1 ) {
                    xi_on_line = tolerance_for_node;
                    distance2 = res_dis = tolerance_on_edge;
                    coord_on_line = on_edge_coord;
                    SetBarycentric(jndex, xi_on_edge, xi);
                }
            } /*jndex*/

            // After the edge checks, these flags reflect edge hits only: true when at least one
            // edge was met.
            inside = on_segment = number_contribute_loc > 0;
        }
        // A parallel segment that meets edges at parameters more than 1e-12 apart is flagged
        // ambiguous.
        if ( inside && on_segment && parallel ) {
            ambiguous = ambiguous || dot_pair.Item2 - dot_pair.Item1 > 1e-12;
        }

        // A parallel segment that meets the triangle at a single parameter is still ambiguous when
        // either endpoint lies strictly inside. The endpoint coordinates come from the 2D or 3D
        // solver, chosen by the endpoint's length.
        if ( inside && on_segment && parallel && ambiguous == false ) {
            double[ ]
                    lo_start = new double[ 2 ],
                    lo_end = new double[ 2 ];

            if ( start.Length == 2 ) {
                ComputeProjectionDistance(coordinates, index, number, start, ref lo_start);
            }
            else {
                ComputeProjectionNorm(coordinates, index, number, start, ref lo_start);
            }

            if ( end.Length == 2 ) {
                ComputeProjectionDistance(coordinates, index, number, end, ref lo_end);
            }
            else {
                ComputeProjectionNorm(coordinates, index, number, end, ref lo_end);
            }

            if ( FindMinBarycentric(lo_start, -1e-12) == -1 || FindMinBarycentric(lo_end, -1e-12) == -1 ) {
                ambiguous = true;
            }
        }
    } /*ProjectEdgeWithFlags*/

    /// <summary>
    /// Works on an edge given by node numbers, copying three components of each node as the segment
    /// ends; qchk receives inside, xchk on_segment and ochk ambiguous. For an edge of this triangle
    /// itself, both flags are cleared, xi and xi_on_line are zeroed and coord_on_line is set to the
    /// start, while distance2 and ochk are left as passed.
    /// </summary>
    public static void ProjectEdgeKeyWithFlags(dense2D coordinates, uint index, uint[ ] number, EdgeKey point, ref double[ ] xi, ref double xi_on_line, ref double[ ] coord_on_line, double tolerance, bool bounded, ref double distance2, ref bool qchk, ref bool xchk, ref bool ochk) {
        double[ ] start = ArrayFactory.CreateColumnVector(coordinates.data_col(point.ValueAt(0U)), (dense1D)coordinates, 3U);
        double[ ] end = ArrayFactory.CreateColumnVector(coordinates.data_col(point.ValueAt(1U)), (dense1D)coordinates, 3U);

        if ( FindOppositeIndex(point, index, number) != uint.MaxValue ) {
            qchk = xchk = false;
            xi_on_line = 0d;
            ArrayFactory.CreateColumnVector(xi, xi_on_line);
            coord_on_line = start;
            return;
        }

        ProjectEdgeWithFlags(coordinates, index, number, start, end, ref xi, ref xi_on_line, ref coord_on_line, tolerance, bounded, ref distance2, ref qchk, ref xchk, ref ochk);
        // A clean hit is dropped when the edge shares a node with the triangle, so touching at a
        // shared corner does not count.
        if ( qchk && xchk && !ochk ) {
            if ( FindLocalIndex(point.ValueAt(0U), index, number) != uint.MaxValue || FindLocalIndex(point.ValueAt(1U), index, number) != uint.MaxValue ) {
                qchk = xchk = false;
            }
        }
    } /*ProjectEdgeKeyWithFlags*/

    /// <summary>
    /// Wraps ProjectEdgeKeyWithFlags and returns true only when inside and on_segment are both set.
    /// area_l is the tolerance, bounded selects relative mode, and the scratch arrays and values
    /// are discarded.
    /// </summary>
    public static bool IsEdgeInside(dense2D coordinates, uint index, uint[ ] number, EdgeKey point, double area_l, bool bounded) {
        bool ret_val, chk = false;
        double[ ] chk_cord = new double[ 2 ],
                area = new double[ 3 ];
        double ret_val_cdis = 0,
                length = 0;

        ret_val = false;
        chk = false;
        bool ochk = false;

        ProjectEdgeKeyWithFlags(coordinates,
                    index,
                    number,
                    point,
                    ref chk_cord,
                    ref ret_val_cdis,
                    ref area,
                    area_l,
                    bounded,
                    ref length,
                    ref ret_val,
                    ref chk
                             , ref ochk);

        return ret_val && chk;
    } /*IsEdgeInside*/

    /// <summary>
    /// Equality comparer for hash sets of triangles, whose table size the caller manages through
    /// Reserve and NeedsRehash.
    /// </summary>
    internal sealed class TriangleHashComparer
        : System.Collections.Generic.IEqualityComparer<Triangle>
    {
        /// <summary>
        /// BucketMask limits the hash codes, and Capacity is BucketMask + 1. Count is the caller's
        /// running total; nothing in this class increments it.
        /// </summary>
        public int BucketMask, Count, Capacity;
        /// <summary>
        /// Set on every Equals call: to x on a match and to y otherwise, so after a lookup it names
        /// a triangle from the last comparison.
        /// </summary>
        public Triangle LastItem;

        public TriangleHashComparer(int s = 8) {
            BucketMask = MeshUtils.RoundUpCapacity(s);
            Capacity = BucketMask + 1;
            Count = 0;
        }

        /// <summary>
        /// Triangles are equal when Compare is non-zero, so the same three nodes in either
        /// orientation match.
        /// </summary>
        public bool Equals(Triangle x, Triangle y) {
            if ( TriangleCompare.Compare(x, y) != 0 ) {
                LastItem = x;
                return true;
            }
            else {
                LastItem = y;
                return false;
            }
        } /*Equals*/

        public int GetHashCode(Triangle x) {
            uint hcode;

            // Masking with BucketMask keeps only the mask's bits of the hash, so for a
            // non-negative mask the code never exceeds BucketMask.
            hcode = (uint)MeshUtils.HashArrayRange(0U, x.indices, (uint)x.indices.Length);
            return (int)hcode & BucketMask;
        } /*GetHashCode*/

        /// <summary>
        /// Sizes the table for the given number of faces; the set built next starts empty, so the
        /// count starts again at 0.
        /// </summary>
        public void Reserve(int s) {
            BucketMask = MeshUtils.RoundUpCapacity(s);
            Capacity = BucketMask + 1;
            Count = 0;
        }

        /// <summary>
        /// Doubles the table once Count outgrows it; true tells the caller to re-add its faces so
        /// they are hashed under the new mask.
        /// </summary>
        public bool NeedsRehash() {
            if (Count <= Capacity) {
                return false;
            }
            // Example: Capacity 8 with Count 9 requests RoundUpCapacity(16). Count is kept here,
            // unlike in Reserve.
            BucketMask = MeshUtils.RoundUpCapacity(2 * Capacity);
            Capacity = BucketMask + 1;
            return true;
        }
    } /*TriangleHashComparer*/

    internal sealed partial class TriangleCompare
    {
        /// <summary>
        /// 1 when both faces hold the same three nodes in the same cyclic order, -1 when in the
        /// opposite order, 0 when the nodes differ.
        /// </summary>
        public static int Compare(ElementNode first, ElementNode second) {
            // Tries each of b's three rotations against a, first in the same cyclic direction and
            // then reversed. Example: a = (1, 2, 3) with b = (2, 3, 1) gives 1 at shift 2, and
            // with b = (3, 2, 1) gives -1 at shift 2. With repeated nodes, the first matching test
            // decides the sign.
            uint[] a = first.GetIndices();
            uint[] b = second.GetIndices();
            for (int shift = 0; shift < 3; shift++) {
                if (a[0] == b[shift] && a[1] == b[(shift + 1) % 3] && a[2] == b[(shift + 2) % 3]) {
                    return 1;
                }
                if (a[0] == b[shift] && a[1] == b[(shift + 2) % 3] && a[2] == b[(shift + 1) % 3]) {
                    return -1;
                }
            }
            return 0;
        }
    } /*TriangleCompare*/

    #endregion
    #endregion
    #region constant fields
    const double OneThird = 0.3333333333333333d;
    #endregion
}
