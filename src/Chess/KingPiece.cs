/*
 * Computes a king's destinations on the layered board: every neighbour on its own level, the
 * squares directly above and below, the neighbours of those squares on the adjacent levels, and
 * castling squares on the home row. Both WhereCanMove variants fill one grid in that order, and
 * the colour passed down decides what is an enemy. Occupied squares are marked but block nothing
 * else, because each target is checked on its own.
 */
using UnityEngine;

namespace Chess
{
    public class KingPiece : Piece
    {
        public KingPiece(PieceColor color, int column, int row, int level) : base(color, column, row, level)
        {
            Type = PieceType.King;
            Point = 100f;
        }

        public override MoveType[,,] WhereCanMoveWhite(ChessGame chessGame)
        {
            MoveType[,,] movable = new MoveType[ChessGame.LevelCount, 8, 8];
            SameLevelCheck(Level, movable, chessGame, PieceColor.White);
            MoveVerticalCheck(movable, chessGame, PieceColor.White);
            CastlingCheck(movable, chessGame, PieceColor.White);
            return movable;
        }

        public override MoveType[,,] WhereCanMoveBlack(ChessGame chessGame)
        {
            MoveType[,,] movable = new MoveType[ChessGame.LevelCount, 8, 8];
            SameLevelCheck(Level, movable, chessGame, PieceColor.Black);
            MoveVerticalCheck(movable, chessGame, PieceColor.Black);
            CastlingCheck(movable, chessGame, PieceColor.Black);
            return movable;
        }

        #region VerticalCheck

        /// <summary>
        /// Level bounds are tested here because Board is indexed directly, before InnerMoveCheck's
        /// own bounds test. An occupied square straight up or down does not stop the king reaching
        /// that level's eight neighbours. The square itself is settled here, and ignoreSame keeps
        /// SameLevelCheck from checking it again.
        /// </summary>
        private void MoveVerticalCheck(MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor)
        {
            int level;
            int row = Row;
            int column = Column;
            //up
            level = Level + 1;
            if (level < ChessGame.LevelCount)
            {
                if(chessGame.Board[level, row, column].HasPiece)
                {
                    if (chessGame.Board[level, row, column].Piece.Color != ownColor)
                    {
                        movable[level, row, column] = MoveType.Take;
                    }
                    else
                    {
                        movable[level, row, column] = MoveType.CantBecauseAllyPieceIsThere;
                    }
                    SameLevelCheck(level, movable, chessGame, ownColor, true);
                }
                else
                {
                    SameLevelCheck(level, movable, chessGame, ownColor);
                }
                
            }
            //down
            level = Level - 1;
            if (level >= 0)
            {
                if(chessGame.Board[level, row, column].HasPiece)
                {
                    if (chessGame.Board[level, row, column].Piece.Color != ownColor)
                    {
                        movable[level, row, column] = MoveType.Take;
                    }
                    SameLevelCheck(level, movable, chessGame, ownColor, true);
                }
                else
                {
                    SameLevelCheck(level, movable, chessGame, ownColor);
                }
                
            }
                
        }

        #endregion

        #region SameLevelCheck

        /// <summary>
        /// Marks the eight squares around the king's own row and column on the given level. The
        /// centre square is the king's own square when level equals Level, so it is checked only
        /// for other levels and only when the caller has not handled it. Example: king at row 0,
        /// column 4, level 1, called for level 2: checks (2,0,4), row 1 columns 3 to 5, and row 0
        /// columns 3 and 5; row -1 targets fail the bounds test.
        /// </summary>
        private void SameLevelCheck(int level, MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor, bool ignoreSame = false)
        {
            int newLevel;
            int newRow;
            int newColumn;
            bool sameLevel = Level == level ? true : false;

            if (!sameLevel && !ignoreSame)
            {
                InnerMoveCheck(Column, Row, level, movable, chessGame, ownColor);
            }
            //Forward
            for (int i = -1; i < 2; i++)
            {
                newLevel = level;
                newRow = Row + 1;
                newColumn = Column + i;
                InnerMoveCheck(newColumn, newRow, newLevel, movable, chessGame, ownColor);
            }
            //BackWard
            for (int i = -1; i < 2; i++)
            {
                newLevel = level;
                newRow = Row - 1;
                newColumn = Column + i;
                InnerMoveCheck(newColumn, newRow, newLevel, movable, chessGame, ownColor);
            }
            //SideRight
            newLevel = level;
            newRow = Row;
            newColumn = Column + 1;
            InnerMoveCheck(newColumn, newRow, newLevel, movable, chessGame, ownColor);
            //SideLeft
            newLevel = level;
            newRow = Row;
            newColumn = Column - 1;
            InnerMoveCheck(newColumn, newRow, newLevel, movable, chessGame, ownColor);
        }



        #endregion

        #region Castling

        /// <summary>
        /// Needs the king's FirstMove still set and CheckState Safe. The home row is 0 for White
        /// and 7 for Black, on the king's current level. Kingside needs an unmoved rook in column 7
        /// with columns 5 and 6 empty, and marks column 6. Queenside needs an unmoved rook in
        /// column 0 with columns 1 to 3 empty, and marks column 2.
        /// </summary>
        private void CastlingCheck(MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor)
        {
            if (!FirstMove || chessGame.CheckState != CheckState.Safe)
                return;
            int row = ownColor == PieceColor.White ? 0 : 7;
            Piece rook = chessGame.GetPiece(7, row, Level);
            if (rook != null && rook.Type == PieceType.Rook && rook.FirstMove)
            {
                Piece col5 = chessGame.GetPiece(5, row, Level);
                Piece col6 = chessGame.GetPiece(6, row, Level);
                if (col5 == null && col6 == null)
                {
                    movable[Level, row, 6] = MoveType.Castling;
                }
            }
            rook = chessGame.GetPiece(0, row, Level);
            if (rook != null && rook.Type == PieceType.Rook && rook.FirstMove)
            {
                Piece col1 = chessGame.GetPiece(1, row, Level);
                Piece col2 = chessGame.GetPiece(2, row, Level);
                Piece col3 = chessGame.GetPiece(3, row, Level);
                if (col1 == null && col2 == null && col3 == null)
                {
                    movable[Level, row, 2] = MoveType.Castling;
                }
            }
        }
        #endregion
    }
}
