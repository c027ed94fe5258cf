/*
 * Sorts count doubles in place, starting at offset. A direction whose first letter matches one
 * lookup string gives decreasing order, and one matching another gives increasing order. Positions
 * run from 1 to count and map to values[offset + i - 1]. Recursion is replaced by a stack of
 * start/end pairs kept in a field. Ranges longer than 21 elements are split by a median-of-three
 * partition, and shorter ones are finished by insertion sort. Bad arguments set info negative and
 * report the argument's position through the logger.
 */
using System;

namespace devDept.Meshing {

internal sealed class QuickSorter {
    private MeshData mesh;
    private ErrorLogger logger;
    /// <summary>
    /// Holds up to 32 pending start/end pairs; with stackBase -3, pair p lives at stack[2p - 2] and
    /// stack[2p - 1].
    /// </summary>
    private int[] stack = new int[2 * 32];
    public QuickSorter(MeshData meshData, ErrorLogger errorLogger) {
        mesh = meshData;
        logger = errorLogger;
    }
    /// <summary>
    /// Builds its own MeshData and ErrorLogger, so reports go to a logger created just for this
    /// sorter.
    /// </summary>
    public QuickSorter() {
        MeshData meshData = new MeshData();
        ErrorLogger errorLogger = new ErrorLogger();
        mesh = meshData;
        logger = errorLogger;
    }
    public void SortPartition(String direction, int count, ref double[] values, int offset, ref int info) {
        int inner, stackPointer, baseIndex, outer, stackBase, start, end;
        double held, middleValue;
        int order = 0;
        end = 0;
        outer = 0;
        inner = 0;
        start = 0;
        stackPointer = 0;
        double firstValue = 0.0D;
        double lastValue = 0.0D;
        middleValue = 0.0D;
        held = 0.0D;
        double swap = 0.0D;
        stackBase = -3;
        baseIndex = -1 + offset;
        direction = direction.Substring(0, 1);
        info = 0;
        // order stays -1 when neither letter matches, which becomes info -1; a negative count
        // gives -2, and the logger receives the positive position 1 or 2.
        order = -1;
        if (mesh.SameLetter(direction, ResourceStrings.Lookup(1472302525))) {
            order = 0;
        } else if (mesh.SameLetter(direction, ResourceStrings.Lookup(1472301097))) {
            order = 1;
        }
        if (order == -1) {
            info = -1;
        } else if (count < 0) {
            info = -2;
        }
        if (info != 0) {
            logger.Report(ResourceStrings.Lookup(1472302774), -info);
            return;
        }
        // Zero or one element is already sorted.
        if (count <= 1) {
            return;
        }
        stackPointer = 1;
        stack[3 + stackBase] = 1;
        stack[4 + stackBase] = count;
        do {
            start = stack[1 + (2 * stackPointer) + stackBase];
            end = stack[2 + (2 * stackPointer) + stackBase];
            stackPointer--;
            // Ranges of 2 to 21 elements (end - start from 1 to 20) are insertion-sorted, and a
            // one-element range is popped and dropped.
            if (end - start <= 20 && end - start > 0) {
                if (order == 0) {
                    outer = start + 1;
                    // insertion sort for short ranges
                    for (; outer <= end; outer++) {
                        // For order 0 a value moves left while it is greater than its neighbor,
                        // giving decreasing order, e.g. 3, 5, 4 becomes 5, 3, 4 and then 5, 4, 3.
                        inner = outer;
                        for (; inner >= start + 1; 
                             inner += -1) {
                            if (!(values[inner + baseIndex] > values[inner - 1 + baseIndex])) {
                                break;
                            }
                            held = values[inner + baseIndex];
                            values[inner + baseIndex] = values[inner - 1 + baseIndex];
                            values[inner - 1 + baseIndex] = held;
                        }
                    }
                } else {
                    outer = start + 1;

                    // insertion sort for short ranges
                    for (; outer <= end; outer++) {
                        // For order 1 the test is reversed to <, giving increasing order.
                        inner = outer;
                        for (; inner >= start + 1; 
                             inner += -1) {
                            if (!(values[inner + baseIndex] < values[inner - 1 + baseIndex])) {
                                break;
                            }
                            held = values[inner + baseIndex];
                            values[inner + baseIndex] = values[inner - 1 + baseIndex];
                            values[inner - 1 + baseIndex] = held;
                        }
                    }
                }
            } else if (end - start > 20) {
                firstValue = values[start + baseIndex];
                lastValue = values[end + baseIndex];
                // The pivot is the median of the first, middle and last values, e.g. 5, 7, 9 gives
                // 7 and 5, 3, 9 gives 5, which keeps already ordered input from producing lopsided
                // splits.
                outer = (start + end) / 2;
                middleValue = values[outer + baseIndex];
                // median of three
                if (firstValue < lastValue) {
                    if (middleValue < firstValue) {
                        held = firstValue;
                    } else if (middleValue < lastValue) {
                        held = middleValue;
                    } else {
                        held = lastValue;
                    }
                } else if (middleValue < lastValue) {
                    held = lastValue;
                } else if (middleValue < firstValue) {
                    held = middleValue;
                } else {
                    held = firstValue;
                }
                if (order == 0) {
                    // This is a Hoare-style scan for decreasing order. inner moves left past
                    // values below the pivot and outer moves right past values above it, and
                    // out-of-place pairs swap until the scans meet. Afterwards [start, inner]
                    // holds the larger values and [inner + 1, end] the rest.
                    outer = start - 1;
                    inner = end + 1;
                    while (true) {
                        inner--;
                        if (!(values[inner + baseIndex] < held)) {
                            do {
                                outer++;
                            } while (values[outer + baseIndex] > held);
                            if (outer >= inner) {
                                break;
                            }
                            swap = values[outer + baseIndex];
                            values[outer + baseIndex] = values[inner + baseIndex];
                            values[inner + baseIndex] = swap;
                        }
                    }
                    // The larger part is pushed first so the smaller one is popped next, which
                    // makes the number of pending pairs grow only with log2 of count.
                    if (inner - start > end - inner - 1) {
                        stackPointer++;
                        stack[1 + (2 * stackPointer) + stackBase] = start;
                        stack[2 + (2 * stackPointer) + stackBase] = inner;
                        stackPointer++;
                        stack[1 + (2 * stackPointer) + stackBase] = inner + 1;
                        stack[2 + (2 * stackPointer) + stackBase] = end;
                    } else {
                        stackPointer++;
                        stack[1 + (2 * stackPointer) + stackBase] = inner + 1;
                        stack[2 + (2 * stackPointer) + stackBase] = end;
                        stackPointer++;
                        stack[1 + (2 * stackPointer) + stackBase] = start;
                        stack[2 + (2 * stackPointer) + stackBase] = inner;
                    }
                } else {
                    // This is the same partition with the comparisons reversed for increasing
                    // order, so the left part ends up with the smaller values.
                    outer = start - 1;
                    inner = end + 1;
                    while (true) {
                        inner--;
                        if (!(values[inner + baseIndex] > held)) {
                            do {
                                outer++;
                            } while (values[outer + baseIndex] < held);
                            if (outer >= inner) {
                                break;
                            }
                            swap = values[outer + baseIndex];
                            values[outer + baseIndex] = values[inner + baseIndex];
                            values[inner + baseIndex] = swap;
                        }
                    }
                    if (inner - start > end - inner - 1) {
                        stackPointer++;
                        stack[1 + (2 * stackPointer) + stackBase] = start;
                        stack[2 + (2 * stackPointer) + stackBase] = inner;
                        stackPointer++;
                        stack[1 + (2 * stackPointer) + stackBase] = inner + 1;
                        stack[2 + (2 * stackPointer) + stackBase] = end;
                    } else {
                        stackPointer++;
                        stack[1 + (2 * stackPointer) + stackBase] = inner + 1;
                        stack[2 + (2 * stackPointer) + stackBase] = end;
                        stackPointer++;
                        stack[1 + (2 * stackPointer) + stackBase] = start;
                        stack[2 + (2 * stackPointer) + stackBase] = inner;
                    }
                }

            }
        } while (stackPointer > 0);
    }
}
}
