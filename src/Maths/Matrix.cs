using System.Text;
using System.Linq;

namespace BaseTools.Maths {
  /// <summary>
  /// Represents a matrix structure: an X by Y matrix of numbers.
  /// </summary>
  public class Matrix {
    private double[,] table;

    /// <summary>
    /// One line per row, e.g. "[1, 2]" then "[3, 4]".
    /// </summary>
    public override string ToString() {
      var rv = new StringBuilder();
      int rows = table.GetLength(0), cols = table.GetLength(1);
      for(int r = 0; r < rows; r++) {
        rv.Append("[");
        for(int c = 0; c < cols; c++) {
          if(c != 0) { rv.Append(", "); }
          rv.Append(table[r, c].ToString());
        }
        rv.AppendLine("]");
      }
      return rv.ToString();
    }

    /// <summary>
    /// Gets the double[,] specified in this matrix
    /// </summary>
    public double[,] MatrixTable {
      get { return table; }
      // The array is stored as given, so later changes to it show in this matrix.
      set { table = value; }
    }

    /// <summary>
    /// Returns the count of Vertical entries in the matrix. That is, rows.
    /// </summary>
    public int Rows {
      get { return table.GetLength(0); }
    }

    /// <summary>
    /// Returns the count of Horizontal entries in the matrix, that is, Columns.
    /// </summary>
    public int Columns {
      get { return table.GetLength(1); }
    }

    /// <summary>
    /// Creates a matrix of a specified size
    /// </summary>
    public Matrix(int rows, int cols) {
      this.table = new double[rows, cols];
    }
    /// <summary>
    /// Creates a matrix containing the specific input table.
    /// </summary>
    public Matrix(double[,] t) {
      // Keeps the caller's array; RREF on this matrix changes that array too.
      this.table = t;
    }

    /// <summary>
    /// You can access the members of the matrix as if it were a multidimentional
    /// array of doubles.
    /// </summary>
    public double this[int r, int c] {
      get { return table[r, c]; }
      set { table[r, c] = value; }
    }

    /// <summary>
    /// Swaps the specified rows' data.
    /// For matrix: 
    /// {
    ///     {1, 1, 1},
    ///     {2, 3, 4},
    ///     {0, 0, 2}
    /// }
    /// 
    /// SwapRows(0, 2) results in:
    /// {
    ///     {0, 0, 2},
    ///     {2, 3, 4},
    ///     {1, 1, 1}
    /// }
    /// </summary>
    /// <param name="a">The row to be swapped</param>
    /// <param name="b">The row to swap with</param>
    public void SwapRows(int a, int b) {
      for(int cols = table.GetLength(1), c = 0; c < cols; c++) {
        var temp = table[a, c];
        table[a, c] = table[b, c];
        table[b, c] = temp;
      }
    }

    /// <summary>
    /// Divides the specified row by the scale.
    /// For the matrix:
    /// {
    ///     {1, 2, 3},
    ///     {4, 5, 6},
    ///     {0, 0, 2}
    /// }
    /// 
    /// The call DivideRow(1, 2) would produce:
    /// {
    ///     {1, 2, 3},
    ///     {2, 2.5, 3},
    ///     {0, 0, 2}
    /// }
    /// </summary>
    /// <param name="row">The row to divide</param>
    /// <param name="scale">The divisor</param>
    public void DivideRow(int row, double scale) {
      for(int cols = table.GetLength(1), c = 0; c < cols; c++) {
        // A scale of zero gives infinities or NaN instead of throwing.
        table[row, c] /= scale;
      }
    }

    /// <summary>
    /// Scales the row by the multiplier provided.
    /// For the matrix:
    /// {
    ///     {1, 2, 3},
    ///     {4, 5, 6},
    ///     {0, 0, 2}
    /// }
    /// 
    /// The call ScaleRow(1, 2) would produce:
    /// {
    ///     {1, 2, 3},
    ///     {8, 10, 12},
    ///     {0, 0, 2}
    /// }
    /// </summary>
    /// <param name="row">The row to scale</param>
    /// <param name="scale">The multiplier</param>
    public void ScaleRow(int row, double scale) {
      for(int cols = table.GetLength(1), c = 0; c < cols; c++) {
        table[row, c] *= scale;
      }
    }

    /// <summary>
    /// Converts the matrix to a Product Reduced Row Echelon form.
    /// </summary>
    public static void RREF(Matrix a) {
      // Works in place on this matrix's table.
      RREF(ref a.table);
    }
    /// <summary>
    /// Converts the matrix to a Product Reduced Row Echelon form of the table provided.
    /// </summary>
    public static void RREF(ref double[,] matrix) {
      int lead = 0,
          rowCount = matrix.GetLength(0),
          colCount = matrix.GetLength(1);
      for(int r = 0; r < rowCount; r++) {
        // Stops once every column has been used as a pivot.
        if(colCount <= lead) { return; }
        int i = r;
        // Looks down the current column for a nonzero pivot, moving right when a column is all
        // zero below row r.
        while(matrix[i, lead] == 0) {
          i++;
          if(i == rowCount) {
            i = r;
            lead++;
            // If no column is left, the remaining rows are all zero and the form is reached.
            if(colCount == lead) {
              return;
            }
          }
        }

        // Swaps row i into position r.
        for(int col = 0; col < colCount; col++) {
          double temp = matrix[r, col];
          matrix[r, col] = matrix[i, col];
          matrix[i, col] = temp;
        }
        // Scales the pivot row so the pivot is 1.
        double divisor = matrix[r, lead];
        for(int col = 0; col < colCount; col++) {
          matrix[r, col] /= divisor;
        }

        // Clears the pivot column in every other row, above and below, giving reduced form.
        for(int row = 0; row < rowCount; row++) {
          if(row != r) {
            double multip = matrix[row, lead];
            for(int col = 0; col < colCount; col++) {
              matrix[row, col] -= multip * matrix[r, col];
            }
          }
        }
        lead++;
      }
    }
  }
}
