/*
 * Base for all pieces, holding colour, position on the [level, row, column] board, first-move
 * flags and material value, plus the square test every subclass uses. WhereCanMove dispatches to
 * the colour-specific virtual; the base versions return a grid left at default values. Move and
 * SetPosition both update position, but only a real Move clears FirstMove and recomputes
 * TwoSquareMoved.
 */
using UnityEngine;

namespace Chess
{
    public class Piece
    {
        protected float Point = 0;
        public Piece(PieceColor color, int column, int row, int level)
        {
            Color = color;
            Column = column;
            Row = row;
            Level = level;
            FirstMove = true;
        }

        public PieceType Type { get; protected set; }
        public PieceColor Color { get; protected set; }
        public int Column { get; protected set; }
        public int Row { get; protected set; }
        public int Level { get; protected set; }
        public bool FirstMove { get; protected set; }
        public bool TwoSquareMoved { get; set; }

        public virtual float GetPoint()
        {
            return Point;
        }
        #region CheckMove
        public virtual MoveType[,,] WhereCanMoveWhite(ChessGame chessGame)
        {
            return new MoveType[ChessGame.LevelCount, 8, 8];
        }
        public virtual MoveType[,,] WhereCanMoveBlack(ChessGame chessGame)
        {
            return new MoveType[ChessGame.LevelCount, 8, 8];
        }

        public MoveType[,,] WhereCanMove(ChessGame chessGame)
        {
            //White or Black?
            if (this.Color == PieceColor.White) { return WhereCanMoveWhite(chessGame); }
            else { return WhereCanMoveBlack(chessGame); }
        }
        #endregion

        public void Move(int column, int row, int level, bool fakeMove = false)
        {
            // The row distance is taken before the position is overwritten. Only rows count, so
            // level or column changes never set TwoSquareMoved.
            int moveDistance = Mathf.Abs(Row - row);
            Column = column;
            Row = row;
            Level = level;
            // A fake move changes only the coordinates; FirstMove and TwoSquareMoved keep their
            // values.
            if (!fakeMove)
            {
                FirstMove = false;
                TwoSquareMoved = false;
                if (Type == PieceType.Pawn && moveDistance == 2)
                    TwoSquareMoved = true;
            }
        }
        
        public AiPosition GetPosition()
        {
            return new AiPosition(Column, Row, Level);
        }

        public void SetPosition(AiPosition newPosition)
        {
            Level = newPosition.level;
            Column = newPosition.column;
            Row = newPosition.row;
        }

        public bool BoundaryCheck(int col, int row, int level)
        {
            return (col >= 0 && col < 8) &&
                (row >= 0 && row < 8) &&
                (level >= 0 && level < ChessGame.LevelCount);
        }

        /// <summary>
        /// Marks one target and returns true only for an empty in-bounds square other than the
        /// piece's own. Enemy squares are marked Take and ally squares CantBecauseAllyPieceIsThere,
        /// and both return false; off-board squares also return false and stay unmarked. Sliding
        /// callers stop on false, so a ray ends at the first piece it meets.
        /// </summary>
        protected bool InnerMoveCheck(int c, int r, int l, MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor)
        {
            bool result = false;
            bool sameSpace = (Level == l && Row == r && Column == c);
            if (!sameSpace && BoundaryCheck(c, r, l))
            {
                if (chessGame.Board[l, r, c].HasPiece)
                {
                    if (chessGame.Board[l, r, c].Piece.Color != ownColor)
                        movable[l, r, c] = MoveType.Take;
                    else
                        movable[l, r, c] = MoveType.CantBecauseAllyPieceIsThere;
                }
                else
                {
                    movable[l, r, c] = MoveType.Can;
                    result = true;
                }
            }
            return result;
        }
    }
}
