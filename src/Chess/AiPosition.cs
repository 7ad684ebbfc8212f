/*
 * Holds a mutable board square and gives it value equality through ==, != and Equals, so two
 * separate instances with the same column, row and level compare equal. The hash is built from the
 * same three values, so equal positions always give equal hashes.
 */
namespace Chess
{
    /// <summary>
    /// A square given by column, row and level. Two positions are equal when the three values are.
    /// </summary>
    public class AiPosition
    {
        public int column;
        public int row;
        public int level;

        public AiPosition()
        {
        }

        public AiPosition(int column, int row, int level)
        {
            Set(column, row, level);
        }

        public void Set(int column, int row, int level)
        {
            this.column = column;
            this.row = row;
            this.level = level;
        }

        public void SetAsPiecePosition(Piece piece)
        {
            Set(piece.Column, piece.Row, piece.Level);
        }

        public static bool operator ==(AiPosition a, AiPosition b)
        {
            // Two null references compare equal, and a null compared with any non-null position is
            // unequal.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            return a.column == b.column && a.row == b.row && a.level == b.level;
        }

        public static bool operator !=(AiPosition a, AiPosition b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as AiPosition;
        }

        public override int GetHashCode()
        {
            // Worked example: (column 2, row 3, level 1) gives (1 * 8 + 3) * 8 + 2 = 90. Columns
            // and rows from 0 to 7 give each square a distinct value.
            return (level * 8 + row) * 8 + column;
        }

        public override string ToString()
        {
            return "(" + column + ", " + row + ", " + level + ")";
        }
    }
}
