/*
 * Checks the row operations of Matrix and RREF, which reduces a matrix to reduced row echelon
 * form.
 */
using BaseTools.Maths;
using Xunit;

namespace BaseTools.Tests
{
    public class MatrixTests
    {
        static double[,] Reduced(double[,] table)
        {
            // The values are read back from table itself, so RREF must change the array the Matrix
            // was built on; rounding to nine places hides floating-point error.
            Matrix.RREF(new Matrix(table));
            for (int r = 0; r < table.GetLength(0); r++)
            {
                for (int c = 0; c < table.GetLength(1); c++) { table[r, c] = System.Math.Round(table[r, c], 9); }
            }
            return table;
        }

        [Fact]
        public void RrefSolvesANonSingularSystem()
        {
            // The augmented system 2x+y-z=8, -3x-y+2z=-11, -2x+y+2z=-3 reduces to x=2, y=3, z=-1
            // in the last column.
            Assert.Equal(new double[,] { { 1, 0, 0, 2 }, { 0, 1, 0, 3 }, { 0, 0, 1, -1 } },
                Reduced(new double[,] { { 2, 1, -1, 8 }, { -3, -1, 2, -11 }, { -2, 1, 2, -3 } }));
        }

        [Fact]
        public void RrefLeavesZeroRowsOfASingularMatrix()
        {
            // Dependent rows reduce to zero rows, and a matrix of zeros stays as it is.
            Assert.Equal(new double[,] { { 1, 2 }, { 0, 0 } }, Reduced(new double[,] { { 1, 2 }, { 2, 4 } }));
            Assert.Equal(new double[,] { { 1, 0, -1 }, { 0, 1, 2 }, { 0, 0, 0 } },
                Reduced(new double[,] { { 1, 2, 3 }, { 2, 4, 6 }, { 1, 1, 1 } }));
            Assert.Equal(new double[2, 2], Reduced(new double[2, 2]));
        }

        [Fact]
        public void RowOperationsMatchTheirDocExamples()
        {
            Matrix m = new Matrix(new double[,] { { 1, 1, 1 }, { 2, 3, 4 }, { 0, 0, 2 } });
            // Rows 0 and 2 trade places; then row 1 (4,5,6) is scaled by 2 to 8,10,12 and divided
            // by 4 to 2,2.5,3.
            m.SwapRows(0, 2);
            Assert.Equal(new double[,] { { 0, 0, 2 }, { 2, 3, 4 }, { 1, 1, 1 } }, m.MatrixTable);

            m = new Matrix(new double[,] { { 1, 2, 3 }, { 4, 5, 6 }, { 0, 0, 2 } });
            m.ScaleRow(1, 2);
            Assert.Equal(new double[,] { { 1, 2, 3 }, { 8, 10, 12 }, { 0, 0, 2 } }, m.MatrixTable);
            m.DivideRow(1, 4);
            Assert.Equal(new double[,] { { 1, 2, 3 }, { 2, 2.5, 3 }, { 0, 0, 2 } }, m.MatrixTable);
        }
    }
}
