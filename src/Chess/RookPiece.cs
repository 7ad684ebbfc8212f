using UnityEngine;

namespace Chess
{
    /// <summary>
    /// Rook: slides along one axis at a time, the four straight lines on its own level and straight
    /// up and down through the levels.
    /// </summary>
    public class RookPiece : Piece
    {
        public RookPiece(PieceColor color, int column, int row, int level) : base(color, column, row, level)
        {
            Type = PieceType.Rook;
            Point = 5f;
        }

        public override MoveType[,,] WhereCanMoveWhite(ChessGame chessGame)
        {
            MoveType[,,] movable = new MoveType[ChessGame.LevelCount, 8, 8];
            StraightCheck(movable, chessGame, PieceColor.White);
            return movable;
        }

        public override MoveType[,,] WhereCanMoveBlack(ChessGame chessGame)
        {
            MoveType[,,] movable = new MoveType[ChessGame.LevelCount, 8, 8];
            StraightCheck(movable, chessGame, PieceColor.Black);
            return movable;
        }

        private void StraightCheck(MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor)
        {
            //Row, column and level lines
            SlideCheck(0, 1, 0, movable, chessGame, ownColor);
            SlideCheck(0, -1, 0, movable, chessGame, ownColor);
            SlideCheck(1, 0, 0, movable, chessGame, ownColor);
            SlideCheck(-1, 0, 0, movable, chessGame, ownColor);
            SlideCheck(0, 0, 1, movable, chessGame, ownColor);
            SlideCheck(0, 0, -1, movable, chessGame, ownColor);
        }

        /// <summary>
        /// Each slide stops after the first square that is not empty, which InnerMoveCheck has
        /// already marked.
        /// </summary>
        private void SlideCheck(int columnStep, int rowStep, int levelStep, MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor)
        {
            for (int i = 1; i < 8; i++)
            {
                if (!InnerMoveCheck(Column + i * columnStep, Row + i * rowStep, Level + i * levelStep, movable, chessGame, ownColor))
                    break;
            }
        }
    }
}
