// Stand-in for Apex Path's MatrixBounds: an inclusive range of columns and rows of a cell matrix.
namespace Apex.DataStructures
{
	public struct MatrixBounds
	{
		public static readonly MatrixBounds nullBounds = new MatrixBounds(-1, -1, -2, -2);

		public int minColumn;
		public int minRow;
		public int maxColumn;
		public int maxRow;

		public MatrixBounds(int minColumn, int minRow, int maxColumn, int maxRow)
		{
			this.minColumn = minColumn;
			this.minRow = minRow;
			this.maxColumn = maxColumn;
			this.maxRow = maxRow;
		}

		public bool isEmpty
		{
			get { return maxColumn < minColumn || maxRow < minRow; }
		}

		public static MatrixBounds Combine(MatrixBounds a, MatrixBounds b)
		{
			if (a.isEmpty) return b;
			if (b.isEmpty) return a;
			return new MatrixBounds(
				System.Math.Min(a.minColumn, b.minColumn),
				System.Math.Min(a.minRow, b.minRow),
				System.Math.Max(a.maxColumn, b.maxColumn),
				System.Math.Max(a.maxRow, b.maxRow));
		}
	}
}
