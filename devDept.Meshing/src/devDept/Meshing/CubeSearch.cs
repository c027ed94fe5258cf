/*
 * Stores point indices in a 2^d-ary spatial tree over a grid of 2^31 cells per axis, and answers
 * membership, nearest-point and box queries over it. SetBounds maps world coordinates onto the
 * grid and empties the tree, so bounds must be set before items are added. Add and Remove read an
 * item's coordinates from the shared point matrix, digitize them and descend to the item's leaf.
 * There full leaves split and emptied subtrees collapse. Queries digitize their input the same
 * way, then walk the tree straight down (Contains), outward from the query's leaf with a shrinking
 * search box (FindNearest, FindNearestBounded), or depth-first over cells that meet a box
 * (CollectInRange). All nodes live as columns of one sparse matrix.
 */
using System;

namespace devDept.Meshing {
    //Octree
    internal sealed class CubeSearch : NearestLocator {
        /// <summary>
        /// Point matrix indexed by item; the coordinates of item i are read at data_col(i) through
        /// data_col(i)+d−1, and the tree stores only the indices.
        /// </summary>
        private readonly dense2D points;
        /// <summary>
        /// World coordinate that maps to grid cell 0 on each axis: the lower bound minus the
        /// margin.
        /// </summary>
        private double[] origin;
        /// <summary>
        /// Grid cells per world unit on each axis: 2^31 divided by the widened extent.
        /// </summary>
        private double[] scale;
        /// <summary>
        /// Each column is a node with 2^d rows. Row 0 of a leaf holds its item count (at most
        /// 2^d−1), and rows 1..count hold sorted item indices. An interior node holds its 2^d child
        /// column numbers instead. A row-0 value below 2^d therefore marks a leaf, and 0 marks an
        /// empty leaf, which relies on child column numbers never being below 2^d. The root is
        /// column 2^d.
        /// </summary>
        private SparseColumnMatrix bins; //bin storage matrix
        /// <summary>
        /// Number of items added and not yet removed; SoftReset sets it back to zero.
        /// </summary>
        private uint count;
        private uint dimensions; //number of dimensions
        /// <summary>
        /// Tree height. The root is at level depth−1 = 31, and a node at level L spans 2^L cells
        /// per axis, so cell coordinates use bits 0–30.
        /// </summary>
        private uint depth = 32u;

        /// <summary>
        /// Starts with the unit box [0,1]^d as bounds; SetBounds also builds the empty root.
        /// </summary>
        public CubeSearch(dense2D data, uint dimensionCount) {
            this.points = data;
            this.dimensions = dimensionCount;
            double[] lower = new double[(int)dimensionCount];
            ArrayFactory.CreateColumnVector(lower, 0d);
            double[] upper = new double[(int)dimensionCount];
            ArrayFactory.CreateColumnVector(upper, 1d);
            this.origin = new double[(int)dimensionCount];
            this.scale = new double[(int)dimensionCount];
            // One row per child slot: 2^d rows, e.g. 8 for d = 3.
            this.bins = new SparseColumnMatrix(Convert.ToUInt32(1u << Convert.ToInt32(dimensionCount)));
            this.SetBounds(lower, upper);
        }

        public dense2D GetGrid() {
            return this.points;
        }
        /// <summary>
        /// Empties the tree and re-creates zero-filled columns, so the root column is an empty leaf
        /// again.
        /// </summary>
        public void SoftReset() {
            uint[] emptyColumn = new uint[(int)this.bins.GetRowCount()];
            this.bins.clear();
            this.count = 0u;
            // k runs from 0 to 2^d inclusive, giving 2^d+1 columns, enough for the root column 2^d
            // that every traversal starts from.
            for (uint k = 0u; k <= (uint)(1 << Convert.ToInt32(this.dimensions)); k++) {
                this.bins.AddColumn(emptyColumn);
            }
        }
        /// <summary>
        /// Calls the matrix's clear_hard before the same rebuild as SoftReset.
        /// </summary>
        public void HardReset() {
            this.bins.clear_hard();
            this.SoftReset();
        }
        /// <summary>
        /// Maps index to a column number and passes it to EnsureColumn. Example for d = 2 and index
        /// 6: scaled = 12/3 = 4, span grows 1→4 so levels = 2, shift = 2, offset = 4 + (4−1)/3 = 5,
        /// column 4 + 5 = 9.
        /// </summary>
        public bool TrySetIndex(uint index) {
            uint scaled = 2u * index / (uint)((1 << Convert.ToInt32(this.dimensions)) - 1);
            uint span = 1u;
            uint levels = 1u;
            while (span < scaled) {
                span *= 1u << Convert.ToInt32(this.dimensions);
                levels++;
            }

            uint offset;
            int shift = Convert.ToInt32(Convert.ToInt32(this.dimensions) * (levels - 1u));
            // (2^shift−1)/(2^d−1) equals the geometric sum 1 + 2^d + … + 2^(shift−d), which is 1
            // in the example above.
            offset = Convert.ToUInt32((long)((ulong)scaled) + ((1 << shift) - 1) / (long)((ulong)((uint)((1 << Convert.ToInt32(this.dimensions)) - 1))));
            return this.bins.EnsureColumn((1u << Convert.ToInt32(this.dimensions)) + offset);
        }

