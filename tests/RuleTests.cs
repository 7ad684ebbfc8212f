/*
 * Checks rules on ChessGame objects built without a scene: EmptyGame gives an empty board and Put
 * places chosen pieces. The scene is used only where the turn's end shows on screen, together with
 * Keep, which strips the starting position, and Place, which repositions a piece without passing
 * the turn. Piece constructors and GetPiece take column, row, level, while Board and every move
 * array are indexed [level, row, column].
 */
using System;
using System.IO;
using System.Linq;
using Chess;
using UnityEngine;
using Xunit;

/// <summary>The rules and branches the jobs rest on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// With no board manager, the game works on the model alone. Every tile is emptied after
    /// InitBoard, so a test holds only the pieces it places.
    /// </summary>
    private static ChessGame EmptyGame(int levels, ChessBoardManager boardManager = null)
    {
        ChessGame game = new ChessGame(boardManager);
        game.InitBoard(levels, 0, 0, ChessBoardManager.IsAiTest.NO);
        foreach (Tile tile in game.Board)
            tile.Piece = null;
        return game;
    }

    /// <summary>
    /// Put writes the piece into the tile at its own coordinates without clearing any other tile.
    /// Placing a piece on an occupied square replaces the one already there.
    /// </summary>
    private static T Put<T>(ChessGame game, T piece) where T : Piece
    {
        game.Board[piece.Level, piece.Row, piece.Column].Piece = piece;
        return piece;
    }

    [Fact]
    public void RooksAndQueensSlideUntilBlockedAndAcrossLevels()
    {
        ChessGame game = EmptyGame(3);
        // A rook on d4 of the middle level. An ally stands two rows up, an enemy three columns
        // right, and an enemy directly above on level 2.
        RookPiece rook = Put(game, new RookPiece(PieceColor.White, 3, 3, 1));
        Put(game, new PawnPiece(PieceColor.White, 3, 5, 1));
        Put(game, new PawnPiece(PieceColor.Black, 6, 3, 1));
        Put(game, new PawnPiece(PieceColor.Black, 3, 3, 2));
        MoveType[,,] rookMoves = rook.WhereCanMove(game);
        Assert.Equal(MoveType.Can, rookMoves[1, 4, 3]);
        Assert.Equal(MoveType.CantBecauseAllyPieceIsThere, rookMoves[1, 5, 3]);
        Assert.Equal(MoveType.Cant, rookMoves[1, 6, 3]);
        Assert.Equal(MoveType.Take, rookMoves[1, 3, 6]);
        Assert.Equal(MoveType.Cant, rookMoves[1, 3, 7]);
        Assert.Equal(MoveType.Can, rookMoves[1, 3, 0]);
        Assert.Equal(MoveType.Can, rookMoves[0, 3, 3]);
        Assert.Equal(MoveType.Take, rookMoves[2, 3, 3]);
        Assert.Equal(MoveType.Cant, rookMoves[1, 4, 4]);
        // Moving down a level is allowed only straight down: the square beside it on level 0 is
        // Cant.
        Assert.Equal(MoveType.Cant, rookMoves[0, 3, 2]);

        // The queen replaces the rook on the same square. Its move array must equal the rook's
        // wherever the rook can go, and a bishop's on the same square everywhere else.
        QueenPiece queen = Put(game, new QueenPiece(PieceColor.White, 3, 3, 1));
        MoveType[,,] queenMoves = queen.WhereCanMove(game);
        MoveType[,,] bishopMoves = new BishopPiece(PieceColor.White, 3, 3, 1).WhereCanMove(game);
        for (int level = 0; level < 3; level++)
            for (int row = 0; row < 8; row++)
                for (int column = 0; column < 8; column++)
                {
                    MoveType expected = rookMoves[level, row, column] != MoveType.Cant ? rookMoves[level, row, column] : bishopMoves[level, row, column];
                    Assert.Equal(expected, queenMoves[level, row, column]);
                }
        Assert.Equal(MoveType.Can, queenMoves[1, 4, 4]);
        // One row along and one level up counts as a diagonal.
        Assert.Equal(MoveType.Can, queenMoves[2, 4, 3]);
        Assert.Equal(9f, queen.GetPoint());
    }

    [Fact]
    public void MovesThatLeaveTheKingAttackedBecomeThreatsAndTheBoardIsPutBack()
    {
        ChessGame game = EmptyGame(1);
        KingPiece king = Put(game, new KingPiece(PieceColor.White, 4, 0, 0));
        RookPiece pinned = Put(game, new RookPiece(PieceColor.White, 4, 1, 0));
        Put(game, new RookPiece(PieceColor.Black, 4, 7, 0));
        Put(game, new RookPiece(PieceColor.Black, 3, 7, 0));
        // The two pawns and the en passant pawn are bystanders whose state the trial moves must
        // leave untouched.
        Put(game, new PawnPiece(PieceColor.White, 2, 3, 0)).TwoSquareMoved = true;
        Put(game, new PawnPiece(PieceColor.Black, 1, 3, 0));
        Piece enPassantPawn = new PawnPiece(PieceColor.Black, 6, 4, 0);
        game.EnPassantPawn = enPassantPawn;

        MoveType[,,] rookMoves = game.SelectPiece(pinned);
        game.MarkIllegalMoves(pinned, rookMoves);
        // The rook is pinned on the e-file by the black rook on e8. Sideways moves would expose
        // the king, so they turn into Threat, while moves along the file stay legal.
        Assert.Equal(MoveType.Threat, rookMoves[0, 1, 0]);
        Assert.Equal(MoveType.Threat, rookMoves[0, 1, 5]);
        Assert.Equal(MoveType.Can, rookMoves[0, 4, 4]);
        Assert.Equal(MoveType.Take, rookMoves[0, 7, 4]);

        MoveType[,,] kingMoves = game.SelectPiece(king);
        game.MarkIllegalMoves(king, kingMoves);
        // The black rook on d8 covers the d-file, so d1 and d2 are Threat for the king, and f1
        // stays Can.
        Assert.Equal(MoveType.Threat, kingMoves[0, 0, 3]);
        Assert.Equal(MoveType.Threat, kingMoves[0, 1, 3]);
        Assert.Equal(MoveType.Can, kingMoves[0, 0, 5]);

        Assert.Same(enPassantPawn, game.EnPassantPawn);
        Assert.Same(pinned, game.GetPiece(4, 1, 0));
        Assert.Equal(1, pinned.Row);
        Assert.Same(king, game.GetPiece(4, 0, 0));
        Assert.Equal(4, king.Column);
        // The trial moves put every piece back on its square with its own coordinates, and a total
        // of six shows no trial capture was left behind.
        Assert.Equal(6, game.FindAllPieces(PieceColor.White).Count + game.FindAllPieces(PieceColor.Black).Count);
    }

    [Fact]
    public void APinnedPieceShowsRedSquaresThatAClickCannotTake()
    {
        Start("--levels", "1", "--black", "human");
        Move("d2", "d4");
        Move("e7", "e6");
        Move("b1", "d2");
        Move("f8", "b4");
        Run("click d2 0");
        Assert.True(Lit("f3", MoveType.Threat) && Lit("b3", MoveType.Threat));
        // Execute is called directly because a refused click returns this message, which Run would
        // treat as a failure.
        Assert.Equal("nothing to click at f3 0\n", Scene.Execute("click f3 0"));
        Assert.Equal(PieceColor.White, Game.CurrentPlayer);
        Assert.Equal(PieceType.Knight, At("d2").Type);
    }

    /// <summary>Plays White's piece to the square on a one-level board, ending the turn.</summary>
    private static ChessGame PlayWhite(Piece[] pieces, Piece mover, int column, int row)
    {
        // The board manager, the tile and the visual piece all share one GameObject. The tile is
        // set to Can so that Play accepts the target, and the last argument true ends the turn.
        GameObject holder = new GameObject("Board");
        ChessGame game = EmptyGame(1, holder.AddComponent<ChessBoardManager>());
        foreach (Piece piece in pieces.Append(mover))
            Put(game, piece);
        VisualTile tile = holder.AddComponent<VisualTile>();
        tile.Column = column;
        tile.Row = row;
        tile.CurrentMoveType = MoveType.Can;
        game.Play(mover, holder.AddComponent<VisualPiece>(), tile, true);
        return game;
    }

    [Fact]
    public void TheEndOfATurnTellsCheckFromCheckmateFromStalemate()
    {
        ChessGame check = PlayWhite(new Piece[] { new KingPiece(PieceColor.Black, 4, 7, 0), new KingPiece(PieceColor.White, 4, 0, 0) },
            new RookPiece(PieceColor.White, 0, 0, 0), 0, 7);
        Assert.Equal(CheckState.Check, check.CheckState);
        Assert.False(check.IsGameOver);
        Assert.Equal(PieceColor.Black, check.CurrentPlayer);

        // The king on h8 is walled in by its own pawns on g7 and h7, so the rook on a8 mates.
        ChessGame mate = PlayWhite(new Piece[] { new KingPiece(PieceColor.Black, 7, 7, 0), new PawnPiece(PieceColor.Black, 6, 6, 0), new PawnPiece(PieceColor.Black, 7, 6, 0), new KingPiece(PieceColor.White, 4, 0, 0) },
            new RookPiece(PieceColor.White, 0, 0, 0), 0, 7);
        Assert.Equal(CheckState.CheckMate, mate.CheckState);
        Assert.True(mate.IsGameOver);
        Assert.False(mate.IsDraw);
        Assert.Equal(PieceColor.White, mate.WinnerPlayer);

        ChessGame stalemate = PlayWhite(new Piece[] { new KingPiece(PieceColor.Black, 7, 7, 0), new KingPiece(PieceColor.White, 5, 6, 0) },
            new QueenPiece(PieceColor.White, 4, 5, 0), 6, 5);
        Assert.Equal(CheckState.Safe, stalemate.CheckState);
        Assert.True(stalemate.IsGameOver);
        Assert.True(stalemate.IsDraw);
    }

    /// <summary>Takes every piece off the scene's board but those on the given squares.</summary>
    private void Keep(params string[] squares)
    {
        foreach (Tile tile in Game.Board)
        {
            Piece piece = tile.Piece;
            // The square name ignores the level, so a piece on a kept square survives on any
            // level. Each removed piece also has its visual hidden.
            if (piece != null && !squares.Contains("" + (char)('a' + piece.Column) + (piece.Row + 1)))
            {
                Scene.PieceAt(piece.Column, piece.Row, piece.Level).gameObject.SetActive(false);
                tile.Piece = null;
            }
        }
    }

    /// <summary>Puts a piece on another square of level 0 without ending the turn.</summary>
    private void Place(string from, string to)
    {
        // The last argument false makes Play move the piece without ending the turn or running the
        // end-of-turn checks.
        Game.Play(At(from), Scene.PieceAt(from[0] - 'a', from[1] - '1', 0), Tile(to), false);
    }

    [Fact]
    public void PromotionAndCastlingEndTheGameOnTheScreenAsTheyDoInTheGame()
    {
        Start("--levels", "1");
        // Left on the board: the white king, a pawn about to be moved to h7, and the black king
        // boxed in on d8, d7, e7 and f7.
        Keep("e1", "h2", "e8", "d8", "d7", "e7", "f7");
        Place("h2", "h7");
        StringWriter log = new StringWriter();
        TextWriter error = Console.Error;
        // Standard error is captured to show that the computer, playing Black, is not started once
        // the promotion has mated.
        Console.SetError(log);
        Move("h7", "h8");
        Run("promote Queen", "wait 3");
        Console.SetError(error);
        Assert.Equal("CheckMate!", Scene.UI.CheckText.text);
        Assert.True(Scene.UI.GameOverPanel.activeSelf);
        Assert.Equal("White wins", Scene.UI.GameOverText.text);
        Assert.DoesNotContain("AI starts", log.ToString());

        Engine.Clear();
        Start("--levels", "1", "--black", "human");
        // After Place, the queen on g6 holds the black king on h8 without check. Castling then
        // ends the turn and leaves Black with no legal move.
        Keep("e1", "h1", "d1", "e8");
        Place("d1", "g6");
        Place("e8", "h8");
        Move("e1", "g1");
        Assert.True(Game.IsDraw);
        Assert.True(Scene.UI.GameOverPanel.activeSelf);
        Assert.Equal("Draw", Scene.UI.GameOverText.text);
    }

    [Fact]
    public void EnPassantIsOfferedOnlyRightAfterTheDoubleStep()
    {
        Start("--levels", "1", "--black", "human");
        Move("e2", "e4");
        Move("a7", "a6");
        Move("e4", "e5");
        Move("d7", "d5");
        Move("h2", "h3");
        Move("h7", "h6");
        // Two turns after the double step the pawn's TwoSquareMoved flag has been cleared, so d6
        // is no longer offered.
        Assert.False(At("d5").TwoSquareMoved);
        Run("click e5 0");
        Assert.False(Tile("d6").gameObject.activeSelf);
        Assert.True(Lit("e6", MoveType.Can));
    }

    [Theory]
    [InlineData("easy")]
    [InlineData("hard")]
    public void EveryDifficultyPlaysOneLegalMove(string difficulty)
    {
        Start("--white", "ai", "--black", "human", "--difficulty", difficulty);
        Run("wait 8");
        Assert.Equal(PieceColor.Black, Game.CurrentPlayer);
        // Exactly one white piece has moved, no black piece was taken, and a visual piece stands
        // on the square the moved piece reached.
        Piece moved = Assert.Single(Game.FindAllPieces(PieceColor.White), p => !p.FirstMove);
        Assert.Equal(16, Game.FindAllPieces(PieceColor.Black).Count);
        Assert.NotNull(Scene.PieceAt(moved.Column, moved.Row, moved.Level));
    }
}
