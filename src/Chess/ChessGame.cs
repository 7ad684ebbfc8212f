/*
 * Holds the logical board and the turn cycle. InitBoard must run first: it sets the static
 * LevelCount, which every level loop here and in the pieces reads, and it fills the Board. Play
 * moves a piece on both the Board and its visual piece, then calls EndTurn when asked to;
 * Promotion ends a turn that Play left open. EndTurn passes the turn and uses IsKingAttacked and
 * HasLegalMove, which try moves on the live Board through MarkIllegalMoves and put everything
 * back, to set check, checkmate or draw.
 */
using System.Collections.Generic;

namespace Chess
{
    /// <summary>
    /// The logical game: the board indexed [level, row, column], whose turn it is, check and the
    /// end of the game.
    /// </summary>
    public class ChessGame
    {
        /// <summary>
        /// LevelCount is static, so every game and every piece's move loop shares it. Each call to
        /// InitBoard reassigns it.
        /// </summary>
        public static int LevelCount = 3;
        public Tile[,,] Board;

        public ChessGame(ChessBoardManager boardManager)
        {
            BoardManager = boardManager;
        }

        public ChessBoardManager BoardManager { get; private set; }
        public PieceColor CurrentPlayer { get; private set; }
        public CheckState CheckState { get; private set; }
        public bool IsGameOver { get; private set; }
        public bool IsDraw { get; private set; }
        public PieceColor WinnerPlayer { get; private set; }
        public Piece EnPassantPawn { get; set; }

        /// <summary>
        /// The standard set-up, White on rows 0-1 of its start level and Black on rows 7-6 of
        /// its own; White moves first.
        /// </summary>
        public void InitBoard(int levelAmount, int whiteStartLevel, int blackStartLevel, ChessBoardManager.IsAiTest isAiTest)
        {
            LevelCount = levelAmount;
            // The Board is indexed [level, row, column], the reverse of the (column, row, level)
            // order that GetPiece and AiPosition take.
            Board = new Tile[LevelCount, 8, 8];
            for (int level = 0; level < LevelCount; level++)
                for (int row = 0; row < 8; row++)
                    for (int column = 0; column < 8; column++)
                        Board[level, row, column] = new Tile();

            // White fills rows 0 and 1 and Black fills rows 7 and 6, so the two armies never
            // overlap, even when both start on the same level.
            PlaceArmy(PieceColor.White, 0, 1, whiteStartLevel);
            PlaceArmy(PieceColor.Black, 7, 6, blackStartLevel);
            CurrentPlayer = PieceColor.White;
            CheckState = CheckState.Safe;
            IsGameOver = false;
            IsDraw = false;
            EnPassantPawn = null;
        }

        private void PlaceArmy(PieceColor color, int backRow, int pawnRow, int level)
        {
            PieceType[] backRank = { PieceType.Rook, PieceType.Knight, PieceType.Bishop, PieceType.Queen, PieceType.King, PieceType.Bishop, PieceType.Knight, PieceType.Rook };
            for (int column = 0; column < 8; column++)
            {
                Board[level, pawnRow, column].Piece = new PawnPiece(color, column, pawnRow, level);
                Board[level, backRow, column].Piece = CreatePiece(backRank[column], color, column, backRow, level);
            }
        }

        private static Piece CreatePiece(PieceType type, PieceColor color, int column, int row, int level)
        {
            switch (type)
            {
                case PieceType.Rook:
                    return new RookPiece(color, column, row, level);
                case PieceType.Knight:
                    return new KnightPiece(color, column, row, level);
                case PieceType.Bishop:
                    return new BishopPiece(color, column, row, level);
                case PieceType.Queen:
                    return new QueenPiece(color, column, row, level);
                // Only back-rank types reach this switch from PlaceArmy, and King is the type
                // taken by the default branch.
                default:
                    return new KingPiece(color, column, row, level);
            }
        }

        public Piece GetPiece(int column, int row, int level)
        {
            return Board[level, row, column].Piece;
        }

        public Piece GetPiece(AiPosition position)
        {
            return GetPiece(position.column, position.row, position.level);
        }

        public List<Piece> FindAllPieces(PieceColor color)
        {
            List<Piece> pieces = new List<Piece>();
            // A multidimensional array is enumerated level by level, then row by row, then column
            // by column, so the pieces come back in that order.
            foreach (Tile tile in Board)
            {
                if (tile.HasPiece && tile.Piece.Color == color)
                    pieces.Add(tile.Piece);
            }
            return pieces;
        }

        public PieceColor GetEnemyColor(PieceColor color)
        {
            return color == PieceColor.White ? PieceColor.Black : PieceColor.White;
        }

        public bool IsPlayerHuman(PieceColor color)
        {
            PlayerType playerType = color == PieceColor.White ? BoardManager.whitePlayerType : BoardManager.blackPlayerType;
            return playerType == PlayerType.HUMAN;
        }

        public MoveType[,,] SelectPiece(Piece piece)
        {
            return piece.WhereCanMove(this);
        }

        private static bool IsMove(MoveType moveType)
        {
            return moveType == MoveType.Can || moveType == MoveType.Take || moveType == MoveType.EnPassant || moveType == MoveType.Castling;
        }