        /// <summary>
        /// Restores the unit-box bounds, which also empties the tree, and returns SetBounds'
        /// result, which is always 0.
        /// </summary>
        public uint ComputeOriginIndex() {
            double[] lower = new double[(int)this.dimensions];
            ArrayFactory.CreateColumnVector(lower, 0d);
            double[] upper = new double[(int)this.dimensions];
            ArrayFactory.CreateColumnVector(upper, 1d);
            return this.SetBounds(lower, upper);
        }

        /// <summary>
        /// Sets the world-to-grid mapping and empties the tree, so any items added earlier must be
        /// added again. Example: bounds 0..1 on an axis give margin 1e-12, origin −1e-12 and scale
        /// 2^31/(1+2e-12), so x = 0.5 lands at about cell 2^30.
        /// </summary>
        public uint SetBounds(double[] lower, double[] upper) {
            uint k;
            double[] lo = ArrayFactory.CreateColumnVector(0u, lower); //lower limit
            double margin;
            double[] hi = ArrayFactory.CreateColumnVector(0u, upper); //upper limit
            double[] extent = new double[(int)this.dimensions]; //diff

            // Reset first: existing nodes were placed with the old mapping and would no longer
            // match it.
            SoftReset();

            VectorKernels.Difference(hi, lo, extent); //extent = hi - lo
            // Each side is widened by 1e-12 of the largest extent. This keeps points lying
            // exactly on the upper bound below 2^31 after scaling, so they still count as inside.
            // If that extent is zero, an absolute 1e-12 is used so the scale stays finite.
            margin = 1e-12 * VectorKernels2.MaximumValueArray(extent);
            if (margin == 0d) {
                margin = 1e-12;
            }
            VectorKernels2.AddScalarToArray(-margin, lo); //lo - margin
            VectorKernels2.AddScalarToArray(margin, hi); //hi + margin

            this.origin = lo;
            VectorKernels.Difference(hi, lo, this.scale);
            for (k = 0u; k < this.dimensions; k++) {
                double range = this.scale[(int)k];
                // The int shift 1 << 31 gives int.MinValue, whose uint cast is 2147483648 = 2^31
                // cells per axis.
                double cells = Convert.ToDouble((uint)(1 << (int)this.depth - 1));
                range = this.scale[(int)k];
                this.scale[(int)k] = cells / range;
            }

            // Always returns 0.
            return 0u;
        }
        public uint GetCount() {
            return this.count;
        }
        public override bool IsEmpty() {
            return this.count == 0u;
        }
        /// <summary>
        /// Inserts starting from the root at level depth−1. Returns false, and does not count the
        /// item, when its coordinates fall outside the bounds or a split reaches level 0.
        /// </summary>
        public bool Add(uint item) {
            bool added = this.InsertAt(1u << Convert.ToInt32(this.dimensions), this.depth - 1u, item);
            if (added) {
                this.count += 1u;
            }
            return added;
        }
        /// <summary>
        /// Skips the walk on an empty tree; otherwise the count drops only when the item's leaf
        /// actually held it.
        /// </summary>
        public bool Remove(uint item) {
            bool removed = false;
            uint root = 1u << Convert.ToInt32(this.dimensions);
            if (!this.IsEmpty()) {
                removed = this.RemoveAt(root, this.depth - 1u, item);
            }
            if (removed) {
                this.count -= 1u;
            }
            return removed;
        }
        /// <summary>
        /// An item whose coordinates lie outside the bounds is reported absent without walking the
        /// tree, since Add never stores such items.
        /// </summary>
        public bool Contains(uint item) {
            uint[] cell = new uint[(int)this.dimensions];
            uint node = 1u << Convert.ToInt32(this.dimensions);
            uint parent = 0u;
            uint level = Convert.ToUInt32(this.depth - 1u);
            if (!this.DigitizeColumn(this.points.data_col(item), this.points, cell)) {
                return false;
            }
            this.DescendToLeaf(cell, ref node, ref level, ref parent);
            return this.BinContains(node, item);
        }

        /// <summary>
        /// Runs only the seed search: the query's leaf, then its parent's subtree, then the whole
        /// tree, stopping at the first stage that finds an allowed item. Returns uint.MaxValue when
        /// the tree is empty or no item passes. The filter is cast to ActiveSet, so it must be one.
        /// </summary>
        public uint FindNearest(double[] point, IPointFilter filter) {
            uint[] cell = new uint[(int)this.dimensions];
            uint[] lower = new uint[(int)this.dimensions];
            uint[] upper = new uint[(int)this.dimensions];
            uint nearest = 0u;
            uint level = 0u;
            uint child = 0u;
            uint node = 0u;
            double best = Double.MaxValue;
            if (this.IsEmpty()) {
                return uint.MaxValue;
            }
            // A query outside the bounds is clamped onto the edge cell per axis, so the search
            // still starts from a leaf.
            this.DigitizePoint(0u, point, cell);
            this.SeedNearest(point, ref best, ref nearest, cell, ref lower, ref upper, ref node, ref level, ref child, (ActiveSet)filter);

            return nearest;
        }

