/*
 * Computes pawn moves on the layered board and scores a pawn by how far it has advanced. PawnMove
 * fills one grid in a fixed order: forward along rows on its own level, then a level up, then a
 * level down, then en passant beside the pawn. Each of the first three allows a double step on the
 * first move and captures one row forward. Rows are the colour-dependent axis (White +1, Black
 * -1), while level moves go both ways for either colour. Plain steps use MoveCheck, which never
 * marks a capture; captures use AttackMoveCheck, which marks only enemy-occupied squares.
 */
using UnityEngine;

namespace Chess
{
    public class PawnPiece : Piece
    {

        public PawnPiece(PieceColor color, int column, int row, int level) : base(color, column, row, level)
        {
            Type = PieceType.Pawn;
            Point = 1f;
        }

        /// <summary>
        /// Value grows 0.25 per row of advance. Example: a white pawn on row 6 scores 1 + 6 * 0.25
        /// = 2.5; a black pawn on row 1 scores 1 + (7 - 1) * 0.25 = 2.5.
        /// </summary>
        public override float GetPoint()
        {
            int distance = 1;

            if(this.Color == PieceColor.White)
            {
                distance = GetPosition().row;
            }
            else
            {
                distance = 7 - GetPosition().row;
            }

            float additionalPoint = distance * 0.25f;
            additionalPoint = Mathf.Max(0, additionalPoint);
            return Point + additionalPoint;
        }

        public override MoveType[,,] WhereCanMoveWhite(ChessGame chessGame)
        {
            MoveType[,,] movable = new MoveType[ChessGame.LevelCount, 8, 8];
            PawnMove(movable, chessGame, true);
            return movable;
        }

        public override MoveType[,,] WhereCanMoveBlack(ChessGame chessGame)
        {
            MoveType[,,] movable = new MoveType[ChessGame.LevelCount, 8, 8];
            PawnMove(movable, chessGame, false);
            return movable;
        }

        //Run through the AI's end turn moves, with a potential pawn capture, return if capture is valid
        public bool CouldPawnCaptureEnemyIfEnemyWasThere(AiPosition possiblePos)
        {
            // True when the position is one row ahead in this pawn's direction and one column to
            // either side, whatever its level and whatever stands there. Example: a white pawn at
            // row 3, column 4 answers true for row 4, column 3 or 5.
            int moveDir = (this.Color == PieceColor.White) ? 1 : -1;

            if (possiblePos.row == Row + moveDir)
            {
                if(possiblePos.column == Column - 1 || possiblePos.column == Column + 1) 
                { 
                    return true;
                }
            }

            return false;
        }


        #region Pawn

        private void PawnMove(MoveType[,,] movable, ChessGame chessGame, bool isWhite)
        {
            int level;
            int row;
            int column;
            int moveDir = (isWhite) ? 1 : -1;
            PieceColor ownColor = (isWhite) ? PieceColor.White : PieceColor.Black;
            //Forward
            level = Level;
            row = Row + moveDir;
            column = Column;

            // The double step is tried only when the single step returned Can, so a piece on the
            // first square blocks both. An enemy straight ahead gives CantReach, so forward steps
            // never capture.
            MoveType moveType = MoveCheck(column, row, level, movable, chessGame);
            if (FirstMove && moveType == MoveType.Can)
            {
                level = Level;
                row = Row + ( 2 * moveDir);
                column = Column;

                MoveCheck(column, row, level, movable, chessGame);
            }
            level = Level;
            row = Row + moveDir;
            column = Column - 1;

            AttackMoveCheck(column, row, level, movable, chessGame, ownColor);

            level = Level;
            row = Row + moveDir;
            column = Column + 1;

            AttackMoveCheck(column, row, level, movable, chessGame, ownColor);
            //Front
            level = Level + 1;
            row = Row;
            column = Column;


            // Level change with row and column unchanged; on the first move a two-level step needs
            // the one-level square empty. Piece.Move sets TwoSquareMoved from the row distance
            // alone, so this step leaves it false.
            moveType = MoveCheck(column, row, level, movable, chessGame);
            if (FirstMove && moveType == MoveType.Can)
            {
                level = Level + 2;
                row = Row;
                column = Column;

                MoveCheck(column, row, level, movable, chessGame);
            }

            // Captures on the level above: one row forward in the pawn's direction, in the same
            // column or either neighbouring column.
            level = Level + 1;
            row = Row + moveDir;
            column = Column - 1;
            AttackMoveCheck(column, row, level, movable, chessGame, ownColor);
            row = Row + moveDir;
            column = Column + 1;
            AttackMoveCheck(column, row, level, movable, chessGame, ownColor);
            row = Row + moveDir;
            column = Column;
            AttackMoveCheck(column, row, level, movable, chessGame, ownColor);
            //Backwards
            level = Level - 1;
            row = Row;
            column = Column;


            moveType = MoveCheck(column, row, level, movable, chessGame);
            if (FirstMove && moveType == MoveType.Can)
            {
                level = Level - 2;
                row = Row;
                column = Column;

                MoveCheck(column, row, level, movable, chessGame);
            }

            // The same three capture squares on the level below.
            level = Level - 1;
            row = Row + moveDir;
            column = Column - 1;
            AttackMoveCheck(column, row, level, movable, chessGame, ownColor);
            row = Row + moveDir;
            column = Column + 1;
            AttackMoveCheck(column, row, level, movable, chessGame, ownColor);
            row = Row + moveDir;
            column = Column;
            AttackMoveCheck(column, row, level, movable, chessGame, ownColor);

            //EnPassant
            row = Row;
            column = Column + 1;
            level = Level;
            EnPassantCheck(column, row, level, movable, chessGame, ownColor);
            row = Row;
            column = Column - 1;
            level = Level;
            EnPassantCheck(column, row, level, movable, chessGame, ownColor);



        }

