/*
 * Computes a bishop's destination grid on a stack of 8x8 boards indexed [level, row, column]. Each
 * WhereCanMove variant builds a fresh grid. It fills the four diagonal rays on the bishop's own
 * level through SameLevelCheck, then adds diagonals that change level through DimensionCheck.
 * Every square is marked through Piece.InnerMoveCheck, whose true result (an empty in-bounds
 * square) is what lets a ray or recursive path continue, so a capture or ally square ends it. The
 * two variants differ only in the colour passed down, which decides what counts as an enemy.
 */
using UnityEngine;

namespace Chess
{
    public class BishopPiece : Piece
    {
        public BishopPiece(PieceColor color, int column, int row, int level) : base(color, column, row, level)
        {
            Type = PieceType.Bishop;
            Point = 3f;
        }

        public override MoveType[,,] WhereCanMoveWhite(ChessGame chessGame)
        {
            // A new grid per call keeps earlier results out; squares no check touches keep
            // MoveType's default value.
            MoveType[,,] movable = new MoveType[ChessGame.LevelCount, 8, 8];
            SameLevelCheck(movable, chessGame, PieceColor.White);
            DimensionCheck(movable, chessGame, PieceColor.White);
            return movable;
        }

        public override MoveType[,,] WhereCanMoveBlack(ChessGame chessGame)
        {
            MoveType[,,] movable = new MoveType[ChessGame.LevelCount, 8, 8];
            SameLevelCheck(movable, chessGame, PieceColor.Black);
            DimensionCheck(movable, chessGame, PieceColor.Black);
            return movable;
        }

        /// <summary>
        /// Starts both recursive searches from the bishop's own square with lastMoveDir 0 (no
        /// direction yet) and moveCount 0. FrontalMovesCheck pairs level with row while the column
        /// stays put, and SidewaysMovesCheck pairs level with column while the row stays put.
        /// </summary>
        private void DimensionCheck(MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor)
        {
            FrontalMovesCheck(Level, Row, Column, movable, chessGame, ownColor, 0, 0);
            SidewaysMovesCheck(Level, Row, Column, movable, chessGame, ownColor, 0, 0);
        }

        #region FrontalMoves

        /// <summary>
        /// Walks diagonals in the level-row plane with the column fixed. Directions are 1 =
        /// (+level,+row), 2 = (+level,-row), 3 = (-level,+row) and 4 = (-level,-row). moveCount
        /// counts turns: continuing in lastMoveDir keeps it, a different direction adds one, and a
        /// branch that would reach 2 is skipped, so a path is a straight run with at most one bend.
        /// Example from level 0, row 2: dir 1 reaches (1,3). From there dir 1 continues to (2,4) at
        /// count 0, while dir 3 turns to (0,4) at count 1 and can then only keep going in dir 3.
        /// </summary>
        private void FrontalMovesCheck(int NewLevel, int NewRow, int NewColumn, MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor, int lastMoveDir, int moveCount)
        {
            if (moveCount > 1) //Only 2 squares allowed
                return;
            int nextLevel;
            int nextRow;
            int nextColumn;
            int nextMoveCount = 0;
            bool movableOrHaveEnemy = false;
            nextColumn = NewColumn;
            nextLevel = NewLevel + 1;
            nextRow = NewRow + 1;
            // lastMoveDir 0 means the path is still at the bishop's square, so the first step in
            // any direction never counts as a turn.
            nextMoveCount = (lastMoveDir == 0 || lastMoveDir == 1) ? moveCount : moveCount + 1;
            if (nextMoveCount < 2)
            {
                // Enemy and ally squares are marked but return false, so the path never passes
                // through a piece; only an empty square recurses.
                movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
                if (movableOrHaveEnemy)
                {
                    int dir = 1;
                    FrontalMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, dir, nextMoveCount);
                }
            }

            nextLevel = NewLevel + 1;
            nextRow = NewRow - 1;
            nextMoveCount = (lastMoveDir == 0 || lastMoveDir == 2) ? moveCount : moveCount + 1;
            if (nextMoveCount < 2)
            {
                movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
                if (movableOrHaveEnemy)
                {
                    int dir = 2;
                    FrontalMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, dir, nextMoveCount);
                }
            }