        /// <summary>
        /// Refines the seed result by searching every cell that meets a box of radius
        /// sqrt(bestDistance) around the query cell. bestDistance is a squared distance, updated in
        /// place. Items whose squared distance is not below its incoming value are never accepted.
        /// </summary>
        public uint FindNearestBounded(double[] point, ref double bestDistance, ActiveSet active) {
            uint[] cell = new uint[(int)this.dimensions];
            uint[] lower = new uint[(int)this.dimensions];
            uint[] upper = new uint[(int)this.dimensions];
            uint[] prefix = new uint[(int)this.dimensions];
            uint nearest = 0u;
            uint level = 0u;
            uint child = 0u;
            uint commonNode = 0u;
            uint seedNode = 0u;
            uint none = uint.MaxValue;
            if (this.IsEmpty()) {
                return none;
            }
            this.Digitize(point, cell);
            this.SeedNearest(point, ref bestDistance, ref nearest, cell, ref lower, ref upper, ref seedNode, ref level, ref child, active);
            if (nearest == none) {
                return none;
            }
            // If the search box still touches cell 0 on every axis, it was never narrowed. In that
            // case it is rebuilt around the query cell with the radius found so far.
            if (VectorKernels2.AllEqualUIntArray(lower, 0u)) {
                double radius = Math.Sqrt(bestDistance);
                this.ExpandBox(cell, radius, lower, upper);
            }
            // Starts the refining search at the deepest node whose cell holds the whole box,
            // rather than at the root.
            this.FindCommonNode(lower, upper, ref commonNode, ref level, ref child, prefix);
            // seedNode, the node the seed stage last searched from, is passed as skipNode so that
            // subtree is not scanned twice.
            this.SearchNearest(point, ref bestDistance, ref nearest, cell, lower, upper, commonNode, level, child, prefix, seedNode, 0u, active);
            return nearest;
        }
        /// <summary>
        /// Appends to result each allowed item whose coordinates lie in [lower, upper] on every
        /// axis, inclusive. found is the caller's running count; it is returned unchanged for an
        /// empty tree and otherwise as updated by the collectors.
        /// </summary>
        public uint CollectInRange(double[] lower, double[] upper, uint found, dense1D_uint result, ActiveSet active) {
            if (this.IsEmpty()) {
                return found;
            }
            uint[] lowerCell = new uint[(int)this.dimensions];
            uint[] upperCell = new uint[(int)this.dimensions];

            // Corners outside the bounds are clamped onto the grid. Items in leaves the box only
            // partly covers are still tested against the double bounds.
            this.Digitize(lower, lowerCell);
            this.Digitize(upper, upperCell);

            return this.CollectInBox(lower, upper, lowerCell, upperCell, found, result, active);
        }

        public uint CollectRange(double[] lower, double[] upper, uint found, dense1D_uint result) {
            return this.CollectInRange(lower, upper, found, result, new ActiveSet());
        }

        //is_inside + storage of the point
        private bool DigitizeColumn(uint column, dense2D data, uint[] cell) {
            bool inside = true;
            for (uint k = 0u; k < (uint)this.dimensions; k++) {
                // column + k walks the item's consecutive coordinate entries.
                double s = (data.getAt(column + k) - this.origin[(int)k]) * this.scale[(int)k];
                if (s < 0.0) {
                    cell[(int)k] = 0u;
                    inside = false;
                }
                else if (s >= (uint)(1 << (int)this.depth - 1)) {
                    cell[(int)k] = (uint)(1 << (int)this.depth - 1) - 1u;
                    inside = false;
                }
                else {
                    cell[(int)k] = Convert.ToUInt32(Math.Floor(s));
                }
            }
            return inside;
        }

        //takes in a supplied array of doubles to determine what bin the point is in
        private bool DigitizePoint(uint offset, double[] point, uint[] cell) {
            bool inside = true;
            for (uint k = 0u; k < (uint)this.dimensions; k++) {
                double s = (point[(int)k] - this.origin[(int)k]) * this.scale[(int)k];
                if (s < 0.0) {
                    cell[(int)k] = 0u;
                    inside = false;
                }
                else if (s >= (uint)(1 << (int)this.depth - 1)) {
                    cell[(int)k] = (uint)(1 << (int)this.depth - 1) - 1u;
                    inside = false;
                }
                else {
                    cell[(int)k] = Convert.ToUInt32(Math.Floor(s));
                }
            }
            return inside;
        }

        //digitize points
        private bool Digitize(double[] point, uint[] cell) {
            return this.DigitizePoint(0u, point, cell);
        }

        //neighbor
        private void ExpandBox(uint[] cell, double radius, uint[] lower, uint[] upper) {
            for (uint k = 0u; k < (uint)this.dimensions; k++) {
                uint s = (uint)(radius * this.scale[(int)k]);
                // Testing s > cell first avoids a uint underflow of cell − s.
                if (s > cell[(int)k]) {
                    lower[(int)k] = 0u;
                }
                else {
                    lower[(int)k] = Convert.ToUInt32(cell[(int)k] - s);
                }
                // The upper side is clamped when cell + s would pass the last cell; comparing cell
                // with 2^31 − s avoids computing the overflowing sum.
                if (s >= (uint)(1 << (int)this.depth - 1) || cell[(int)k] >= (uint)((1 << (int)this.depth - 1) - (int)s)) {
                    upper[(int)k] = Convert.ToUInt32((1 << (int)this.depth - 1) - 1);
                }
                else {
                    upper[(int)k] = Convert.ToUInt32(cell[(int)k] + s);
                }
            }
        }