        /// <summary>
        /// Marks and returns Can for an empty square, and marks and returns
        /// CantBecauseAllyPieceIsThere for an own piece. Off-board squares and enemy squares get
        /// CantReach with no mark. The colour comes from the pawn's own Color rather than a
        /// parameter.
        /// </summary>
        private MoveType MoveCheck(int c, int r, int l, MoveType[,,] movable, ChessGame chessGame)
        {
            MoveType moveType = MoveType.CantReach;
            if (BoundaryCheck(c, r, l))
            {
                if (chessGame.Board[l, r, c].HasPiece)
                {
                    if (chessGame.Board[l, r, c].Piece.Color == Color)
                    {
                        moveType = MoveType.CantBecauseAllyPieceIsThere;
                        movable[l, r, c] = moveType;
                    }
                }
                else
                {
                    moveType = MoveType.Can;
                    movable[l, r, c] = moveType;
                }
            }

            return moveType;
        }

        /// <summary>
        /// Empty squares are left untouched, so a capture square with no enemy keeps the grid's
        /// default value.
        /// </summary>
        private void AttackMoveCheck(int c, int r, int l, MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor)
        {
            if (BoundaryCheck(c, r, l))
            {
                if (chessGame.Board[l, r, c].HasPiece)
                {
                    if (chessGame.Board[l, r, c].Piece.Color != ownColor)
                        movable[l, r, c] = MoveType.Take;
                }
            }

        }

        /// <summary>
        /// (c, r, l) is the square beside the pawn on its own row, so r == enemyRow means the pawn
        /// stands on row 4 (White) or row 3 (Black). The neighbour must be an enemy pawn with
        /// TwoSquareMoved set, and the square behind it must be empty. Example: a white pawn at row
        /// 4, column 3 next to a black pawn with TwoSquareMoved at row 4, column 4 marks row 5,
        /// column 4 as EnPassant.
        /// </summary>
        private void EnPassantCheck(int c, int r, int l, MoveType[,,] movable, ChessGame chessGame, PieceColor ownColor)
        {
            if (!BoundaryCheck(c, r, l))
                return;
            int enemyRow = ownColor == PieceColor.White ? 4 : 3;
            int targetRow = ownColor == PieceColor.White ? 5 : 2;
            Tile thisTile = chessGame.Board[l, r, c];

            if (r == enemyRow)
            {
                if (!thisTile.HasPiece)
                    return;
                if (thisTile.Piece.Color == ownColor)
                    return;
                if (thisTile.Piece.Type != PieceType.Pawn)
                    return;
                if (!thisTile.Piece.TwoSquareMoved)
                    return;
                if (chessGame.Board[l, targetRow, c].HasPiece)
                    return;
                movable[l, targetRow, c] = MoveType.EnPassant;
                // Computing moves writes game state here: whenever this branch marks a square, the
                // pawn beside this one is stored on chessGame.
                chessGame.EnPassantPawn = thisTile.Piece;
            }

        }

        #endregion

    }
}
