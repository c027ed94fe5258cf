/*
 * Applies a sequence of plane rotations in place to a column-major matrix held in a flat double
 * array, using 1-based index arithmetic over caller-supplied offsets. The single working method
 * first checks three option strings, compared by their first letter, and the sizes. On bad input
 * it reports a nonzero code through the ErrorLogger and returns. Otherwise it runs one of twelve
 * loops, chosen by three options. Rotations either mix pairs of rows within every column or pairs
 * of columns within every row. They pair adjacent indices, the first index with each other index,
 * or each index with the last one. They run forward or backward. MeshData is used only to compare
 * the option letters.
 */
using System;
using System.Linq;

/// <summary>
/// classe che applica la matrice di rotazione
/// </summary>
internal sealed class DiagnosticSink
        {

            //dipendenze CLASSI
            private MeshData meshData;
            /// <summary>
            /// Both collaborators are fixed at construction: meshData supplies the SameLetter
            /// comparison of option letters, and errorLogger receives the code for rejected
            /// arguments.
            /// </summary>
            private ErrorLogger errorLogger;

            //costruttori

            /// <summary>
            /// costruttore di inizializzazione
            /// </summary>
            public DiagnosticSink(MeshData data, ErrorLogger logger)
            {
                // The passed instances are stored as given, so option matching and error reporting
                // go through the caller's objects.
                meshData = data;
                errorLogger = logger;
            }

            /// <summary>
            /// Creates its own MeshData and ErrorLogger, so errors from this instance go to a
            /// logger made here rather than one supplied by the caller.
            /// </summary>
            public DiagnosticSink()
            {
                MeshData data = new MeshData();
                ErrorLogger logger = new ErrorLogger();
                meshData = data;
                errorLogger = logger;
            }

            //metodi

            public void ApplyPlaneRotations(string side, string pivot, string direction, int rows, int cols, double[] cosines, int cosOffset, double[] sines, int sinOffset, ref double[] matrix, int matrixOffset, int leadingDim)
            {
                //dichiarazioni
                int inner = 0;
                // Rotation k reads its cosine and sine from cosines[cosOffset + k - 1] and
                // sines[sinOffset + k - 1]. The rows x cols matrix starts at matrixOffset with
                // column stride leadingDim. matrix is passed by ref but never reassigned, so only
                // its elements change.
                int outer;
                double cosValue, sinValue;
                int baseOffset;
                double temp;

                int offsetA, cosBase, sinBase, offsetB;
                int info = 0;
                int lastOffset;
                int sourceForward = 0;
                int sourceBackward = 0;
                int targetBackward = 0;

                //inizializzazioni
                outer = 0;
                cosValue = 0.0;
                sinValue = 0.0;
                temp = 0.0;
                lastOffset = 0;
                offsetB = 0;
                offsetA = 0;
                // cosBase and sinBase shift the arrays so that 1-based rotation k lands on index
                // cosOffset + k - 1. For example, cosOffset 5 puts rotation 1 at index 5.
                cosBase = (-1 + cosOffset);
                sinBase = (-1 + sinOffset);
                // baseOffset makes matrix[i + j * leadingDim + baseOffset] address 1-based element
                // (i, j) in column-major order. With matrixOffset 0 and leadingDim 4, element (2,
                // 3) is 2 + 12 - 5 = index 9, which is row offset 1 plus two columns of 4.
                baseOffset = (-1 - leadingDim + matrixOffset);

                //codice
                side = side.Substring(0, 1);
                // Together with the line above, only the first character of each option is kept,
                // so any longer word is matched by its initial letter. An empty or null option
                // throws in Substring before the argument checks run.
                pivot = pivot.Substring(0, 1);
                direction = direction.Substring(0, 1);
                info = 0;
				//        Test the input parameters.
				if (!meshData.SameLetter(side, ResourceStrings.Lookup(1472301057)) && !meshData.SameLetter(side, ResourceStrings.Lookup(1472301210)))
                    info = 1;
                else if (!meshData.SameLetter(pivot, ResourceStrings.Lookup(1472301162)) && !meshData.SameLetter(pivot, ResourceStrings.Lookup(1472301349)) && !meshData.SameLetter(pivot, ResourceStrings.Lookup(1472301154)))
                    info = 2;
                else if (!meshData.SameLetter(direction, ResourceStrings.Lookup(1472301202)) && !meshData.SameLetter(direction, ResourceStrings.Lookup(1472301154)))
                    info = 3;
                else if (rows < 0)
                    info = 4;
                else if (cols < 0)
                    info = 5;
                else if (leadingDim < Math.Max(1, rows))
                    info = 9;
                // The code names the failing argument: 1 side, 2 pivot, 3 direction, 4 negative
                // rows, 5 negative cols, 9 leadingDim below max(1, rows). The checks stop at the
                // first failure, and the matrix is left untouched.
                if (info != 0)
                {
                    errorLogger.Report(ResourceStrings.Lookup(1472302755), info);
                    return;
                }

                //     Quick return if possible
                if (rows == 0 || cols == 0)
                    return;

                // First side value: each rotation mixes two rows across all cols columns, so rows
                // - 1 rotations are read from each array. The second side value, further down,
                // mixes two columns across all rows and reads cols - 1 rotations.
                if (meshData.SameLetter(side, ResourceStrings.Lookup(1472301057)))
                {

					//        Form  B * op( X ) Gs
					if (meshData.SameLetter(pivot, ResourceStrings.Lookup(1472301162)))
                    {
						// Adjacent pivot, forward: rotation k acts on rows k and k + 1, for k = 1
						// up to rows - 1. Order matters, because each rotation reads a row the
						// previous one has just changed.
						if (meshData.SameLetter(direction, ResourceStrings.Lookup(1472301202)))
                        {
							for (outer = 1; outer <= (rows - 1); outer++)
                            {
                                cosValue = cosines[outer + cosBase];
                                sinValue = sines[outer + sinBase];
								// A rotation with cosine exactly 1 and sine exactly 0 is the
								// identity, so its sweep is skipped. Any other pair, even one
								// numerically close to it, is applied.
								if (cosValue != 1.0 || sinValue != 0.0)
                                {
									// For an index pair p < q, every branch computes new p = c * p
									// + s * q and new q = c * q - s * p. Only which element is
									// saved in temp differs.
									for (inner = 1; inner <= cols; inner++)
                                    {
                                        // temp saves row k + 1 before it is overwritten, and row k
                                        // is still unchanged when it is read. With c 0 and s 1,
                                        // values a in row k and b in row k + 1 become b and -a.
                                        temp = matrix[outer + 1 + inner * leadingDim + baseOffset];
                                        matrix[outer + 1 + inner * leadingDim + baseOffset] = cosValue * temp - sinValue * matrix[outer + inner * leadingDim + baseOffset];
                                        matrix[outer + inner * leadingDim + baseOffset] = sinValue * temp + cosValue * matrix[outer + inner * leadingDim + baseOffset];
                                    }
                                }
                            }
                        }
                        else if (meshData.SameLetter(direction, ResourceStrings.Lookup(1472301154)))
                        {
							// Backward variant: the same update with k running from rows - 1 down
							// to 1. When consecutive rotations share a row, the combined result
							// differs from the forward order.
							for (outer = rows - 1; outer >= 1; outer += -1)
                            {
                                cosValue = cosines[outer + cosBase];
                                sinValue = sines[outer + sinBase];
								if (cosValue != 1.0 || sinValue != 0.0)
                                {
									for (inner = 1; inner <= cols; inner++)
                                    {
                                        temp = matrix[outer + 1 + inner * leadingDim + baseOffset];
                                        matrix[outer + 1 + inner * leadingDim + baseOffset] = cosValue * temp - sinValue * matrix[outer + inner * leadingDim + baseOffset];
                                        matrix[outer + inner * leadingDim + baseOffset] = sinValue * temp + cosValue * matrix[outer + inner * leadingDim + baseOffset];
                                    }
                                }
                            }
                        }
                    }
                    else if (meshData.SameLetter(pivot, ResourceStrings.Lookup(1472301349)))
                    {
						if (meshData.SameLetter(direction, ResourceStrings.Lookup(1472301202)))
                        {
							// First-index pivot, forward: for k = 2 up to rows, rotation k - 1
							// mixes row k with row 1. Row 1 therefore accumulates every rotation,
							// while each other row is touched once.
							for (outer = 2; outer <= rows; outer++)
                            {
                                // The rotation index is outer - 1 because outer starts at 2, so
                                // rows - 1 cosine and sine pairs are still consumed.
                                cosValue = cosines[outer - 1 + cosBase];
                                sinValue = sines[outer - 1 + sinBase];
								if (cosValue != 1.0 || sinValue != 0.0)
                                {
									for (inner = 1; inner <= cols; inner++)
                                    {
                                        // Here temp saves row k, the higher index of the pair (1,
                                        // k), before row 1 is read.
                                        temp = matrix[outer + inner * leadingDim + baseOffset];
                                        matrix[outer + inner * leadingDim + baseOffset] = cosValue * temp - sinValue * matrix[1 + inner * leadingDim + baseOffset];
                                        matrix[1 + inner * leadingDim + baseOffset] = sinValue * temp + cosValue * matrix[1 + inner * leadingDim + baseOffset];
                                    }
                                }
                            }
                        }
                        else if (meshData.SameLetter(direction, ResourceStrings.Lookup(1472301154)))
                        {
							// Backward variant of the first-index pivot: row k runs from rows down
							// to 2, still always paired with row 1.
							for (outer = rows; outer >= 2; outer += -1)
                            {
                                cosValue = cosines[outer - 1 + cosBase];
                                sinValue = sines[outer - 1 + sinBase];
								if (cosValue != 1.0 || sinValue != 0.0)
                                {
									for (inner = 1; inner <= cols; inner++)
                                    {
                                        temp = matrix[outer + inner * leadingDim + baseOffset];
                                        matrix[outer + inner * leadingDim + baseOffset] = cosValue * temp - sinValue * matrix[1 + inner * leadingDim + baseOffset];
                                        matrix[1 + inner * leadingDim + baseOffset] = sinValue * temp + cosValue * matrix[1 + inner * leadingDim + baseOffset];
                                    }
                                }
                            }
                        }
                    }
                    else if (meshData.SameLetter(pivot, ResourceStrings.Lookup(1472301154)))
                    {
						// Last-index pivot, forward: rotation k, for k = 1 up to rows - 1, mixes
						// row k with row rows. temp saves row k, and row rows accumulates every
						// rotation.
						if (meshData.SameLetter(direction, ResourceStrings.Lookup(1472301202)))
                        {
							for (outer = 1; outer <= (rows - 1); outer++)
                            {
                                cosValue = cosines[outer + cosBase];
                                sinValue = sines[outer + sinBase];
								if (cosValue != 1.0 || sinValue != 0.0)
                                {
									for (inner = 1; inner <= cols; inner++)
                                    {
                                        temp = matrix[outer + inner * leadingDim + baseOffset];
                                        matrix[outer + inner * leadingDim + baseOffset] = sinValue * matrix[rows + inner * leadingDim + baseOffset] + cosValue * temp;
                                        matrix[rows + inner * leadingDim + baseOffset] = cosValue * matrix[rows + inner * leadingDim + baseOffset] - sinValue * temp;
                                    }
                                }
                            }
                        }
                        else if (meshData.SameLetter(direction, ResourceStrings.Lookup(1472301154)))
                        {
							// Backward variant of the last-index pivot: k runs from rows - 1 down
							// to 1 against the same last row.
							for (outer = rows - 1; outer >= 1; outer += -1)
                            {
                                cosValue = cosines[outer + cosBase];
                                sinValue = sines[outer + sinBase];
								if (cosValue != 1.0 || sinValue != 0.0)
                                {
									for (inner = 1; inner <= cols; inner++)
                                    {
                                        temp = matrix[outer + inner * leadingDim + baseOffset];
                                        matrix[outer + inner * leadingDim + baseOffset] = sinValue * matrix[rows + inner * leadingDim + baseOffset] + cosValue * temp;
                                        matrix[rows + inner * leadingDim + baseOffset] = cosValue * matrix[rows + inner * leadingDim + baseOffset] - sinValue * temp;
                                    }
                                }
                            }
                        }
                    }



                }
                else if (meshData.SameLetter(side, ResourceStrings.Lookup(1472301210)))
                {
					//        Form  Gs * op( X ) B
					if (meshData.SameLetter(pivot, ResourceStrings.Lookup(1472301162)))
                    {
						if (meshData.SameLetter(direction, ResourceStrings.Lookup(1472301202)))
                        {
							// Second side value, adjacent pivot, forward: rotation k mixes columns
							// k and k + 1 over all rows, for k = 1 up to cols - 1.
							for (outer = 1; outer <= (cols - 1); outer++)
                            {
                                cosValue = cosines[outer + cosBase];
                                sinValue = sines[outer + sinBase];
								if (cosValue != 1.0 || sinValue != 0.0)
                                {
									// The column starts are computed once per rotation, so the
									// inner loop only adds the row index. sourceForward and
									// offsetB both address column k + 1, so temp is read from the
									// column that is then overwritten.
									sourceForward = (outer + 1) * leadingDim + baseOffset;
									offsetB = (outer + 1) * leadingDim + baseOffset;
									offsetA = outer * leadingDim + baseOffset;
									for (inner = 1; inner <= rows; inner++)
                                    {
                                        temp = matrix[inner + sourceForward];
                                        matrix[inner + offsetB] = cosValue * temp - sinValue * matrix[inner + offsetA];
                                        matrix[inner + offsetA] = sinValue * temp + cosValue * matrix[inner + offsetA];
                                    }
                                }
                            }
                        }
                        else if (meshData.SameLetter(direction, ResourceStrings.Lookup(1472301154)))
                        {
							// Backward variant over the same column pairs, from k = cols - 1 down
							// to 1.
							for (outer = cols - 1; outer >= 1; outer += -1)
                            {
                                cosValue = cosines[outer + cosBase];
                                sinValue = sines[outer + sinBase];
								if (cosValue != 1.0 || sinValue != 0.0)
                                {
									// As in the forward loop, sourceBackward and targetBackward
									// both point at column k + 1, and offsetA points at column k.
									sourceBackward = (outer + 1) * leadingDim + baseOffset;
									targetBackward = (outer + 1) * leadingDim + baseOffset;
									offsetA = outer * leadingDim + baseOffset;
									for (inner = 1; inner <= rows; inner++)
                                    {
                                        temp = matrix[inner + sourceBackward];
                                        matrix[inner + targetBackward] = cosValue * temp - sinValue * matrix[inner + offsetA];
                                        matrix[inner + offsetA] = sinValue * temp + cosValue * matrix[inner + offsetA];
                                    }
                                }
                            }
                        }
                    }
                    else if (meshData.SameLetter(pivot, ResourceStrings.Lookup(1472301349)))
                    {
						if (meshData.SameLetter(direction, ResourceStrings.Lookup(1472301202)))
                        {
							// First-index pivot on columns: for k = 2 up to cols, rotation k - 1
							// mixes column k with column 1. Column 1 starts at leadingDim +
							// baseOffset.
							for (outer = 2; outer <= cols; outer++)
                            {
                                cosValue = cosines[outer - 1 + cosBase];
                                sinValue = sines[outer - 1 + sinBase];
								if (cosValue != 1.0 || sinValue != 0.0)
                                {
									offsetA = outer * leadingDim + baseOffset;
									offsetB = leadingDim + baseOffset;
									for (inner = 1; inner <= rows; inner++)
                                    {
                                        temp = matrix[inner + offsetA];
                                        matrix[inner + offsetA] = cosValue * temp - sinValue * matrix[inner + offsetB];
                                        matrix[inner + offsetB] = sinValue * temp + cosValue * matrix[inner + offsetB];
                                    }
                                }
                            }
                        }
                        else if (meshData.SameLetter(direction, ResourceStrings.Lookup(1472301154)))
                        {
							// Backward variant: column k runs from cols down to 2, always paired
							// with column 1.
							for (outer = cols; outer >= 2; outer += -1)
                            {
                                cosValue = cosines[outer - 1 + cosBase];
                                sinValue = sines[outer - 1 + sinBase];
								if (cosValue != 1.0 || sinValue != 0.0)
                                {
									offsetA = outer * leadingDim + baseOffset;
									offsetB = leadingDim + baseOffset;
									for (inner = 1; inner <= rows; inner++)
                                    {
                                        temp = matrix[inner + offsetA];
                                        matrix[inner + offsetA] = cosValue * temp - sinValue * matrix[inner + offsetB];
                                        matrix[inner + offsetB] = sinValue * temp + cosValue * matrix[inner + offsetB];
                                    }
                                }
                            }
                        }
                    }
                    else if (meshData.SameLetter(pivot, ResourceStrings.Lookup(1472301154)))
                    {
						// Last-index pivot on columns: rotation k mixes column k with column cols,
						// which is addressed through lastOffset.
						if (meshData.SameLetter(direction, ResourceStrings.Lookup(1472301202)))
                        {
							for (outer = 1; outer <= (cols - 1); outer++)
                            {
                                cosValue = cosines[outer + cosBase];
                                sinValue = sines[outer + sinBase];
								if (cosValue != 1.0 || sinValue != 0.0)
                                {
									offsetA = outer * leadingDim + baseOffset;
									lastOffset = cols * leadingDim + baseOffset;
									for (inner = 1; inner <= rows; inner++)
                                    {
                                        temp = matrix[inner + offsetA];
                                        matrix[inner + offsetA] = sinValue * matrix[inner + lastOffset] + cosValue * temp;
                                        matrix[inner + lastOffset] = cosValue * matrix[inner + lastOffset] - sinValue * temp;
                                    }
                                }
                            }
                        }
                        else if (meshData.SameLetter(direction, ResourceStrings.Lookup(1472301154)))
                        {
							// Backward variant: k runs from cols - 1 down to 1 against the last
							// column.
							for (outer = cols - 1; outer >= 1; outer += -1)
                            {
                                cosValue = cosines[outer + cosBase];
                                sinValue = sines[outer + sinBase];
								if (cosValue != 1.0 || sinValue != 0.0)
                                {
									offsetA = outer * leadingDim + baseOffset;
									lastOffset = cols * leadingDim + baseOffset;
									for (inner = 1; inner <= rows; inner++)
                                    {
                                        temp = matrix[inner + offsetA];
                                        matrix[inner + offsetA] = sinValue * matrix[inner + lastOffset] + cosValue * temp;
                                        matrix[inner + lastOffset] = cosValue * matrix[inner + lastOffset] - sinValue * temp;
                                    }
                                }
                            }
                        }
                    }

                }
                // The matrix has been changed in place. No success code is reported, and only a
                // rejected argument reaches errorLogger.
                return;
            }
        }