        /*ensure that bits lower than the depth are all zero*/
        private void MaskLowBits(uint level, uint[] cell) {
            uint mask = uint.MaxValue << (int)level;
            for (uint k = 0u; k < this.dimensions; k++) {
                cell[(int)k] &= mask;
            }
        }

        //store a bit in a wavenumber
        private void StoreChildBits(uint level, uint child, uint[] cell) {
            uint mask = ~(1u << (int)level);
            uint k = 0u;
            while (k < (uint)this.dimensions) {
                cell[(int)k] &= mask;
                cell[(int)k] |= (child & 1u) << (int)level;
                k++;
                child >>= 1;
            }
        }


        //pack the number2
        private uint ChildIndex(uint[] cell, uint level) {
            uint bit = 1u << Convert.ToInt32(level);
            uint index = 0u;
            for (uint k = 0u; k < this.dimensions; k++) {
                uint s = (cell[(int)k] & bit) >> (int)level;
                index |= s << Convert.ToInt32(k);
            }
            return index;
        }


        //point in the box
        private bool IsPointInBox(uint column, dense2D data, double[] lower, double[] upper) {
            //ensure that the box completely surrounds the segment
            bool inside = true;
            // Bounds are inclusive on both sides; the upper loop runs only when every lower test
            // passed.
            uint s = column;
            for (uint v = 0u; v < (uint)this.dimensions; v++) {
                inside &= data.getAt(s) >= lower[(int)v];
                s++;
            }
            if (inside) {
                s = column;
                for (uint x = 0u; x < (uint)this.dimensions; x++) {
                    inside &= data.getAt(s) <= upper[(int)x];
                    s++;
                }
            }
            return inside;
        }
        //boxes intersect
        private bool BoxesIntersect(uint[] lowerA, uint[] upperA, uint[] lowerB, uint[] upperB) {
            // Per-axis overlap is inclusive, so boxes that share only a face or a corner count as
            // intersecting.
            bool overlap = true;
            uint s = 0u;
            for (; s < this.dimensions; s++) {
                overlap &= lowerA[(int)s] <= upperB[(int)s];
            }
            if (overlap) {
                s = 0u;
                for (; s < this.dimensions; s++) {
                    overlap &= lowerB[(int)s] <= upperA[(int)s];
                }
            }
            return overlap;
        }

        private bool CellIntersects(uint level, uint[] cell, uint[] lower, uint[] upper) {
            // The cell at level spans prefix..prefix+2^level on each axis. Including that far edge
            // makes neighbouring cells that only touch the box count too, so extra cells may be
            // visited.
            int s = 1 << (int)level;
            uint[] cellUpper = ArrayFactory2.CloneArrayFrom(0u, cell);
            VectorKernels2.AddScalarToUIntArray((uint)s, cellUpper);
            return this.BoxesIntersect(cell, cellUpper, lower, upper);
        }

        //box contained in box
        private bool BoxContains(uint[] lowerA, uint[] upperA, uint[] lowerB, uint[] upperB) {
            //determine if this box is inside the control box
            bool inside = true;
            // True when box A lies within box B on every axis, bounds inclusive.
            uint s = 0u;
            for (; s < this.dimensions; s++) {
                inside &= lowerB[(int)s] <= lowerA[(int)s];
            }
            if (inside) {
                s = 0u;
                for (; s < this.dimensions; s++) {
                    inside &= upperA[(int)s] <= upperB[(int)s];
                }
            }
            return inside;
        }
        private bool CellInside(uint level, uint[] cell, uint[] lower, uint[] upper) {
            // When a leaf's whole cell is inside the search box, CollectInBox can take all its
            // items without per-point tests.
            int s = 1 << (int)level;
            uint[] cellUpper = ArrayFactory2.CloneArrayFrom(0u, cell);
            VectorKernels2.AddScalarToUIntArray((uint)s, cellUpper);
            return this.BoxContains(cell, cellUpper, lower, upper);
        }

