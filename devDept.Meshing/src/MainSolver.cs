/// <summary>
/// Updates the rows-by-cols matrix target in place with a product built from blockA and the
/// order-by-order matrix blockB, using work as scratch. Four one-letter options, each compared
/// through meshData.SameLetter against looked-up letters, pick the case. option1 picks whether work
/// holds rows or columns of target. option2 is forwarded, or replaced by its alternative, to the
/// blockB multiply. option3 picks whether blockA's order-by-order block comes first or last, and
/// option4 picks how blockA's remaining part is addressed. Every case runs the same steps: copy,
/// triangular multiply, multiply-add, blockB multiply, subtracting multiply-add, triangular
/// multiply, subtraction.
/// </summary>
internal sealed class MainSolver
     {
		/// <summary>
		/// Used here only for SameLetter comparisons of the options.
		/// </summary>
		private MeshData meshData;
		/// <summary>
		/// Provides CopyVector, which loads target rows or columns into work.
		/// </summary>
		private ArrayMath arrayMath;
		/// <summary>
		/// Provides MultiplyAdd for the products with the parts of blockA and target past their
		/// order-by-order blocks.
		/// </summary>
		private BasisEvaluator basisEvaluator;
		/// <summary>
		/// Provides MultiplyTriangular for every multiply by an order-by-order block of blockA or
		/// by blockB.
		/// </summary>
		private ColumnSolver columnSolver;

		/// <summary>
		/// Stores the four helpers as given, without checks.
		/// </summary>
		public MainSolver(MeshData meshData, ArrayMath arrayMath, BasisEvaluator basisEvaluator, ColumnSolver columnSolver)
        {
            this.meshData = meshData;
            this.arrayMath = arrayMath;
            this.basisEvaluator = basisEvaluator;
            this.columnSolver = columnSolver;
        }

        /// <summary>
        /// Builds a default helper set in which BasisEvaluator and ColumnSolver share one MeshData
        /// and one ErrorLogger; that same MeshData also serves the option comparisons.
        /// </summary>
        public MainSolver()
        {
            var lsameComputeDouble = new MeshData();
            var scopyDouble = new ArrayMath();
            var scopyInt = new ErrorLogger();
            var dgemvClass = new BasisEvaluator(lsameComputeDouble, scopyInt);
            var dtrmvClass = new ColumnSolver(lsameComputeDouble, scopyInt);

            meshData = lsameComputeDouble;
            arrayMath = scopyDouble;
            basisEvaluator = dgemvClass;
            columnSolver = dtrmvClass;
        }

		/// <summary>
		/// All matrices are flat column-major arrays, each with its own start offset and leading
		/// dimension (the distance between columns). target is changed in place and work is
		/// overwritten; work must hold order columns of cols or rows entries, depending on the
		/// case. target is left unchanged when rows or cols is not positive, or when option4 or
		/// option1 matches neither compared letter.
		/// </summary>
		public void ApplyTransformCases(string option1, string option2, string option3, string option4, int rows, int cols, int order, double[] blockA, int blockAOffset, int blockALd, double[] blockB, int blockBOffset, int blockBLd, ref double[] target, int targetOffset, int targetLd, ref double[] work, int workOffset, int workLd)
        {
            int index, row, targetShift, workColumn, blockAShift, workShift;
            var optionText = new string(' ', 1);
            row = 0;
            index = 0;
            workColumn = 0;
            var targetColumn = 0;

            var lowColumn = 0;
            var highColumn = 0;
            // Each shift turns a one-based (i, j) into a flat index: i + j * ld + shift equals
            // offset + (i - 1) + (j - 1) * ld. Example: offset 0 and ld 5 place (2, 3) at 2 + 15 -
            // 6 = 11.
            blockAShift = -1 - blockALd + blockAOffset;
            targetShift = -1 - targetLd + targetOffset;
            workShift = -1 - workLd + workOffset;
            // Only the first character of each option counts; an empty or null option throws here,
            // before the size check below.
            option1 = option1.Substring(0, 1);
            option2 = option2.Substring(0, 1);
            option3 = option3.Substring(0, 1);
            option4 = option4.Substring(0, 1);
            // With no rows or no columns there is nothing to update, so the method returns before
            // calling any helper.
            if (rows <= 0 || cols <= 0)
            {
                return;
            }

            // optionText becomes the second looked-up letter when option2 matches the first, and
            // the first letter otherwise. The cases that keep rows of target in work pass
            // optionText to the blockB multiply in place of option2.
            if (this.meshData.SameLetter(option2, ResourceStrings.Lookup(1472301081)))
            {
                StringHelpers.ReplaceFromStart(ref optionText, ResourceStrings.Lookup(1472301349));
            }
            else
            {
                StringHelpers.ReplaceFromStart(ref optionText, ResourceStrings.Lookup(1472301081));
            }

            // First option4 case: blockA's remaining part is addressed down its first column, from
            // element (order + 1, 1).
            if (this.meshData.SameLetter(option4, ResourceStrings.Lookup(1472301373)))
            {
                // option3 here places the order-by-order block at the top of blockA and pairs it
                // with the first order rows or columns of target.
                if (this.meshData.SameLetter(option3, ResourceStrings.Lookup(1472301202)))
                {
                    // This option1 case copies rows of target into work, making work cols by
                    // order, with column index holding row index of target.
                    if (this.meshData.SameLetter(option1, ResourceStrings.Lookup(1472301057)))
                    {
                        index = 1;
                        for (; index <= order; index++)
                        {
                            // Row index of target starts at (index, 1) and is read with stride
                            // targetLd, so its cols entries fill column index of work.
                            this.arrayMath.CopyVector(cols, target, index + targetLd + targetShift, targetLd, ref work, 0 + 1 + index * workLd + workShift, 1);
                        }

                        // work is multiplied by the order-by-order block at the start of blockA;
                        // the later multiply by the same block differs only in its third option
                        // argument.
                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301340), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301328), cols, order, 1.0f, blockA, blockAOffset, blockALd, ref work, workOffset, workLd);
                        // The multiply-add runs only when target has rows past the first order.
                        // For example, rows 5 and order 2 bring in rows 3 to 5 of target and
                        // blockA, and the 1.0 and 1.0 factors add the product into work.
                        if (rows > order)
                        {
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301268), cols, order, rows - order, 1.0f, target, 0 + order + 1 + targetLd + targetShift, targetLd, blockA, 0 + order + 1 + blockALd + blockAShift, blockALd, 1.0f, ref work, workOffset, workLd);
                        }

                        // work is then multiplied by blockB, with optionText as the option that
                        // follows option2.
                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301384), optionText, ResourceStrings.Lookup(1472301404), cols, order, 1.0f, blockB, blockBOffset, blockBLd, ref work, workOffset, workLd);
                        if (rows > order)
                        {
                            // The -1.0 factor subtracts the product of blockA's lower part and
                            // work from target rows order + 1 onward.
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301421), rows - order, cols, order, -1.0f, blockA, 0 + order + 1 + blockALd + blockAShift, blockALd, work, workOffset, workLd, 1.0f, ref target, 0 + order + 1 + targetLd + targetShift, targetLd);
                        }

                        // A second multiply by the leading block of blockA, with the other third
                        // option, prepares work for the update of the first order rows.
                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301340), ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301328), cols, order, 1.0f, blockA, blockAOffset, blockALd, ref work, workOffset, workLd);
                        index = 1;
                        // Each leading row of target loses the matching column of work:
                        // target(index, row) -= work(row, index), the transpose of the copy step.
                        for (; index <= order; index++)
                        {
                            workColumn = index * workLd + workShift;
                            row = 1;
                            for (; row <= cols; row++)
                            {
                                target[index + row * targetLd + targetShift] -= work[row + workColumn];
                            }
                        }

                        return;
                    }

                    // This option1 case copies columns of target into work, making work rows by
                    // order, with column index holding column index of target.
                    if (this.meshData.SameLetter(option1, ResourceStrings.Lookup(1472301210)))
                    {
                        index = 1;
                        for (; index <= order; index++)
                        {
                            // A column of target is contiguous, so it is copied with stride 1.
                            this.arrayMath.CopyVector(rows, target, 1 + index * targetLd + targetShift, 1, ref work, 0 + 1 + index * workLd + workShift, 1);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301340), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301328), rows, order, 1.0f, blockA, blockAOffset, blockALd, ref work, workOffset, workLd);
                        if (cols > order)
                        {
                            // When cols exceeds order, target columns order + 1 to cols are
                            // multiplied with blockA from row order + 1 and added into work. For
                            // example, cols 6 and order 2 use four more columns.
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301268), rows, order, cols - order, 1.0f, target, 1 + (order + 1) * targetLd + targetShift, targetLd, blockA, 0 + order + 1 + blockALd + blockAShift, blockALd, 1.0f, ref work, workOffset, workLd);
                        }

                        // In this column form option2 is passed to the blockB multiply as given,
                        // not optionText.
                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301384), option2, ResourceStrings.Lookup(1472301404), rows, order, 1.0f, blockB, blockBOffset, blockBLd, ref work, workOffset, workLd);
                        if (cols > order)
                        {
                            // The product of work and blockA's lower part is subtracted from
                            // target columns order + 1 onward.
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301421), rows, cols - order, order, -1.0f, work, workOffset, workLd, blockA, 0 + order + 1 + blockALd + blockAShift, blockALd, 1.0f, ref target, 1 + (order + 1) * targetLd + targetShift, targetLd);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301340), ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301328), rows, order, 1.0f, blockA, blockAOffset, blockALd, ref work, workOffset, workLd);
                        index = 1;
                        // The leading order columns of target lose work directly, with no
                        // transpose, since work was copied from those columns.
                        for (; index <= order; index++)
                        {
                            targetColumn = index * targetLd + targetShift;
                            workColumn = index * workLd + workShift;
                            row = 1;
                            for (; row <= rows; row++)
                            {
                                target[row + targetColumn] -= work[row + workColumn];
                            }
                        }

                        return;
                    }
                }
                else
                {
                    // In this option3 case the order-by-order block is the last order rows of
                    // blockA, paired with the last order rows of target. For example, rows 5 and
                    // order 2 use rows 4 and 5.
                    if (this.meshData.SameLetter(option1, ResourceStrings.Lookup(1472301057)))
                    {
                        index = 1;
                        for (; index <= order; index++)
                        {
                            // Row rows - order + index of target is copied into column index of
                            // work.
                            this.arrayMath.CopyVector(cols, target, rows - order + index + targetLd + targetShift, targetLd, ref work, 0 + 1 + index * workLd + workShift, 1);
                        }

                        // The triangular block starts at (rows - order + 1, 1) of blockA, and its
                        // second option argument differs from the leading-block cases.
                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301384), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301328), cols, order, 1.0f, blockA, rows - order + 1 + blockALd + blockAShift, blockALd, ref work, workOffset, workLd);
                        if (rows > order)
                        {
                            // The general part now comes from the first rows - order rows of
                            // target and blockA, starting at their own offsets.
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301268), cols, order, rows - order, 1.0f, target, targetOffset, targetLd, blockA, blockAOffset, blockALd, 1.0f, ref work, workOffset, workLd);
                        }

                        // The blockB multiply also takes a different second option argument than
                        // in the leading-block cases.
                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301340), optionText, ResourceStrings.Lookup(1472301404), cols, order, 1.0f, blockB, blockBOffset, blockBLd, ref work, workOffset, workLd);
                        if (rows > order)
                        {
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301421), rows - order, cols, order, -1.0f, blockA, blockAOffset, blockALd, work, workOffset, workLd, 1.0f, ref target, targetOffset, targetLd);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301384), ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301328), cols, order, 1.0f, blockA, rows - order + 1 + blockALd + blockAShift, blockALd, ref work, workOffset, workLd);
                        index = 1;
                        // The trailing order rows of target receive the transposed update, as the
                        // leading rows do in the first case.
                        for (; index <= order; index++)
                        {
                            workColumn = index * workLd + workShift;
                            row = 1;
                            for (; row <= cols; row++)
                            {
                                target[rows - order + index + row * targetLd + targetShift] -= work[row + workColumn];
                            }
                        }

                        return;
                    }

                    // Column form with the block last: the last order columns of target are copied
                    // and updated. For example, cols 6 and order 2 touch columns 5 and 6.
                    if (this.meshData.SameLetter(option1, ResourceStrings.Lookup(1472301210)))
                    {
                        index = 1;
                        for (; index <= order; index++)
                        {
                            this.arrayMath.CopyVector(rows, target, 1 + (cols - order + index) * targetLd + targetShift, 1, ref work, 0 + 1 + index * workLd + workShift, 1);
                        }

                        // blockA's triangular block starts at row cols - order + 1, because in the
                        // column form its rows pair with target columns.
                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301384), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301328), rows, order, 1.0f, blockA, cols - order + 1 + blockALd + blockAShift, blockALd, ref work, workOffset, workLd);
                        if (cols > order)
                        {
                            // The first cols - order columns of target feed the multiply-add.
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301268), rows, order, cols - order, 1.0f, target, targetOffset, targetLd, blockA, blockAOffset, blockALd, 1.0f, ref work, workOffset, workLd);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301340), option2, ResourceStrings.Lookup(1472301404), rows, order, 1.0f, blockB, blockBOffset, blockBLd, ref work, workOffset, workLd);
                        if (cols > order)
                        {
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301421), rows, cols - order, order, -1.0f, work, workOffset, workLd, blockA, blockAOffset, blockALd, 1.0f, ref target, targetOffset, targetLd);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301384), ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301328), rows, order, 1.0f, blockA, cols - order + 1 + blockALd + blockAShift, blockALd, ref work, workOffset, workLd);
                        index = 1;
                        for (; index <= order; index++)
                        {
                            // lowColumn addresses target column cols - order + index.
                            lowColumn = (cols - order + index) * targetLd + targetShift;
                            workColumn = index * workLd + workShift;
                            row = 1;
                            for (; row <= rows; row++)
                            {
                                target[row + lowColumn] -= work[row + workColumn];
                            }
                        }

                        return;
                    }
                }
            }
            else if (this.meshData.SameLetter(option4, ResourceStrings.Lookup(1472301210)))
            {
                if (this.meshData.SameLetter(option3, ResourceStrings.Lookup(1472301202)))
                {
                    if (this.meshData.SameLetter(option1, ResourceStrings.Lookup(1472301057)))
                    {
                        index = 1;
                        for (; index <= order; index++)
                        {
                            this.arrayMath.CopyVector(cols, target, index + targetLd + targetShift, targetLd, ref work, 0 + 1 + index * workLd + workShift, 1);
                        }

                        // Here the blockA triangular multiplies take different second and third
                        // option arguments than in the first option4 case.
                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301384), ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301328), cols, order, 1.0f, blockA, blockAOffset, blockALd, ref work, workOffset, workLd);
                        if (rows > order)
                        {
                            // Both option arguments of this multiply-add are the same looked-up
                            // letter, unlike the first option4 case.
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301421), cols, order, rows - order, 1.0f, target, 0 + order + 1 + targetLd + targetShift, targetLd, blockA, 1 + (order + 1) * blockALd + blockAShift, blockALd, 1.0f, ref work, workOffset, workLd);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301384), optionText, ResourceStrings.Lookup(1472301404), cols, order, 1.0f, blockB, blockBOffset, blockBLd, ref work, workOffset, workLd);
                        if (rows > order)
                        {
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301421), rows - order, cols, order, -1.0f, blockA, 1 + (order + 1) * blockALd + blockAShift, blockALd, work, workOffset, workLd, 1.0f, ref target, 0 + order + 1 + targetLd + targetShift, targetLd);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301384), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301328), cols, order, 1.0f, blockA, blockAOffset, blockALd, ref work, workOffset, workLd);
                        index = 1;
                        for (; index <= order; index++)
                        {
                            workColumn = index * workLd + workShift;
                            row = 1;
                            for (; row <= cols; row++)
                            {
                                target[index + row * targetLd + targetShift] -= work[row + workColumn];
                            }
                        }

                        return;
                    }

                    if (this.meshData.SameLetter(option1, ResourceStrings.Lookup(1472301210)))
                    {
                        index = 1;
                        for (; index <= order; index++)
                        {
                            this.arrayMath.CopyVector(rows, target, 1 + index * targetLd + targetShift, 1, ref work, 0 + 1 + index * workLd + workShift, 1);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301384), ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301328), rows, order, 1.0f, blockA, blockAOffset, blockALd, ref work, workOffset, workLd);
                        if (cols > order)
                        {
                            // The remaining part of blockA starts at (1, order + 1), so its
                            // columns run along the columns of target past order.
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301421), rows, order, cols - order, 1.0f, target, 1 + (order + 1) * targetLd + targetShift, targetLd, blockA, 1 + (order + 1) * blockALd + blockAShift, blockALd, 1.0f, ref work, workOffset, workLd);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301384), option2, ResourceStrings.Lookup(1472301404), rows, order, 1.0f, blockB, blockBOffset, blockBLd, ref work, workOffset, workLd);
                        if (cols > order)
                        {
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301268), rows, cols - order, order, -1.0f, work, workOffset, workLd, blockA, 1 + (order + 1) * blockALd + blockAShift, blockALd, 1.0f, ref target, 1 + (order + 1) * targetLd + targetShift, targetLd);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301384), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301328), rows, order, 1.0f, blockA, blockAOffset, blockALd, ref work, workOffset, workLd);
                        index = 1;
                        for (; index <= order; index++)
                        {
                            targetColumn = index * targetLd + targetShift;
                            workColumn = index * workLd + workShift;
                            row = 1;
                            for (; row <= rows; row++)
                            {
                                target[row + targetColumn] -= work[row + workColumn];
                            }
                        }

                        return;
                    }
                }
                else
                {
                    if (this.meshData.SameLetter(option1, ResourceStrings.Lookup(1472301057)))
                    {
                        index = 1;
                        for (; index <= order; index++)
                        {
                            this.arrayMath.CopyVector(cols, target, 0 + rows - order + index + targetLd + targetShift, targetLd, ref work, 0 + 1 + index * workLd + workShift, 1);
                        }

                        // The trailing triangular block is found along blockA's first row, at
                        // column rows - order + 1.
                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301340), ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301328), cols, order, 1.0f, blockA, 1 + (rows - order + 1) * blockALd + blockAShift, blockALd, ref work, workOffset, workLd);
                        if (rows > order)
                        {
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301421), cols, order, rows - order, 1.0f, target, targetOffset, targetLd, blockA, blockAOffset, blockALd, 1.0f, ref work, workOffset, workLd);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301340), optionText, ResourceStrings.Lookup(1472301404), cols, order, 1.0f, blockB, blockBOffset, blockBLd, ref work, workOffset, workLd);
                        if (rows > order)
                        {
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301421), rows - order, cols, order, -1.0f, blockA, blockAOffset, blockALd, work, workOffset, workLd, 1.0f, ref target, targetOffset, targetLd);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301340), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301328), cols, order, 1.0f, blockA, 1 + (rows - order + 1) * blockALd + blockAShift, blockALd, ref work, workOffset, workLd);
                        index = 1;
                        for (; index <= order; index++)
                        {
                            workColumn = index * workLd + workShift;
                            row = 1;
                            for (; row <= cols; row++)
                            {
                                target[rows - order + index + row * targetLd + targetShift] -= work[row + workColumn];
                            }
                        }

                        return;
                    }

                    if (this.meshData.SameLetter(option1, ResourceStrings.Lookup(1472301210)))
                    {
                        index = 1;
                        for (; index <= order; index++)
                        {
                            this.arrayMath.CopyVector(rows, target, 1 + (cols - order + index) * targetLd + targetShift, 1, ref work, 0 + 1 + index * workLd + workShift, 1);
                        }

                        // Column form with the block last: the triangular block starts at column
                        // cols - order + 1 of blockA's first row.
                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301340), ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301328), rows, order, 1.0f, blockA, 1 + (cols - order + 1) * blockALd + blockAShift, blockALd, ref work, workOffset, workLd);
                        if (cols > order)
                        {
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301421), rows, order, cols - order, 1.0f, target, targetOffset, targetLd, blockA, blockAOffset, blockALd, 1.0f, ref work, workOffset, workLd);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301340), option2, ResourceStrings.Lookup(1472301404), rows, order, 1.0f, blockB, blockBOffset, blockBLd, ref work, workOffset, workLd);
                        if (cols > order)
                        {
                            this.basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301268), rows, cols - order, order, -1.0f, work, workOffset, workLd, blockA, blockAOffset, blockALd, 1.0f, ref target, targetOffset, targetLd);
                        }

                        this.columnSolver.MultiplyTriangular(ResourceStrings.Lookup(1472301466), ResourceStrings.Lookup(1472301340), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301328), rows, order, 1.0f, blockA, 1 + (cols - order + 1) * blockALd + blockAShift, blockALd, ref work, workOffset, workLd);
                        index = 1;
                        for (; index <= order; index++)
                        {
                            // highColumn addresses target column cols - order + index. This last
                            // case ends without a return statement, which has the same effect.
                            highColumn = (cols - order + index) * targetLd + targetShift;
                            workColumn = index * workLd + workShift;
                            row = 1;
                            for (; row <= rows; row++)
                            {
                                target[row + highColumn] -= work[row + workColumn];
                            }
                        }
                    }
                }
            }
        }
    }