        /// <summary>
        /// Every move that would leave the mover's own king attacked becomes Threat. Each move is
        /// tried on the Board and everything is put back, EnPassantPawn included.
        /// </summary>
        public void MarkIllegalMoves(Piece piece, MoveType[,,] movable)
        {
            // The en passant pawn found at entry is restored after every trial, so nothing that a
            // trial calls can leave EnPassantPawn changed.
            Piece enPassantPawn = EnPassantPawn;
            AiPosition from = piece.GetPosition();
            for (int level = 0; level < LevelCount; level++)
            {
                for (int row = 0; row < 8; row++)
                {
                    for (int column = 0; column < 8; column++)
                    {
                        if (!IsMove(movable[level, row, column]))
                            continue;

                        // For an en passant move, the captured pawn's tile is emptied during the
                        // trial. For any other move a fresh, unattached Tile is used, so the same
                        // clear-and-restore lines work unchanged.
                        Tile passedTile = movable[level, row, column] == MoveType.EnPassant && enPassantPawn != null ? Board[enPassantPawn.Level, enPassantPawn.Row, enPassantPawn.Column] : new Tile();
                        Piece passed = passedTile.Piece;
                        // The origin's occupant is read from the Board rather than assumed to be
                        // the moving piece, and the restore step writes back exactly what was
                        // read.
                        Piece atFrom = Board[from.level, from.row, from.column].Piece;
                        Piece atTarget = Board[level, row, column].Piece;
                        passedTile.Piece = null;
                        Board[from.level, from.row, from.column].Piece = null;
                        Board[level, row, column].Piece = piece;
                        // The piece's own position is updated as well, because the king search and
                        // the enemies' WhereCanMove read positions from the pieces themselves.
                        // This is also what lets a king's own move be checked at its new square.
                        piece.SetPosition(new AiPosition(column, row, level));

                        if (IsKingAttacked(piece.Color))
                            movable[level, row, column] = MoveType.Threat;

                        // Changes are undone in reverse order, so a piece captured on the target
                        // square returns to it and the moving piece goes back to its origin.
                        piece.SetPosition(from);
                        Board[level, row, column].Piece = atTarget;
                        Board[from.level, from.row, from.column].Piece = atFrom;
                        passedTile.Piece = passed;
                        EnPassantPawn = enPassantPawn;
                    }
                }
            }
        }

        /// <summary>
        /// True when any enemy piece marks the king's square as Take.
        /// </summary>
        private bool IsKingAttacked(PieceColor color)
        {
            Piece king = FindAllPieces(color).Find(p => p.Type == PieceType.King);
            foreach (Piece enemy in FindAllPieces(GetEnemyColor(color)))
            {
                // Only Take counts as an attack. An enemy square marked Can or Threat does not
                // count.
                if (enemy.WhereCanMove(this)[king.Level, king.Row, king.Column] == MoveType.Take)
                    return true;
            }
            return false;
        }

        private bool HasLegalMove(PieceColor color)
        {
            // Returns at the first legal move found. Each piece costs one WhereCanMove call plus
            // one trial for every move that array offers.
            foreach (Piece piece in FindAllPieces(color))
            {
                MoveType[,,] movable = piece.WhereCanMove(this);
                MarkIllegalMoves(piece, movable);
                foreach (MoveType moveType in movable)
                {
                    if (IsMove(moveType))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the piece to the tile's square, replacing what stands there; an en passant move
        /// also takes EnPassantPawn off the Board.
        /// </summary>
        public void Play(Piece piece, VisualPiece visualPiece, VisualTile visualTile, bool endTurn)
        {
            // An en passant capture removes the passed pawn, which does not stand on the target
            // square, before the mover is placed.
            if (visualTile.CurrentMoveType == MoveType.EnPassant && EnPassantPawn != null)
                Board[EnPassantPawn.Level, EnPassantPawn.Row, EnPassantPawn.Column].Piece = null;

            // Only a pawn that has just made its double step may be taken en passant.
            foreach (Piece own in FindAllPieces(piece.Color))
                own.TwoSquareMoved = false;

            // The old square is cleared before the new one is written, and a piece standing on the
            // target is overwritten, which removes it from the Board.
            Board[piece.Level, piece.Row, piece.Column].Piece = null;
            Board[visualTile.Level, visualTile.Row, visualTile.Column].Piece = piece;
            // The logical piece moves first and the visual piece follows to the same column, row
            // and level.
            piece.Move(visualTile.Column, visualTile.Row, visualTile.Level);
            visualPiece.Move(visualTile.Column, visualTile.Row, visualTile.Level);

            if (endTurn)
                EndTurn();
        }

        /// <summary>
        /// Puts the promoted piece in place of the pawn, then ends the turn that Play left open.
        /// </summary>
        public void Promotion(Piece newPiece)
        {
            Board[newPiece.Level, newPiece.Row, newPiece.Column].Piece = newPiece;
            EndTurn();
        }

        private void EndTurn()
        {
            // The mover is saved because CurrentPlayer flips before the winner is known.
            PieceColor mover = CurrentPlayer;
            CurrentPlayer = GetEnemyColor(CurrentPlayer);
            CheckState = IsKingAttacked(CurrentPlayer) ? CheckState.Check : CheckState.Safe;

            // Worked example: Black is to move, is in check and has no legal move, so the result
            // is CheckMate with White as winner. Black not in check with no legal move makes the
            // game a draw.
            if (HasLegalMove(CurrentPlayer))
                return;

            IsGameOver = true;
            if (CheckState == CheckState.Check)
            {
                CheckState = CheckState.CheckMate;
                WinnerPlayer = mover;
                BoardManager.CheckMate();
            }
            else
            {
                IsDraw = true;
            }
        }
    }
}