        private bool BoxInsideCell(uint[] lower, uint[] upper, uint level, uint[] cell) {
            // Reverse of CellInside: the given box lies within the cell's span.
            int s = 1 << (int)level;
            uint[] cellUpper = ArrayFactory2.CloneArrayFrom(0u, cell);
            VectorKernels2.AddScalarToUIntArray((uint)s, cellUpper);
            return this.BoxContains(lower, upper, cell, cellUpper);
        }
        /// <summary>
        /// Follows the child slots chosen by the cell's bits until a leaf, leaving node, level and
        /// parent at the leaf, its level and its parent. If node is already a leaf, parent equals
        /// node.
        /// </summary>
        private void DescendToLeaf(uint[] cell, ref uint node, ref uint level, ref uint parent) {
            uint start = 0u;
            parent = node;
            while (!this.IsLeaf(node, ref start)) {
                level -= 1u;
                uint child = ChildIndex(cell, level);
                parent = node;
                node = this.bins.getAt(start + child);
            }
        }
        /// <summary>
        /// Same walk as DescendToLeaf, but it also records in child the slot taken last and writes
        /// each slot's bits into prefix, so prefix ends as the leaf cell's corner.
        /// </summary>
        private void DescendTracking(uint[] cell, ref uint node, ref uint level, ref uint child, uint[] prefix, ref uint parent) {
            uint start = 0u;
            parent = node;
            while (!this.IsLeaf(node, ref start)) {
                level -= 1u;
                child = ChildIndex(cell, level);
                this.StoreChildBits(level, child, prefix);
                parent = node;
                node = Convert.ToUInt32(bins.getAt(start + child));
            }
        }
        /// <summary>
        /// Above the highest bit where any lower and upper coordinate differ, both corners take the
        /// same child at every level, so descent stops just above that bit. Example: lower 4 (100)
        /// and upper 6 (110) differ in bit 1, so topBit becomes 2 and descent stops at level 2,
        /// whose cell spans 4..7. It can stop earlier at a leaf.
        /// </summary>
        private void FindCommonNode(uint[] lower, uint[] upper, ref uint node, ref uint level, ref uint child, uint[] prefix) {
            uint differing = 0u;
            uint topBit = this.depth - 1u - 1u;
            uint start = 0u;
            node = Convert.ToUInt32(Convert.ToInt32(1u) << Convert.ToInt32(this.dimensions));
            level = this.depth - 1u;
            child = 0u;
            ArrayFactory2.FillArray(prefix, 0u);
            for (uint k = 0u; k < this.dimensions; k++) {
                differing |= lower[(int)k] ^ upper[(int)k];
            }
            // Scans down from bit depth−2 = 30, the top bit of a cell coordinate. When no bit, or
            // only bit 0, differs, topBit ends at 0 and becomes 1.
            for (; topBit != 0u && differing >> (int)topBit == 0u; topBit--) {
            }
            topBit += 1u;
            while (level > topBit && !this.IsLeaf(node, ref start)) {
                level -= 1u;
                // The lower corner's bits choose the child; above topBit the upper corner's bits
                // are the same.
                child = this.ChildIndex(lower, level);
                this.StoreChildBits(level, child, prefix);
                node = this.bins.getAt(start + child);
            }
        }

        //insert the item into its leaf bin, splitting full bins
        private bool InsertAt(uint node, uint level, uint item) {
            uint[] cell = new uint[(int)this.dimensions];
            uint parent = 0u;
            if (!this.DigitizeColumn(this.points.data_col(item), this.points, cell)) {
                return false;
            }
            this.DescendToLeaf(cell, ref node, ref level, ref parent);
            // The short-circuit || runs SplitBin only when the leaf has no room.
            return this.TryAppendToBin(node, item) || this.SplitBin(node, level, item);
        }
        /// <summary>
        /// After removing from a leaf that is now empty, collapses upward. Each pass clears a
        /// parent whose children are all empty leaves, turning it into an empty leaf, then walks
        /// again from the root to find the next parent to test.
        /// </summary>
        private bool RemoveAt(uint node, uint level, uint item) {
            uint[] cell = new uint[(int)this.dimensions];
            uint parent = 0u;
            if (!this.DigitizeColumn(this.points.data_col(item), this.points, cell)) {
                return false;
            }
            this.DescendToLeaf(cell, ref node, ref level, ref parent);
            bool removed = this.RemoveFromBin(node, item);
            if (!removed || !this.IsEmptyBin(node)) {
                return removed;
            }

            uint root = 1u << Convert.ToInt32(this.dimensions);
            while (this.IsSubtreeEmpty(parent)) {
                // An empty root leaf would satisfy IsSubtreeEmpty on every pass, so the loop must
                // stop there.
                if (node == root && parent == root)
                    break;
                // With every slot zeroed the parent becomes a leaf with count 0, which the next
                // descent ends on.
                this.ClearChildren(parent);
                node = root;
                level = Convert.ToUInt32(depth - 1u);
                this.DescendToLeaf(cell, ref node, ref level, ref parent);
            }
            return true;
        }

