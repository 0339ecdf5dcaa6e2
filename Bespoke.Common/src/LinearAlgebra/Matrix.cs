/*
 * A dense matrix of doubles for the classifiers' covariance matrices and the surface's
 * calibration transforms.
 */
using System;

namespace Bespoke.Common.LinearAlgebra
{
    /// <summary>
    /// A rows by cols matrix of doubles.
    /// </summary>
    [Serializable]
    public class Matrix
    {
        /// <summary>
        /// The number of rows.
        /// </summary>
        public readonly int rows;

        /// <summary>
        /// The number of columns.
        /// </summary>
        public readonly int cols;

        private double[,] mData;

        /// <summary>
        /// Creates an n by n matrix of zeros.
        /// </summary>
        public Matrix(int n)
            : this(n, n)
        {
        }

        /// <summary>
        /// Creates a rows by cols matrix of zeros.
        /// </summary>
        public Matrix(int rows, int cols)
        {
            this.rows = rows;
            this.cols = cols;
            mData = new double[rows, cols];
        }

        /// <summary>
        /// Gets the elements, indexed [row, column].
        /// </summary>
        public double[,] Data
        {
            get { return mData; }
        }

        /// <summary>
        /// Gets or sets the element at row, column.
        /// </summary>
        public double this[int row, int col]
        {
            get { return mData[row, col]; }
            set { mData[row, col] = value; }
        }

        #region Methods

        /// <summary>
        /// Gets the inverse by Gauss-Jordan elimination with partial pivoting. The inverse of a
        /// singular matrix holds NaN or infinite elements.
        /// </summary>
        public Matrix Inverse()
        {
            Assert.IsTrue("rows == cols", rows == cols);

            int n = rows;
            double[,] work = (double[,])mData.Clone();
            Matrix inverse = new Matrix(n);
            for (int i = 0; i < n; i++)
            {
                inverse[i, i] = 1.0;
            }

            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < n; row++)
                {
                    if (Math.Abs(work[row, col]) > Math.Abs(work[pivot, col]))
                    {
                        pivot = row;
                    }
                }

                if (pivot != col)
                {
                    SwapRows(work, col, pivot);
                    SwapRows(inverse.mData, col, pivot);
                }

                double divisor = work[col, col];
                for (int j = 0; j < n; j++)
                {
                    work[col, j] /= divisor;
                    inverse.mData[col, j] /= divisor;
                }

                for (int row = 0; row < n; row++)
                {
                    if (row != col)
                    {
                        double factor = work[row, col];
                        for (int j = 0; j < n; j++)
                        {
                            work[row, j] -= factor * work[col, j];
                            inverse.mData[row, j] -= factor * inverse.mData[col, j];
                        }
                    }
                }
            }

            return inverse;
        }

        private static void SwapRows(double[,] data, int row1, int row2)
        {
            for (int j = 0; j < data.GetLength(1); j++)
            {
                double temp = data[row1, j];
                data[row1, j] = data[row2, j];
                data[row2, j] = temp;
            }
        }

        #endregion

        #region Operators

        /// <summary>
        /// Multiplies two matrices.
        /// </summary>
        public static Matrix operator *(Matrix left, Matrix right)
        {
            Assert.ParamIsNotNull("left", left);
            Assert.ParamIsNotNull("right", right);
            Assert.IsTrue("left.cols == right.rows", left.cols == right.rows);

            Matrix product = new Matrix(left.rows, right.cols);
            for (int row = 0; row < left.rows; row++)
            {
                for (int col = 0; col < right.cols; col++)
                {
                    double sum = 0.0;
                    for (int k = 0; k < left.cols; k++)
                    {
                        sum += left.mData[row, k] * right.mData[k, col];
                    }
                    product.mData[row, col] = sum;
                }
            }

            return product;
        }

        #endregion
    }
}
