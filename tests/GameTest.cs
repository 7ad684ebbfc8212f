using System;
using System.IO;
using Chess;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh world with its own PlayerPrefs file, and plays through the scene
/// the example builds.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly string prefsPath = Path.GetTempFileName();
    protected ChessScene Scene;

    protected GameTest()
    {
        Engine.Clear();
        PlayerPrefs.path = prefsPath;
    }

    public void Dispose()
    {
        Engine.Clear();
        File.Delete(prefsPath);
    }

    protected ChessGame Game
    {
        get { return Scene.BoardManager.GetChessGame(); }
    }

    protected void Start(params string[] args)
    {
        Scene = ChessScene.Start(args);
    }

    protected void Run(params string[] lines)
    {
        foreach (string line in lines)
            Assert.Equal("", Scene.Execute(line));
    }

    /// <summary>Clicks the piece, then its target, and lets the move's animations finish.</summary>
    protected void Move(string from, string to, int fromLevel = 0, int toLevel = 0)
    {
        Run("click " + from + " " + fromLevel, "click " + to + " " + toLevel, "wait 7");
    }

    protected Piece At(string square, int level = 0)
    {
        return Game.GetPiece(square[0] - 'a', square[1] - '1', level);
    }

    protected VisualTile Tile(string square, int level = 0)
    {
        return Scene.BoardManager.GetVisualTile(square[0] - 'a', square[1] - '1', level);
    }

    protected bool Lit(string square, MoveType moveType, int level = 0)
    {
        VisualTile tile = Tile(square, level);
        return tile.gameObject.activeSelf && tile.CurrentMoveType == moveType;
    }
}