        /// <summary>
        /// Depth-first walk from the box's common node over cells that meet the integer box. Each
        /// stack entry is a pair pushed as (level &lt;&lt; d) + child, then node, and popped in
        /// reverse order.
        /// </summary>
        private uint CollectInBox(double[] lower, double[] upper, uint[] lowerCell, uint[] upperCell, uint found, dense1D_uint result, ActiveSet active) {
            uint top = 0u;
            // Keeps the low d bits of a packed entry, the child slot; the bits above them are the
            // level.
            uint mask = Convert.ToUInt32(~(uint.MaxValue << Convert.ToInt32(this.dimensions)));
            uint[] prefix = new uint[(int)this.dimensions];
            uint node = 0u;
            uint level = 0u;
            uint child = 0u;
            // Room for up to 2^d pending pairs per level across depth levels, two slots per pair.
            uint[] stack = BufferPool.CreateUints(Convert.ToUInt32(2u * this.depth * ((int)(1u) << Convert.ToInt32(this.dimensions))));
            top = 0u;
            this.FindCommonNode(lowerCell, upperCell, ref node, ref level, ref child, prefix);
            stack[(int)top] = (level << Convert.ToInt32(this.dimensions)) + child;
            top++;
            stack[(int)top] = node;
            top++;
            while (top > 0u) {
                top--;
                node = stack[(int)top];
                top--;
                uint packed = stack[(int)top];
                child = packed & mask;
                level = packed >> Convert.ToInt32(this.dimensions);
                uint pos = this.bins.data_col(node);
                if (!this.IsEmptyEntry(pos, this.bins)) {
                    // Only bits at and below level are rebuilt. The walk is depth-first, so bits
                    // above level still hold the slots set when the ancestors were expanded, while
                    // deeper bits left by a previously visited subtree are cleared here.
                    this.MaskLowBits(level, prefix);
                    this.StoreChildBits(level, child, prefix);
                    if (this.IsLeafEntry(pos, this.bins)) {
                        uint itemCount = 0u;
                        this.ReadLeafCount(ref pos, (dense2D_uint)this.bins, ref itemCount);
                        // A leaf cell fully inside the integer box gives all its items without
                        // coordinate tests; a partly covered leaf is checked point by point
                        // against the double bounds.
                        if (this.CellInside(level, prefix, lowerCell, upperCell)) {
                            found = MeshUtils.CollectMatchingValues(pos, pos + itemCount, this.bins, found, result, active);
                        }
                        else {
                            found = this.CollectPointsInBox(pos, pos + itemCount, (dense2D_uint)this.bins, 0u, lower, 0u, upper, found, result, active);
                        }
                    }
                    else {
                        // Children are pushed from slot 2^d−1 down to 0, so slot 0 is popped
                        // first, and each child is tested against the box before it is pushed.
                        packed = (level -= 1u) << (int)this.dimensions;
                        uint next = ((uint)1u << (int)this.dimensions) - 1u;
                        uint current;
                        do {
                            // Each iteration overwrites the same bit, so prefix briefly describes
                            // each candidate child in turn.
                            this.StoreChildBits(level, next, prefix);
                            if (this.CellIntersects(level, prefix, lowerCell, upperCell)) {
                                stack[(int)top] = packed + next;
                                top++;
                                uint childNode = this.bins.getAt(pos + next);
                                stack[(int)top] = childNode;
                                top++;
                            }
                            // current keeps the slot just handled, so the loop ends after slot 0
                            // instead of wrapping next below zero.
                            current = next;
                            next = current - 1u;
                        } while (current != 0u);
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Depth-first search from node for the item closest to point. It visits only cells that
        /// meet lower..upper and shrinks that box around cell whenever a leaf improves
        /// bestDistance. skipNode, already scanned by the caller, is passed over together with its
        /// subtree.
        /// </summary>
        private void SearchNearest(double[] point, ref double bestDistance, ref uint nearest, uint[] cell, uint[] lower, uint[] upper, uint node, uint level, uint child, uint[] prefix, uint skipNode, uint startChild, ActiveSet active) {
            uint top = 0u;
            uint pos = 0u;
            uint mask = ~(uint.MaxValue << (int)this.dimensions);
            uint[] stack = BufferPool.CreateUints(2u * this.depth * ((uint)1u << (int)this.dimensions));
            top = 0u;
            stack[(int)top] = (level << (int)this.dimensions) + child;
            top++;
            stack[(int)top] = node;
            top++;

            //"Pre Tree Traversal" - center box, bubble outwards
            while (top > 0u) {
                // A squared distance of 0 cannot be improved, so the search stops early.
                if (bestDistance == 0.0) break;
                top--;
                node = stack[(int)top];
                top--;
                uint packed = stack[(int)top];
                if (node != skipNode) {
                    child = packed & mask;
                    level = packed >> (int)this.dimensions;
                    pos = this.bins.data_col(node);
                    if (!this.IsEmptyEntry(pos, this.bins)) {
                        this.MaskLowBits(level, prefix);
                        this.StoreChildBits(level, child, prefix);
                        if (this.CellIntersects(level, prefix, lower, upper)) {
                            if (this.IsLeafEntry(pos, this.bins)) {
                                double radius = 0.0;
                                uint itemCount = 0u;
                                this.ReadLeafCount(ref pos, (dense2D_uint)this.bins, ref itemCount);
                                // Only an improvement narrows the box; the current nearest and
                                // items rejected by active never count as one.
                                if (UpdateNearest(pos, pos + itemCount, point, ref bestDistance, ref nearest, active)) {
                                    radius = Math.Sqrt(bestDistance);
                                    ExpandBox(cell, radius, lower, upper);
                                }
                            }
                            else {
                                // level is lowered in place, so every child pushed here carries a
                                // level one below the popped node.
                                packed = (uint)(level -= 1u) << (int)this.dimensions;
                                uint next = ((uint)1u << (int)this.dimensions) - 1u;
                                uint current;
                                do {
                                    // The rotation by startChild changes which sibling is popped
                                    // first. The seed uses this to look first across the axis with
                                    // the largest scale.
                                    child = (startChild + next) % (uint)(1 << (int)this.dimensions);
                                    stack[(int)top] = packed + child;
                                    top++;
                                    stack[(int)top] = this.bins.getAt(pos + child);
                                    top++;
                                    current = next;
                                    next = current - 1u;
                                } while (current != 0u);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds a first candidate in up to three widening stages, each run only if the previous
        /// one found nothing: the query cell's own leaf, then the parent's other children starting
        /// across the axis with the largest scale, then the whole tree. On return, node is the node
        /// the last stage started from.
        /// </summary>
        private void SeedNearest(double[] point, ref double bestDistance, ref uint nearest, uint[] cell, ref uint[] lower, ref uint[] upper, ref uint node, ref uint level, ref uint child, ActiveSet active) {
            uint[] prefix = new uint[(int)this.dimensions];
            uint parent = 0u;
            uint searchChild = 0u;
            //work out the direction of the search by looking at the expanded control box
            //look in the direction of the more extended side at the child box overlapping
            //the opposite side of the control box
            uint start = 0u;
            uint none = uint.MaxValue;

            nearest = none;
            child = 0u;
            uint itemCount = 0u;

            // The box starts as the whole grid, so every cell is accepted until a candidate
            // shrinks it.
            ArrayFactory2.FillArray(lower, 0u);
            ArrayFactory2.FillArray(upper, (uint)((uint)1u << (int)this.depth - 1) - 1u);
            node = (uint)(parent = (uint)(1 << (int)this.dimensions));
            level = this.depth - 1u;
            ArrayFactory2.FillArray(prefix, 0u);

            //get centre bin
            DescendTracking(cell, ref node, ref level, ref child, prefix, ref parent);
            if (TryGetLeafItems(node, ref start, ref itemCount)) {
                UpdateNearest(start, start + itemCount, point, ref bestDistance, ref nearest, active);
            }
            if (nearest != none) return;   //is_set (found)

            // The axis with the largest scale has the narrowest span in world units. Searching
            // across it first can find a neighbour sooner.
            uint axis = VectorKernels2.IndexOfMaximumArray(scale);

            //work out the interrogation direction
            searchChild = (uint)((long)child ^ (1 << (int)axis));
            // When the leaf is the root, level stays at depth−1 and the search starts from the
            // root itself.
            if (level < this.depth - 1u)
                level = level + 1u;   //reduce depth
            // The parent's own slot at its level, which SearchNearest uses to rebuild prefix when
            // the parent is popped.
            child = ChildIndex(cell, level);
            MaskLowBits(level, prefix);
            // The leaf already scanned is skipped. startChild rotates the push order so
            // searchChild is pushed last and popped first.
            SearchNearest(point, ref bestDistance, ref nearest, cell, lower, upper, parent, level, child, prefix, node, searchChild, active);

            //swap everything and find it again
            node = parent;
            if (nearest != uint.MaxValue) return;

            node = (uint)(1u << (int)this.dimensions);
            level = this.depth - 1;
            searchChild = child = 0;
            ArrayFactory2.FillArray(prefix, 0u);
            // The parent subtree has already been searched, so the whole-tree pass skips it.
            SearchNearest(point, ref bestDistance, ref nearest, cell, lower, upper, node, level, child, prefix, parent, searchChild, active);
        }
        //insert location at end of bin
        private bool TryAppendToBin(uint node, uint item) {
            uint pos = this.bins.data_col(node);
            uint itemCount = this.bins.getAt(pos);
            bool hasRoom = itemCount < (uint)((1 << Convert.ToInt32(this.dimensions)) - 1);
            if (hasRoom) {
                ArrayAlgorithms.FindFirstIndex2D((dense2D_uint)this.bins, (int)pos + 1, (int)pos + 1 + (int)itemCount, item);
                //increment number of elements and insert new one
                itemCount++;
                this.bins.insert(pos, itemCount);
                this.bins.insert(pos + itemCount, item);
                // The range starts at pos+1 and is itemCount entries long; the second argument
                // reduces to itemCount.
                ArrayAlgorithms.SortUintRange((uint)(pos + 1u), (uint)(pos + 1u + itemCount - (uint)(pos + 1u)), (dense1D_uint)this.bins);
            }
            return hasRoom;
        }

        //whether bin is in index list
        private bool BinContains(uint node, uint item) {
            uint pos = this.bins.data_col(node);
            uint itemCount = this.bins.getAt(pos);
            return ArrayAlgorithms.FindFirstIndex2D((dense2D_uint)this.bins, (int)pos + 1, (int)pos + 1 + (int)itemCount, item) != pos + 1u + itemCount;
        }


        private bool RemoveFromBin(uint node, uint item) {
            uint pos = this.bins.data_col(node);
            uint itemCount = this.bins.getAt(pos);
            // Success means the range end moved back by exactly one, i.e. one matching entry was
            // removed; only then is the count lowered.
            bool changed = ArrayAlgorithms.RemoveMatchingElements(pos + 1u, pos + 1u + itemCount, this.bins, (double)item) == pos + itemCount;

            //if changed:
            if (changed) {
                //decrement number of elements and record new count
                itemCount--;
                this.bins.insert(pos, itemCount);
            }
            return changed;
        }


        //split a full bin into children and reinsert its items
        private bool SplitBin(uint node, uint level, uint item) {
            if (level == 0u) {
                return false;
            }
            uint[] emptyColumn = new uint[(int)this.bins.GetRowCount()];
            bool ok = true;
            uint[] entries = new uint[(int)this.bins.GetRowCount()];
            uint k = 0u;
            // New child columns are allocated first; entries holds their numbers for now.
            for (; k < (uint)(1 << Convert.ToInt32(this.dimensions)); k++) {
                entries[(int)k] = this.bins.AddColumn(emptyColumn);
            }
            uint pos = this.bins.data_col(node);
            k = 0u;
            // Each row of the node is swapped for a child column number. entries then holds the
            // old rows: row 0 was the count and rows 1..2^d−1 the items, since the leaf was full.
            for (; k < (uint)(1 << Convert.ToInt32(this.dimensions)); k++) {
                uint childColumn = entries[(int)k];
                uint oldEntry = this.bins.getAt(pos + k);
                this.bins.insert(pos + k, childColumn);
                entries[(int)k] = oldEntry;
            }
            // Starts at 1 to skip the old count. ok is part of the loop condition, so reinsertion
            // stops after the first failure.
            k = 1u;
            for (; k < (uint)(1 << Convert.ToInt32(this.dimensions)) & ok; k++) {
                ok = this.InsertAt(node, level, entries[(int)k]);
            }
            // The new item goes in last, once the node is interior, so it descends into a child.
            ok = ok && this.InsertAt(node, level, item);
            return ok;
        }

        //delete everything in the bin
        private void ClearChildren(uint node) {
            // Releases each child column and zeroes each slot; with row 0 now 0 the node reads as
            // an empty leaf. RemoveAt calls this only after IsSubtreeEmpty showed every child is
            // an empty leaf, so no deeper columns remain.
            uint pos = this.bins.data_col(node);
            uint fanout = 1u << Convert.ToInt32(this.dimensions);
            uint k = 0u;
            while (k < fanout) {
                this.bins.ReleaseColumn(this.bins.getAt(pos));
                this.bins.insert(pos, 0u);
                k += 1u;
                pos += 1u;
            }
        }

        //locate the items of a leaf bin
        private bool TryGetLeafItems(uint node, ref uint start, ref uint itemCount) {
            start = this.bins.data_col(node);
            return this.ReadLeafCount(ref start, (dense2D_uint)this.bins, ref itemCount);
        }
        /// <summary>
        /// For a leaf, reads the count and moves pos to the first item. For an interior node, pos
        /// is unchanged and the count is 0. Returns true only for a non-empty leaf.
        /// </summary>
        private bool ReadLeafCount(ref uint pos, dense2D_uint source, ref uint itemCount) {
            itemCount = 0u;
            if (source.getAt(pos) < (1u << (int)this.dimensions)) {
                itemCount = Convert.ToUInt32(source.getAt(pos));
                pos += 1u;
            }
            return itemCount != 0u;
        }

        //collect elements
        private uint CollectPointsInBox(uint begin, uint end, dense2D_uint source, uint lowerOffset, double[] lower, uint upperOffset, double[] upper, uint found, dense1D_uint result, ActiveSet active) {
            // Tests each stored item in begin..end against the double bounds and the active set,
            // appending matches and counting them into found.
            while (begin < end) {
                uint item = source.getAt(begin);
                begin += 1u;
                if (IsPointInBox(this.points.data_col(item), this.points, lower, upper) && active.IsIndexAllowed(item)) {
                    result.push_back(item);
                    found += 1u;
                }
            }
            return found;
        }

        //returns true if the best distance was improved
        private bool UpdateNearest(uint begin, uint end, double[] point, ref double bestDistance, ref uint nearest, ActiveSet active) {
            // Works on squared distances, so no square root is taken per item. distance starts at
            // bestDistance, so a filtered item or the current nearest can never be chosen, and
            // ties keep the earlier item.
            double previous = bestDistance;

            while (begin < end) {
                double distance = 0.0;
                uint item = Convert.ToUInt32(this.bins.getAt(begin));
                begin++;
                distance = bestDistance;
                if (item != nearest && active.IsIndexAllowed(item)) {
                    distance = VectorKernels.SquaredDistance(this.points.seg(item), point);
                }
                if (distance < bestDistance) {
                    bestDistance = distance;
                    nearest = item;
                }
            }
            return bestDistance < previous;
        }

        /// <summary>
        /// Also returns the node's start position in start, which the callers use to read child
        /// slots.
        /// </summary>
        private bool IsLeaf(uint node, ref uint start) {
            start = this.bins.data_col(node);
            return this.bins.getAt(start) < (uint)(1 << Convert.ToInt32(this.dimensions));
        }

        private bool IsLeafAt(uint node) {
            return this.bins.functorMethod(0u, node) < (uint)(1 << Convert.ToInt32(this.dimensions));
        }

        private bool IsLeafEntry(uint pos, SparseColumnMatrix source) {
            return source.getAt(pos) < (uint)(1 << Convert.ToInt32(this.dimensions));
        }

        private bool IsEmptyBin(uint node) {
            uint pos = this.bins.data_col(node);
            return this.bins.getAt(pos) == 0u;
        }

        private bool IsEmptyEntry(uint pos, SparseColumnMatrix source) {
            return source.getAt(pos) == 0u;
        }

        /// <summary>
        /// For an interior node, true when every child is an empty leaf; an interior child has a
        /// nonzero row 0. For a leaf, true when its count is 0.
        /// </summary>
        private bool IsSubtreeEmpty(uint node) {
            uint pos = this.bins.data_col(node);
            bool empty = true;
            uint fanout = (uint)(1 << Convert.ToInt32(this.dimensions));
            if (this.bins.getAt(pos) >= fanout) {
                uint k = 0u;
                while (k < fanout && empty) {
                    empty = this.IsEmptyBin(this.bins.getAt(pos));
                    k += 1u;
                    pos += 1u;
                }
            }
            else {
                empty = this.bins.getAt(pos) == 0u;
            }
            return empty;
        }
    }
}
