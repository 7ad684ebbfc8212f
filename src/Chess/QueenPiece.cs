namespace Chess
{
    /// <summary>
    /// Queen: every square a rook and a bishop of its colour would have from its square.
    /// </summary>
    public class QueenPiece : Piece
    {
        public QueenPiece(PieceColor color, int column, int row, int level) : base(color, column, row, level)
        {
            Type = PieceType.Queen;
            Point = 9f;
        }

        public override MoveType[,,] WhereCanMoveWhite(ChessGame chessGame)
        {
            return RookAndBishopCheck(chessGame);
        }

        public override MoveType[,,] WhereCanMoveBlack(ChessGame chessGame)
        {
            return RookAndBishopCheck(chessGame);
        }

        private MoveType[,,] RookAndBishopCheck(ChessGame chessGame)
        {
            MoveType[,,] movable = new RookPiece(Color, Column, Row, Level).WhereCanMove(chessGame);
            MoveType[,,] diagonal = new BishopPiece(Color, Column, Row, Level).WhereCanMove(chessGame);
            // Both mark a square they share the same way, so an unmarked rook square takes the
            // bishop's mark.
            for (int level = 0; level < ChessGame.LevelCount; level++)
                for (int row = 0; row < 8; row++)
                    for (int column = 0; column < 8; column++)
                        if (movable[level, row, column] == MoveType.Cant)
                            movable[level, row, column] = diagonal[level, row, column];
            return movable;
        }
    }
}