            nextLevel = NewLevel - 1;
            nextRow = NewRow + 1;
            nextMoveCount = (lastMoveDir == 0 || lastMoveDir == 3) ? moveCount : moveCount + 1;
            if (nextMoveCount < 2)
            {
                movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
                if (movableOrHaveEnemy)
                {
                    int dir = 3;
                    FrontalMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, dir, nextMoveCount);
                }
            }

            // After the example's first step to (1,3), this direction points back to the starting
            // square (0,2); InnerMoveCheck rejects the piece's own square and returns false,
            // ending that branch.
            nextLevel = NewLevel - 1;
            nextRow = NewRow - 1;
            nextMoveCount = (lastMoveDir == 0 || lastMoveDir == 4) ? moveCount : moveCount + 1;
            if (nextMoveCount < 2)
            {
                movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
                if (movableOrHaveEnemy)
                {
                    int dir = 4;
                    FrontalMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, dir, nextMoveCount);
                }
            }
        }

        #endregion

        #region Sideways

        /// <summary>
        /// Same scheme as FrontalMovesCheck, but in the level-column plane with the row fixed: 1 =
        /// (+level,+column), 2 = (+level,-column), 3 = (-level,+column), 4 = (-level,-column).
        /// Whichever branch reaches a square first, InnerMoveCheck writes the value the board
        /// contents dictate, so the visiting order does not change the result.
        /// </summary>
        private void SidewaysMovesCheck(int NewLevel, int NewRow, int NewColumn, MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor, int lastMoveDir, int moveCount)
        {
            if (moveCount > 1) //Only 2 squares allowed
                return;
            int nextLevel;
            int nextRow;
            int nextColumn;
            int nextMoveCount = 0;
            bool movableOrHaveEnemy = false;
            nextRow = NewRow;
            nextLevel = NewLevel + 1;
            nextColumn = NewColumn + 1;
            nextMoveCount = (lastMoveDir == 0 || lastMoveDir == 1) ? moveCount : moveCount + 1;
            if (nextMoveCount < 2)
            {
                movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
                if (movableOrHaveEnemy)
                {
                    int dir = 1;
                    SidewaysMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, dir, nextMoveCount);
                }
            }

            nextLevel = NewLevel + 1;
            nextColumn = NewColumn - 1;
            nextMoveCount = (lastMoveDir == 0 || lastMoveDir == 2) ? moveCount : moveCount + 1;
            if (nextMoveCount < 2)
            {
                movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
                if (movableOrHaveEnemy)
                {
                    int dir = 2;
                    SidewaysMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, dir, nextMoveCount);
                }
            }

            nextLevel = NewLevel - 1;
            nextColumn = NewColumn - 1;
            // Direction 4 is tried before 3 here; the turn test compares direction numbers, not
            // positions in this list.
            nextMoveCount = (lastMoveDir == 0 || lastMoveDir == 4) ? moveCount : moveCount + 1;
            if (nextMoveCount < 2)
            {
                movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
                if (movableOrHaveEnemy)
                {
                    int dir = 4;
                    SidewaysMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, dir, nextMoveCount);
                }
            }

            nextLevel = NewLevel - 1;
            nextColumn = NewColumn + 1;
            nextMoveCount = (lastMoveDir == 0 || lastMoveDir == 3) ? moveCount : moveCount + 1;
            if (nextMoveCount < 2)
            {
                movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
                if (movableOrHaveEnemy)
                {
                    int dir = 3;
                    SidewaysMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, dir, nextMoveCount);
                }
            }

        }

        #endregion

        #region SameLevel

        /// <summary>
        /// Four rays on the bishop's own level, one per diagonal, each up to 7 steps. There is no
        /// bounds test here: a ray that leaves the board gets false from InnerMoveCheck and the
        /// break ends it, just as it ends on the first occupied square after marking it. Example:
        /// from row 0, column 0 only the +row,+column ray marks anything; the other three stop at i
        /// = 1.
        /// </summary>
        private void SameLevelCheck(MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor)
        {
            int level;
            int row;
            int column;
            //Forward
            for (int i = 1; i < 8; i++)
            {
                level = Level;
                row = Row + i;
                column = Column + i;

                if (!InnerMoveCheck(column, row, level, movable, chessGame, ownColor))
                    break;
            }
            //SideWay
            for (int i = 1; i < 8; i++)
            {
                level = Level;
                row = Row + i;
                column = Column - i;

                if (!InnerMoveCheck(column, row, level, movable, chessGame, ownColor))
                    break;
            }
            //SideOther
            for (int i = 1; i < 8; i++)
            {
                level = Level;
                row = Row - i;
                column = Column + i;

                if (!InnerMoveCheck(column, row, level, movable, chessGame, ownColor))
                    break;
            }
            //BackWard
            for (int i = 1; i < 8; i++)
            {
                level = Level;
                row = Row - i;
                column = Column - i;

                if (!InnerMoveCheck(column, row, level, movable, chessGame, ownColor))
                    break;
            }
        }

        #endregion

    }
}
