/*
 * Computes a knight's jumps on the layered board. There are eight L-shaped jumps within its own
 * level, plus the same pattern in the level-row plane with the column fixed and in the
 * level-column plane with the row fixed, up to 24 targets in all. Each target goes through
 * InnerMoveCheck on its own, so pieces in between never block a jump. Both WhereCanMove variants
 * fill a fresh grid with own-level jumps first, then the level-changing ones; the colour passed in
 * decides which occupied targets count as captures.
 */
using UnityEngine;

namespace Chess
{
    public class KnightPiece : Piece
    {
        public KnightPiece(PieceColor color, int column, int row, int level) : base(color, column, row, level)
        {
            Type = PieceType.Knight;
            Point = 3f;
        }

        public override MoveType[,,] WhereCanMoveWhite(ChessGame chessGame)
        {
            MoveType[,,] movable = new MoveType[ChessGame.LevelCount, 8, 8];
            SameLevelCheck(movable, chessGame, PieceColor.White);
            // The level-changing jumps always move 1 or 2 levels, so they never land on the
            // squares SameLevelCheck has just marked.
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
        /// Both searches start at the knight's own square with moveCount 0, which permits one jump
        /// in each plane.
        /// </summary>
        private void DimensionCheck(MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor)
        {
            FrontalMovesCheck(Level, Row, Column, movable, chessGame, ownColor, 0);
            SidewaysMovesCheck(Level, Row, Column, movable, chessGame, ownColor, 0);
        }

        #region Same Level

        /// <summary>
        /// Tries all eight (row, column) offsets of (±2, ±1) and (±1, ±2) on the knight's level.
        /// Off-board targets are dropped by InnerMoveCheck's bounds test, so a knight at row 0,
        /// column 0 keeps only (2,1) and (1,2).
        /// </summary>
        private void SameLevelCheck(MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor)
        {
            int level;
            int row;
            int column;
            level = Level;
            row = Row + 2;
            column = Column + 1;
            // The return value is ignored here, because a jump is never cut short; the marking
            // alone records Can, Take or an ally block.
            InnerMoveCheck(column, row, level, movable, chessGame, ownColor);
            level = Level;
            row = Row + 1;
            column = Column + 2;
            InnerMoveCheck(column, row, level, movable, chessGame, ownColor);
            level = Level;
            row = Row + 2;
            column = Column - 1;
            InnerMoveCheck(column, row, level, movable, chessGame, ownColor);
            level = Level;
            row = Row + 1;
            column = Column - 2;
            InnerMoveCheck(column, row, level, movable, chessGame, ownColor);
            level = Level;
            row = Row - 2;
            column = Column + 1;
            InnerMoveCheck(column, row, level, movable, chessGame, ownColor);
            level = Level;
            row = Row - 1;
            column = Column + 2;
            InnerMoveCheck(column, row, level, movable, chessGame, ownColor);
            level = Level;
            row = Row - 2;
            column = Column - 1;
            InnerMoveCheck(column, row, level, movable, chessGame, ownColor);
            level = Level;
            row = Row - 1;
            column = Column - 2;
            InnerMoveCheck(column, row, level, movable, chessGame, ownColor);
        }

        #endregion

        #region FrontalMoves

        /// <summary>
        /// Jumps combining a level change with a row change while the column stays fixed. A jump
        /// landing on an empty square recurses with moveCount 1, and that call returns at once, so
        /// no second jump is added.
        /// </summary>
        private void FrontalMovesCheck(int NewLevel, int NewRow, int NewColumn, MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor, int moveCount)
        {
            if (moveCount > 0) //Only 1 jump allowed
                return;
            int nextLevel;
            int nextRow;
            int nextColumn;
            bool movableOrHaveEnemy = false;
            nextColumn = NewColumn;


            // Lower-level jumps with (level, row) offsets (-1,+2), (-2,+1), (-1,-2) and (-2,-1).
            // Example: from level 2, row 3 they land on (1,5), (0,4), (1,1) and (0,2); any target
            // with a negative level or an off-board row fails the bounds test and stays unmarked.
            nextLevel = NewLevel - 1;
            nextRow = NewRow + 2;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                FrontalMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }
            nextLevel = NewLevel - 2;
            nextRow = NewRow + 1;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                FrontalMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }
            nextLevel = NewLevel - 1;
            nextRow = NewRow - 2;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                FrontalMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }
            nextLevel = NewLevel - 2;
            nextRow = NewRow - 1;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                FrontalMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }
#region Reverse check
            // Mirror set that raises the level by 1 or 2; levels at or above ChessGame.LevelCount
            // are rejected by BoundaryCheck.
            nextLevel = NewLevel + 1;
            nextRow = NewRow + 2;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                FrontalMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }
            nextLevel = NewLevel + 2;
            nextRow = NewRow + 1;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                FrontalMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }
            nextLevel = NewLevel + 1;
            nextRow = NewRow - 2;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                FrontalMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }
            nextLevel = NewLevel + 2;
            nextRow = NewRow - 1;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                FrontalMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }

#endregion
        }

        #endregion

        #region Sideways

        /// <summary>
        /// Level-column counterpart of FrontalMovesCheck with the row fixed, using (level, column)
        /// offsets of (±1, ±2) and (±2, ±1). moveCount works the same way: the call made after
        /// landing on an empty square returns at the guard, so only single jumps are marked.
        /// </summary>
        private void SidewaysMovesCheck(int NewLevel, int NewRow, int NewColumn, MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor, int moveCount)
        {
            if (moveCount > 0) //Only 1 jump allowed
                return;
            int nextLevel;
            int nextRow;
            int nextColumn;

            bool movableOrHaveEnemy = false;
            nextRow = NewRow;
            
            
            // Example: from level 1, column 0 this first half keeps only (0,2); the other three
            // give level -1 or column -2 and fail the bounds test.
            nextLevel = NewLevel - 1;
            nextColumn = NewColumn + 2;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                SidewaysMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }

            nextLevel = NewLevel - 2;
            nextColumn = NewColumn + 1;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                SidewaysMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }

            nextLevel = NewLevel - 1;
            nextColumn = NewColumn - 2;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                SidewaysMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }

            nextLevel = NewLevel - 2;
            nextColumn = NewColumn - 1;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                SidewaysMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }
            #region Reverse Check

            // Level-raising half: the same column offsets with the level sign flipped.
            nextLevel = NewLevel + 1;
            nextColumn = NewColumn + 2;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                SidewaysMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }

            nextLevel = NewLevel + 2;
            nextColumn = NewColumn + 1;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                SidewaysMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }

            nextLevel = NewLevel + 1;
            nextColumn = NewColumn - 2;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                SidewaysMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }

            nextLevel = NewLevel + 2;
            nextColumn = NewColumn - 1;
            movableOrHaveEnemy = InnerMoveCheck(nextColumn, nextRow, nextLevel, movable, chessGame, ownColor);
            if (movableOrHaveEnemy)
            {
                SidewaysMovesCheck(nextLevel, nextRow, nextColumn, movable, chessGame, ownColor, moveCount + 1);
            }

            #endregion

        }

        #endregion
    }
}
