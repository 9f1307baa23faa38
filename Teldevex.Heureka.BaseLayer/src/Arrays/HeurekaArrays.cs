/*
 * Provides fixed-size containers of doubles with three or four dimensions, in two layouts:
 * rectangular multidimensional arrays and jagged arrays of arrays. Each type records its extents
 * in Dim when it is built, and offers an indexer, a copy into a new instance, a copy into an
 * existing one and a reset. All types except the rectangular three-dimensional one can also add
 * another instance element by element. The rectangular types copy and clear their flattened
 * storage through Array.Copy and Array.Clear, while the jagged types walk every level with nested
 * loops. No type resizes, so callers must pass copy and addition targets whose shape fits the
 * source.
 */
using System;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.Arrays {
    /// <summary>
    /// Serves only as a container for the nested array types and holds no state of its own.
    /// </summary>
    public class HeurekaArrays {
        public class Array4Dim {
            public double[,,,] Values { get; }
            public int[] Dim { get; }
            public Array4Dim(int dim1, int dim2, int dim3, int dim4) {
                Values = new double[dim1, dim2, dim3, dim4];
                Dim = new int[] { dim1, dim2, dim3, dim4 };
            }
            /// <summary>
            /// The dim array must have at least four entries. It is stored as Dim itself rather
            /// than copied, so later writes to it by the caller change Dim without resizing Values.
            /// </summary>
            public Array4Dim(int[] dim) {
                Values = new double[dim[0], dim[1], dim[2], dim[3]];
                Dim = dim;
            }
            public double this[int i1, int i2, int i3, int i4] {
                get { return Values[i1, i2, i3, i4]; }
                set { Values[i1, i2, i3, i4] = value; }
            }
            public Array4Dim Copy() {
                // The copy is built from this instance's own Dim array, so the original and the
                // copy share one Dim array.
                var copy = new Array4Dim(Dim);
                // Array.Copy reads multidimensional arrays as flattened in row-major order, with
                // the last index varying fastest. In a 2x3x4x5 array, element [0,0,1,0] sits at
                // flat position ((0*3+0)*4+1)*5+0 = 5, so same-shaped arrays receive every element
                // at the same indices.
                Array.Copy(Values, copy.Values, Dim.Product());
                return copy;
            }
            public void CopyTo(Array4Dim b) {
                // b must have the same rank. Because the copy is flat, a target of another shape
                // that has enough elements receives the values at different indices.
                Array.Copy(Values, b.Values, Dim.Product());
            }
            public void Reset(double value = 0.0) {
                // -0.0 compares equal to 0.0, so it also takes the clear path and leaves +0.0
                // everywhere. NaN never compares equal, so it is written by the loops.
                if (value == 0.0) {
                    Array.Clear(Values, 0, Dim.Product());
                } else {
                    for (var i1 = 0; i1 < Dim[0]; i1++) {
                        for (var i2 = 0; i2 < Dim[1]; i2++) {
                            for (var i3 = 0; i3 < Dim[2]; i3++) {
                                for (var i4 = 0; i4 < Dim[3]; i4++) {
                                    Values[i1, i2, i3, i4] = value;
                                }
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// The loops run over this instance's Dim, so b must be at least as large in every
            /// dimension or indexing throws IndexOutOfRangeException. b itself is left unchanged.
            /// </summary>
            public void AddValues(Array4Dim b) {
                for (var i1 = 0; i1 < Dim[0]; i1++) {
                    for (var i2 = 0; i2 < Dim[1]; i2++) {
                        for (var i3 = 0; i3 < Dim[2]; i3++) {
                            for (var i4 = 0; i4 < Dim[3]; i4++) {
                                Values[i1, i2, i3, i4] += b.Values[i1, i2, i3, i4];
                            }
                        }
                    }
                }
            }
        }

        public class Array3Dim {
            public double[,,] Values { get; }
            public int[] Dim { get; }
            public Array3Dim(int dim1, int dim2, int dim3) {
                Values = new double[dim1, dim2, dim3];
                Dim = new int[] { dim1, dim2, dim3 };
            }
            /// <summary>
            /// The dim array must have at least three entries and is kept as Dim without a copy, as
            /// in the four-dimensional type.
            /// </summary>
            public Array3Dim(int[] dim) {
                Values = new double[dim[0], dim[1], dim[2]];
                Dim = dim;
            }
            public double this[int i1, int i2, int i3] {
                get { return Values[i1, i2, i3]; }
                set { Values[i1, i2, i3] = value; }
            }
            public Array3Dim Copy() {
                var copy = new Array3Dim(Dim);
                // The copy is flat in row-major order as in Array4Dim.Copy, and the new instance
                // shares this Dim array.
                Array.Copy(Values, copy.Values, Dim.Product());                
                return copy;
            }
            public void CopyTo(Array3Dim b) {
                Array.Copy(Values, b.Values, Dim.Product());
            }
            public void Reset(double value = 0.0) {
                // As in Array4Dim, both 0.0 and -0.0 take the Array.Clear path and leave +0.0.
                if (value == 0.0) {
                    Array.Clear(Values, 0, Dim.Product());
                } else {
                    for (var i1 = 0; i1 < Dim[0]; i1++) {
                        for (var i2 = 0; i2 < Dim[1]; i2++) {
                            for (var i3 = 0; i3 < Dim[2]; i3++) {
                                Values[i1, i2, i3] = value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Values returns the internal arrays themselves, so writes through it change this instance
        /// directly.
        /// </summary>
        public class ArrayJagged3Dim : ICloneable {
            private double[][][] _array;
            private int[] _dim;
            public double this[int i1, int i2, int i3] {
                get { return _array[i1][i2][i3]; }
                set { _array[i1][i2][i3] = value; }
            }
            public double[][][] Values => _array;
            public int[] Dim => _dim;

            /// <summary>
            /// Every level is allocated at once, with all innermost rows having length dim3. A zero
            /// extent leaves the matching level empty.
            /// </summary>
            public ArrayJagged3Dim(int dim1, int dim2, int dim3) {
                _array = new double[dim1][][];
                _dim = new int[] { dim1, dim2, dim3 };

                for (var i = 0; i < _array.Length; i++) {
                    _array[i] = new double[dim2][];
                    for (var j = 0; j < _array[i].Length; j++) {
                        _array[i][j] = new double[dim3];
                    }
                }
            }

            public ArrayJagged3Dim Clone() {
                // MemberwiseClone copies field references, so the clone shares _dim. _array is
                // then replaced by new arrays at every level, so element writes on one instance
                // never reach the other.
                var returnValue = (ArrayJagged3Dim)MemberwiseClone();
                returnValue._array = new double[_array.Length][][];
                for (var i = 0; i < _array.Length; i++) {
                    returnValue._array[i] = new double[_array[i].Length][];
                    for (var j = 0; j < _array[i].Length; j++) {
                        returnValue._array[i][j] = (double[])_array[i][j].Clone();
                    }
                }
                return returnValue;
            }
            public ArrayJagged3Dim Copy() {
                return Clone();
            }

            /// <summary>
            /// This loop walks this instance's lengths at each level and writes into b's existing
            /// rows, so b must be at least as large at every level. b's arrays keep their identity.
            /// </summary>
            public void CopyTo(ArrayJagged3Dim b) {
                for (var i = 0; i < _array.Length; i++) {
                    for (var j = 0; j < _array[i].Length; j++) {
                        for (var k = 0; k < _array[i][j].Length; k++) {
                            b._array[i][j][k] = _array[i][j][k];
                        }
                    }
                }
            }

            /// <summary>
            /// Lengths come from this instance, so b must be at least as large at every level. Only
            /// this instance is modified.
            /// </summary>
            public void AddValues(ArrayJagged3Dim b) {
                for (var i = 0; i < _array.Length; i++) {
                    for (var j = 0; j < _array[i].Length; j++) {
                        for (var k = 0; k < _array[i][j].Length; k++) {
                            _array[i][j][k] += b._array[i][j][k];
                        }
                    }
                }
            }

            public void Reset() {                
                for (var i = 0; i < _array.Length; i++) {
                    for (var j = 0; j < _array[i].Length; j++) {
                        // Each innermost row is replaced by a new zero-filled array rather than
                        // cleared. Row arrays obtained earlier through Values therefore keep their
                        // old values and are no longer part of this instance.
                        _array[i][j] = new double[_array[i][j].Length];
                    }
                }
            }

            /// <summary>
            /// The explicit ICloneable member returns the same deep copy as the typed Clone.
            /// </summary>
            object ICloneable.Clone() {
                return Clone();
            }
        }

        public class ArrayJagged4Dim : ICloneable {
            private double[][][][] _array;
            private int[] _dim;
            public double this[int i1, int i2, int i3, int i4] {
                get { return _array[i1][i2][i3][i4]; }
                set { _array[i1][i2][i3][i4] = value; }
            }
            public double[][][][] Values => _array;
            public int[] Dim => _dim;

            public ArrayJagged4Dim(int dim1, int dim2, int dim3, int dim4) {
                _array = new double[dim1][][][];
                _dim = new int[] { dim1, dim2, dim3, dim4 };

                for (var i = 0; i < _array.Length; i++) {
                    _array[i] = new double[dim2][][];
                    for (var j = 0; j < _array[i].Length; j++) {
                        _array[i][j] = new double[dim3][];
                        for (var k = 0; k < _array[i][j].Length; k++) {
                            _array[i][j][k] = new double[dim4];
                        }
                    }
                }
            }
            /// <summary>
            /// This is a deep copy as in the three-dimensional type: _dim is shared, but new arrays
            /// are built at all four levels before the innermost rows are cloned.
            /// </summary>
            public ArrayJagged4Dim Clone() {
                var returnValue = (ArrayJagged4Dim)MemberwiseClone();
                returnValue._array = new double[_array.Length][][][];
                for (var i = 0; i < _array.Length; i++) {
                    returnValue._array[i] = new double[_array[i].Length][][];
                    for (var j = 0; j < _array[i].Length; j++) {
                        returnValue._array[i][j] = new double[_array[i][j].Length][];
                        for (var k = 0; k < _array[i][j].Length; k++) {
                            returnValue._array[i][j][k] = (double[])_array[i][j][k].Clone();
                        }
                    }
                }
                return returnValue;
            }

            public ArrayJagged4Dim Copy() {
                return Clone();
            }

            /// <summary>
            /// Lengths come from this instance at every level, and b's existing rows are
            /// overwritten in place, so b must be at least as large throughout.
            /// </summary>
            public void CopyTo(ArrayJagged4Dim b) {
                for (var i = 0; i < _array.Length; i++) {
                    for (var j = 0; j < _array[i].Length; j++) {
                        for (var k = 0; k < _array[i][j].Length; k++) {
                            for (var l = 0; l < _array[i][j][k].Length; l++) {
                                b._array[i][j][k][l] = _array[i][j][k][l];
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// b must be at least as large at every level or indexing throws
            /// IndexOutOfRangeException. Only this instance changes.
            /// </summary>
            public void AddValues(ArrayJagged4Dim b) {
                for (var i = 0; i < _array.Length; i++) {
                    for (var j = 0; j < _array[i].Length; j++) {
                        for (var k = 0; k < _array[i][j].Length; k++) {
                            for (var l = 0; l < _array[i][j][k].Length; l++) {
                                _array[i][j][k][l] += b._array[i][j][k][l];
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Unlike the three-dimensional jagged Reset, this one zeroes elements in place. Row
            /// references taken through Values stay attached and see the zeros.
            /// </summary>
            public void Reset() {
                for (var i = 0; i < _array.Length; i++) {
                    for (var j = 0; j < _array[i].Length; j++) {
                        for (var k = 0; k < _array[i][j].Length; k++) {
                            for (var l = 0; l < _array[i][j][k].Length; l++) {
                                _array[i][j][k][l] = 0;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// This returns the typed deep copy as object.
            /// </summary>
            object ICloneable.Clone() {
                return Clone();
            }
        }
    }
}
