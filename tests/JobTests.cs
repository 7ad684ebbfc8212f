/*
 * Drives the example's chess scene through its text commands (click, wait, key, drag, level,
 * autoswitch, music, promote) and checks the results in three places: the rule model reached
 * through Game and At, the visual pieces and tiles, and the UI texts. Each test starts the scene
 * with command-line style arguments. Most pass "--black human" so the test clicks for Black as
 * well. Run fails a test as soon as any command returns a message. Frame loops are capped at 300
 * so that a stalled animation or turn fails the test instead of hanging it.
 */
using System.Linq;
using Chess;
using UnityEngine;
using Veltatec;
using Xunit;

/// <summary>One test for each job of the game, played through the example's scene.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void SelectingAPieceLightsItsTargetsAndAClickMovesItAndPassesTheTurn()
    {
        // Without "--black human" Black is the computer (the last part of the menu test checks
        // this), and its reply would move pieces under the test.
        Start("--black", "human");
        Run("click e2 0");
        // From its starting square a pawn lights both one and two squares ahead.
        Assert.True(Lit("e3", MoveType.Can) && Lit("e4", MoveType.Can));
        // An inactive tile means the square is not lit at all; e5 is three ranks away.
        Assert.False(Tile("e5").gameObject.activeSelf);

        Run("click e4 0", "wait 2");
        Assert.Equal(PieceType.Pawn, At("e4").Type);
        Assert.Null(At("e2"));
        Assert.Equal(PieceColor.Black, Game.CurrentPlayer);
        Assert.Equal("Black's turn", Scene.UI.CurrentPlayerText.text);
        // Finishing the move turns off the highlights left from the selection.
        Assert.False(Tile("e3").gameObject.activeSelf);
    }

    [Fact]
    public void CapturesKillTheVictimShakeTheCameraAndRangedOnesExplode()
    {
        // "--levels 1" keeps play on a single board, so every square here is on level 0.
        Start("--levels", "1", "--black", "human");
        Move("e2", "e4");
        Move("d7", "d5");
        // PieceAt takes column, row, level, so (3, 4, 0) is the black pawn on d5.
        VisualPiece victim = Scene.PieceAt(3, 4, 0);
        Run("click e4 0", "click d5 0");
        // Frames are stepped until the victim's Animator reports the Die state. The following
        // frame is where the camera is checked for shake.
        for (int frame = 0; frame < 300 && victim.GetComponent<Animator>().GetInteger("State") != (int)VisualPieceState.Die; frame++)
            Engine.RunFrame();
        Engine.RunFrame();
        // This is where the orbiting camera would sit with no shake: its target's position plus
        // its rotation applied to (0, 0, -Distance). The camera's real position must differ from
        // it.
        Vector3 steady = Scene.Orbiter.Target.position + Scene.Orbiter.transform.rotation * new Vector3(0, 0, -Scene.Orbiter.Distance);
        Assert.NotEqual(steady.ToString(), Scene.Orbiter.transform.position.ToString());

        Run("wait 7");
        Assert.False(victim.gameObject.activeSelf);
        Assert.Equal(PieceColor.White, At("d5").Color);
        // The pawn took from the next square and left the sound effect silent. The queen's capture
        // below, from three squares away, leaves it playing.
        Assert.False(Scene.Sfx.isPlaying);

        VisualPiece pawn = Scene.PieceAt(3, 4, 0);
        // The file is open between d8 and d5 because d7 moved to d5 and was taken there.
        Move("d8", "d5");
        Assert.True(Scene.Sfx.isPlaying);
        Assert.False(pawn.gameObject.activeSelf);
        Assert.Equal(PieceType.Queen, At("d5").Type);
        Assert.Null(At("d8"));

        VisualPiece queen = Scene.PieceAt(3, 4, 0);
        Scene.BoardManager.PieceMoveSpeed = 2f;
        Move("b1", "c3");
        Move("a7", "a6");
        // The knight reaches d5 by way of c3, and a7-a6 only passes Black's turn. The capture is
        // checked on the model's piece class as well as on the hidden queen.
        Move("c3", "d5");
        Assert.False(queen.gameObject.activeSelf);
        Assert.IsType<KnightPiece>(At("d5"));
    }

    [Fact]
    public void KingsCastleOnEitherSide()
    {
        Start("--levels", "1", "--black", "human");
        Move("e2", "e4");
        Move("b8", "c6");
        Move("g1", "f3");
        Move("d7", "d6");
        Move("f1", "c4");
        Move("c8", "e6");
        Run("click e1 0");
        Assert.True(Lit("g1", MoveType.Castling));
        Run("click g1 0", "wait 3");
        Assert.Equal(PieceType.King, At("g1").Type);
        Assert.Equal(PieceType.Rook, At("f1").Type);
        Assert.Null(At("h1"));
        // Column 5, row 0 is f1, so the rook's visual piece moved along with the king.
        Assert.Equal(PieceType.Rook, Scene.PieceAt(5, 0, 0).PType);

        Move("d8", "d7");
        Move("d2", "d3");
        Run("click e8 0");
        Assert.True(Lit("c8", MoveType.Castling));
        Run("click c8 0", "wait 3");
        Assert.Equal(PieceType.King, At("c8").Type);
        Assert.Equal(PieceType.Rook, At("d8").Type);
        Assert.Null(At("a8"));
        // The turn passes only once after Black's castle, even though two pieces moved.
        Assert.Equal(PieceColor.White, Game.CurrentPlayer);
    }

    [Fact]
    public void APawnTakesEnPassantThePawnBesideIt()
    {
        Start("--levels", "1", "--black", "human");
        Move("e2", "e4");
        Move("a7", "a6");
        Move("e4", "e5");
        // Black's double step lands d5 beside the white pawn on e5, which makes en passant
        // possible on the next move.
        Move("d7", "d5");
        VisualPiece victim = Scene.PieceAt(3, 4, 0);
        Run("click e5 0");
        Assert.True(Lit("d6", MoveType.EnPassant));
        Run("click d6 0", "wait 8");
        Assert.Equal(PieceColor.White, At("d6").Color);
        Assert.Null(At("d5"));
        // The taken pawn was on d5, not on the target square d6, so both squares are checked.
        Assert.Null(At("e5"));
        Assert.False(victim.gameObject.activeSelf);
    }

    [Fact]
    public void PromotionPutsTheChosenPieceInPlaceThenPassesTheTurn()
    {
        Start("--levels", "1", "--black", "human");
        Move("e2", "e4");
        Move("a7", "a6");
        Move("e4", "e5");
        Move("d7", "d5");
        Move("e5", "d6");
        Move("a6", "a5");
        Move("d6", "c7");
        Move("a5", "a4");
        VisualPiece pawn = Scene.PieceAt(2, 6, 0);
        Move("c7", "b8");
        Assert.True(PromotionSelector.Instance.Panel.activeSelf);
        // While the promotion panel is open the turn has not passed yet.
        Assert.Equal(PieceColor.White, Game.CurrentPlayer);

        // After the choice, the panel closes, a white knight is put on b8 in both the model and
        // the scene (1, 7, 0), the pawn's visual is hidden and the turn passes.
        Run("promote Knight");
        Assert.False(PromotionSelector.Instance.Panel.activeSelf);
        Assert.IsType<KnightPiece>(At("b8"));
        Assert.Equal(PieceColor.White, At("b8").Color);
        Assert.Equal(PieceType.Knight, Scene.PieceAt(1, 7, 0).PType);
        Assert.False(pawn.gameObject.activeSelf);
        Assert.Equal(PieceColor.Black, Game.CurrentPlayer);
        Assert.Equal("Black's turn", Scene.UI.CurrentPlayerText.text);
    }

    [Fact]
    public void CheckmateEndsTheGameWithTheWinnerAndRefusesFurtherClicks()
    {
        Start("--levels", "1", "--black", "human");
        // The shortest mate: after f3 and g4, the queen on h4 mates the white king.
        Move("f2", "f3");
        Move("e7", "e5");
        Move("g2", "g4");
        Move("d8", "h4");
        Assert.True(Game.IsGameOver);
        Assert.Equal(CheckState.CheckMate, Game.CheckState);
        Assert.Equal(PieceColor.Black, Game.WinnerPlayer);
        Assert.Equal("CheckMate!", Scene.UI.CheckText.text);
        Assert.True(Scene.UI.GameOverPanel.activeSelf);
        Assert.Equal("Black wins", Scene.UI.GameOverText.text);

        Run("click a2 0");
        // Once the game is over, a click selects nothing, so a3 stays unlit.
        Assert.False(Tile("a3").gameObject.activeSelf);
    }

    [Fact]
    public void TheComputerAnswersAMoveAndF1PausesIt()
    {
        // With no arguments, Black is played by the computer.
        Start();
        Run("click e2 0", "click e4 0");
        for (int frame = 0; frame < 300 && Game.CurrentPlayer == PieceColor.White; frame++)
            Engine.RunFrame();
        // F1 pauses the computer. After the wait, Black still has every piece unmoved.
        Run("key F1", "wait 6");
        Assert.Equal(PieceColor.Black, Game.CurrentPlayer);
        Assert.All(Game.FindAllPieces(PieceColor.Black), p => Assert.True(p.FirstMove));

        Run("key F1", "wait 8");
        Assert.Equal(PieceColor.White, Game.CurrentPlayer);
        // Resuming lets the computer move exactly one black piece. Its move takes no white piece,
        // so White keeps 16.
        Assert.Single(Game.FindAllPieces(PieceColor.Black), p => !p.FirstMove);
        Assert.Equal(16, Game.FindAllPieces(PieceColor.White).Count);
        // A pawn on its starting square scores the same for either color.
        Assert.Equal(new PawnPiece(PieceColor.White, 0, 1, 0).GetPoint(), new PawnPiece(PieceColor.Black, 0, 6, 0).GetPoint());
    }

    [Fact]
    public void TheMenuChoiceSetsLevelsStartLevelsPlayersAndSkybox()
    {
        // White starts on level 1 and Black, given no level, on level 0. "--ambient 1" selects the
        // dusk skybox.
        Start("--levels", "2", "--white-level", "1", "--white", "ai", "--black", "human", "--difficulty", "easy", "--ambient", "1");
        Assert.Equal(2, ChessGame.LevelCount);
        Assert.Equal(PieceType.King, At("e1", 1).Type);
        Assert.Equal(PieceType.King, At("e8", 0).Type);
        // The visual king stands exactly on its level-1 tile; the positions are compared in their
        // printed form.
        Assert.Equal(Tile("e1", 1).transform.position.ToString(), Scene.PieceAt(4, 0, 1).transform.position.ToString());
        Assert.Equal(PlayerType.AI, Scene.BoardManager.whitePlayerType);
        Assert.Equal(PlayerType.HUMAN, Scene.BoardManager.blackPlayerType);
        Assert.Equal(AI.AiDifficulty.EASY, Object.FindObjectOfType<AI>().aiDifficulty);
        Assert.Equal("Skybox Dusk", RenderSettings.skybox.name);
        Assert.Equal(1, Scene.CameraManager.GetCurrentLevel());

        // The base class clears the engine only around a whole test, so restarting within one test
        // needs its own Clear.
        Engine.Clear();
        // On a one-level board, start levels of 2 still leave both kings on level 0.
        Start("--levels", "1", "--white-level", "2", "--black-level", "2");
        Assert.Equal(PieceType.King, At("e1").Type);
        Assert.Equal(PieceType.King, At("e8").Type);

        Engine.Clear();
        Start();
        Assert.Equal(3, ChessGame.LevelCount);
        Assert.Equal(PlayerType.AI, Scene.BoardManager.blackPlayerType);
        Assert.Equal("Skybox Day", RenderSettings.skybox.name);
    }

    [Fact]
    public void TheCameraFocusesLevelsOrbitsAndTurnsToTheSideToMove()
    {
        Start("--black", "human");
        CameraManager cameraManager = Scene.CameraManager;
        // Key Alpha2 focuses level index 1, while the "level 2" command further down focuses index
        // 2.
        Run("key Alpha2");
        Assert.Equal(1, cameraManager.GetCurrentLevel());
        Assert.Same(cameraManager.Boards[1], Scene.Orbiter.Target);
        // The focused board gets the first glass and wood colors and an unfocused board gets the
        // second glass color.
        Assert.Equal(cameraManager.Glasses[0].color, cameraManager.BoardRenderers[1].materials[0].color);
        Assert.Equal(cameraManager.Woods[0].color, cameraManager.BoardRenderers[1].materials[1].color);
        Assert.Equal(cameraManager.Glasses[1].color, cameraManager.BoardRenderers[0].materials[0].color);
        Run("level 2");
        Assert.Same(cameraManager.Boards[2], Scene.Orbiter.Target);

        float yaw = Scene.Orbiter.transform.rotation.eulerAngles.y;
        Run("drag 3");
        float orbited = Scene.Orbiter.transform.rotation.eulerAngles.y;
        Assert.NotEqual(yaw, orbited, 1);
        cameraManager.RotationEnabled = false;
        Run("drag 3");
        // With RotationEnabled off, a drag leaves the yaw unchanged to one decimal place.
        Assert.Equal(orbited, Scene.Orbiter.transform.rotation.eulerAngles.y, 1);

        Move("e2", "e4");
        // After White's move the camera turns to face Black: a yaw of 180. Once autoswitch is off,
        // Black's move leaves it there.
        Assert.Equal(180f, Scene.Orbiter.transform.rotation.eulerAngles.y, 1);
        Run("autoswitch off");
        Move("e7", "e5");
        Assert.Equal(180f, Scene.Orbiter.transform.rotation.eulerAngles.y, 1);
    }

    [Fact]
    public void TheTrailerCameraGlidesDownAndSpaceStopsIt()
    {
        Start();
        Transform trailer = Scene.Trailer.transform;
        Run("key Space", "wait 1");
        float speeding = trailer.position.y;
        Run("wait 1");
        // Between the two waits the trailer camera drops 1 unit.
        Assert.Equal(1f, speeding - trailer.position.y, 2);
        Time.timeScale = 0f;
        Run("wait 1");
        // With timeScale at 0 it still drops another unit, for 2 in all. timeScale is restored
        // because it would otherwise carry into later tests.
        Assert.Equal(2f, speeding - trailer.position.y, 2);
        Time.timeScale = 1f;

        Run("key Space", "wait 1");
        float stopped = trailer.position.y;
        Run("wait 1");
        Assert.Equal(stopped, trailer.position.y);
    }

    [Fact]
    public void OneMusicPlayerSurvivesAndTheChoiceIsRestoredAtTheNextStart()
    {
        Start();
        Assert.True(Scene.Music.isPlaying);
        Assert.False(Scene.Music.mute);
        Run("music");
        Assert.True(Scene.Music.mute);
        // The mute choice also swaps the button's sprite.
        Assert.Equal("Music Off", Scene.MusicButton.GetComponent<UnityEngine.UI.Image>().sprite.name);

        GameObject later = new GameObject("Music");
        later.AddComponent<AudioSource>().clip = new AudioClip { name = "Battle" };
        later.AddComponent<A_Music>();
        Engine.RunFrame();
        // A later A_Music object is destroyed within one frame; a destroyed UnityEngine.Object
        // converts to false. The surviving player takes over its clip.
        Assert.False(later);
        Assert.Equal("Battle", Scene.Music.clip.name);
        A_Music.Stop();
        Assert.False(Scene.Music.isPlaying);

        // The PlayerPrefs file survives Engine.Clear and is deleted only when the test is
        // disposed, so the restarted scene finds the saved mute choice.
        Engine.Clear();
        Start();
        Assert.True(Scene.Music.mute);
        Assert.Equal("Music Off", Scene.MusicButton.GetComponent<UnityEngine.UI.Image>().sprite.name);
        Run("music");
        Assert.False(Scene.Music.mute);
        Assert.Equal("Music On", Scene.MusicButton.GetComponent<UnityEngine.UI.Image>().sprite.name);
    }

    [Fact]
    public void StartingPiecesReachTheBoardsAboveByTheirRules()
    {
        // The default three levels let pieces reach the boards above. Each click on another white
        // piece changes the selection.
        Start("--black", "human");
        Run("click e2 0");
        Assert.True(Lit("e2", MoveType.Can, 1) && Lit("e2", MoveType.Can, 2));
        Run("click b1 0");
        Assert.True(Lit("a3", MoveType.Can) && Lit("c3", MoveType.Can));
        // The knight's targets on other levels include b3 and d1 on level 1 and b2 on level 2.
        // Neither b3 on its own level nor e1 one level up is lit.
        Assert.True(Lit("b3", MoveType.Can, 1) && Lit("b2", MoveType.Can, 2) && Lit("d1", MoveType.Can, 1));
        Assert.False(Tile("b3").gameObject.activeSelf || Tile("e1", 1).gameObject.activeSelf);
        Run("click c1 0");
        Assert.True(Lit("c2", MoveType.Can, 1) && Lit("b1", MoveType.Can, 1) && Lit("d1", MoveType.Can, 1));
        Assert.False(Tile("d2", 1).gameObject.activeSelf);
        Run("click a1 0");
        Assert.True(Lit("a1", MoveType.Can, 1) && Lit("a1", MoveType.Can, 2));
        Assert.False(Tile("b1", 1).gameObject.activeSelf);
        Run("click d1 0");
        Assert.True(Lit("d1", MoveType.Can, 2) && Lit("d2", MoveType.Can, 1) && Lit("c1", MoveType.Can, 1));
        Run("click e1 0");
        Assert.True(Lit("e1", MoveType.Can, 1) && Lit("f2", MoveType.Can, 1));
        // The king reaches only one level up, so e1 on level 2 stays unlit.
        Assert.False(Tile("e1", 2).gameObject.activeSelf);
    }
}
