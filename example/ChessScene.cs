// The host's part of the game: builds in code what the Unity scene holds (art as blank named
// placeholders), runs the stand-in's frames, delivers a person's clicks, keys and button presses,
// and prints what the screen would show.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Chess;
using Chess.GameDecision;
using UnityEngine;
using UnityEngine.UI;
using Veltatec;

/// <summary>
/// Build, Click, Execute and Show all work through the component handles kept in the fields below.
/// Start sets the menu choice, builds the scene and runs one frame, so the fields are filled before
/// any command arrives.
/// </summary>
public class ChessScene
{
    /// <summary>
    /// Back-rank pieces from column 0 (a) to column 7 (h). ChessGame's PlaceArmy uses the same
    /// order, so the visual pieces start on the squares the logical board gives them.
    /// </summary>
    private static readonly PieceType[] BackRank = { PieceType.Rook, PieceType.Knight, PieceType.Bishop, PieceType.Queen, PieceType.King, PieceType.Bishop, PieceType.Knight, PieceType.Rook };

    public ChessBoardManager BoardManager;
    public CameraManager CameraManager;
    public MouseOrbiter Orbiter;
    public UIController UI;
    public Toggle AutoSwitch;
    public AudioSource Sfx;
    public AudioSource Music;
    public A_MusicButton MusicButton;
    public CameraTrailer Trailer;

    /// <summary>
    /// Sets the menu's choice from the options (none: the scene's own defaults), builds the scene
    /// and runs its first frame.
    /// </summary>
    public static ChessScene Start(params string[] args)
    {
        // The flag is true only when at least one option word is given. The assignments after it
        // reset every static choice first, because these fields are static and would otherwise
        // keep the values from an earlier Start in the same process.
        GameTypeSelection.DidPlayerMakeChoice = args.Length > 0;
        GameTypeSelection.LevelAmount = 3;
        GameTypeSelection.IsPlayer1AI = false;
        GameTypeSelection.IsPlayer2AI = true;
        GameTypeSelection.Player1StartLevel = 0;
        GameTypeSelection.Player2StartLevel = 0;
        GameTypeSelection.AIDiffLevel = (int)AI.AiDifficulty.NORMAL;
        GameTypeSelection.Ambient = 0;
        // Options are read as name-value pairs. The loop condition drops a trailing name that has
        // no value, so "--levels 2 --white" sets only LevelAmount. An unknown name throws
        // ArgumentException, and int.Parse throws on a value that is not a number.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--levels": GameTypeSelection.LevelAmount = int.Parse(value); break;
                // Any value other than exactly "ai" makes the side human, so "--white human" and
                // "--white x" both give White to a person. The same rule holds for "--black".
                case "--white": GameTypeSelection.IsPlayer1AI = value == "ai"; break;
                case "--black": GameTypeSelection.IsPlayer2AI = value == "ai"; break;
                case "--white-level": GameTypeSelection.Player1StartLevel = int.Parse(value); break;
                case "--black-level": GameTypeSelection.Player2StartLevel = int.Parse(value); break;
                // The difficulty is matched by enum name with case ignored, so "normal" and
                // "NORMAL" both work. An unknown name makes Enum.Parse throw.
                case "--difficulty": GameTypeSelection.AIDiffLevel = (int)Enum.Parse<AI.AiDifficulty>(value, true); break;
                case "--ambient": GameTypeSelection.Ambient = int.Parse(value); break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        // Build must finish before the first frame runs, so every component already exists and has
        // its references set when the engine first runs it.
        ChessScene scene = new ChessScene();
        scene.Build();
        Engine.RunFrame();
        return scene;
    }

    /// <summary>
    /// The parent may be null, which leaves the object at the root. An object created inactive
    /// stays hidden until other code activates it.
    /// </summary>
    private static GameObject Create(string name, Transform parent = null, bool active = true)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// A blank material that carries only a name and a grey level. For example, shade 0.9 gives the
    /// colour (0.9, 0.9, 0.9, 1).
    /// </summary>
    private static Material Placeholder(string name, float shade = 1f)
    {
        return new Material { name = name, color = new UnityEngine.Color(shade, shade, shade, 1f) };
    }

    private static Text CreateText(string name, Transform parent)
    {
        return Create(name, parent).AddComponent<Text>();
    }

    private void Build()
    {
        GameObject cameraObject = Create("Main Camera");
        // Camera.main finds the camera by this tag, and LevelSwitcher reaches CameraManager
        // through Camera.main. Without the tag, the "level" command has no camera to focus.
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        Orbiter = cameraObject.AddComponent<MouseOrbiter>();
        CameraManager = cameraObject.AddComponent<CameraManager>();
        CameraManager.RotationEnabled = true;
        // Each pair holds a focused material and an unfocused one, and the two differ only in
        // shade.
        CameraManager.Glasses = new[] { Placeholder("Glass focused", 0.9f), Placeholder("Glass unfocused", 0.3f) };
        CameraManager.Woods = new[] { Placeholder("Wood focused", 0.8f), Placeholder("Wood unfocused", 0.2f) };
        AutoSwitch = Create("Auto Switch Toggle").AddComponent<Toggle>();
        CameraManager.AutoSwitchToggle = AutoSwitch;

        GameObject board = Create("Board");
        board.tag = "Board";
        BoardManager = board.AddComponent<ChessBoardManager>();
        BoardManager.PieceMoveSpeed = 1f;
        // Three level objects are always built, whatever LevelAmount says. Each stands 30 units
        // above the last, so level 2 sits at height 60.
        Transform[] levels = new Transform[3];
        for (int level = 0; level < 3; level++)
        {
            GameObject levelObject = Create("Level" + (level + 1));
            levelObject.transform.position = new Vector3(0, level * 30f, 0);
            levelObject.AddComponent<Renderer>().sharedMaterials = new[] { Placeholder("Glass"), Placeholder("Wood") };
            levels[level] = levelObject.transform;
            for (int row = 0; row < 8; row++)
            {
                for (int column = 0; column < 8; column++)
                {
                    // Tiles start inactive. TileMark prints an inactive tile as '.', and Click
                    // hits a tile only when it is active and its collider is enabled.
                    GameObject tile = Create("Tile", levelObject.transform, false);
                    // Squares are 10 units apart and centred on the level. Column 0 lies at x = (0
                    // - 3.5) * 10 = -35 and column 7 at +35; rows map to z the same way.
                    tile.transform.localPosition = new Vector3((column - 3.5f) * 10f, 0, (row - 3.5f) * 10f);
                    VisualTile visualTile = tile.AddComponent<VisualTile>();
                    visualTile.Column = column;
                    visualTile.Row = row;
                    visualTile.Level = level;
                    tile.AddComponent<Renderer>().sharedMaterials = new[] { Placeholder("Tile") };
                    tile.AddComponent<Collider>();
                }
            }
        }
        BoardManager.Level1 = levels[0];
        BoardManager.Level2 = levels[1];
        BoardManager.Level3 = levels[2];
        CameraManager.Boards = levels;
        // The renderers come from the same three level objects, in the same order, so index i in
        // Boards and in BoardRenderers refers to the same level.
        CameraManager.BoardRenderers = levels.Select(l => l.GetComponent<Renderer>()).ToArray();

        // The selection marker and every effect object start hidden.
        BoardManager.SelectedQuad = Create("Selected Quad", null, false).transform;
        BoardManager.HitParticleFx = Create("Hit Fx", null, false);
        BoardManager.TeleportParticleFx1 = Create("Teleport Fx 1", null, false);
        BoardManager.TeleportParticleFx2 = Create("Teleport Fx 2", null, false);
        BoardManager.FireBallParticleFx = Create("Fireball Fx", null, false);
        BoardManager.ArrowFx = Create("Arrow Fx", null, false);
        BoardManager.SkyboxMaterials = new[] { Placeholder("Skybox Day"), Placeholder("Skybox Dusk"), Placeholder("Skybox Night") };

        GameObject ui = Create("UI");
        UI = ui.AddComponent<UIController>();
        BoardManager.UICont = UI;
        UI.CurrentPlayerText = CreateText("Current Player Text", ui.transform);
        UI.CheckText = CreateText("Check Text", ui.transform);
        UI.GameOverPanel = Create("Game Over Panel", ui.transform, false);
        UI.GameOverText = CreateText("Game Over Text", UI.GameOverPanel.transform);

        // These eight pieces are created inactive and are kept only in BoardManager's fields.
        // FindGameObjectsWithTag returns only active objects, so PieceAt and Show never see them.
        BoardManager.WhiteQueen = CreatePiece(PieceType.Queen, PieceColor.White, 0, false);
        BoardManager.WhiteKnight = CreatePiece(PieceType.Knight, PieceColor.White, 0, false);
        BoardManager.WhiteRook = CreatePiece(PieceType.Rook, PieceColor.White, 0, false);
        BoardManager.WhiteBishop = CreatePiece(PieceType.Bishop, PieceColor.White, 0, false);
        BoardManager.BlackQueen = CreatePiece(PieceType.Queen, PieceColor.Black, 0, false);
        BoardManager.BlackKnight = CreatePiece(PieceType.Knight, PieceColor.Black, 0, false);
        BoardManager.BlackRook = CreatePiece(PieceType.Rook, PieceColor.Black, 0, false);
        BoardManager.BlackBishop = CreatePiece(PieceType.Bishop, PieceColor.Black, 0, false);

        // LevelSwitcher and PromotionSelector set their static Instance in Awake. Execute and Show
        // reach them through Instance, so both objects have to exist before the first frame.
        Create("AI").AddComponent<AI>();
        Create("Level Switcher").AddComponent<LevelSwitcher>();
        GameObject promotion = Create("Promotion Selector");
        // The popup panel starts hidden. The "promote" command refuses while it is inactive, and
        // Show prints it as closed.
        promotion.AddComponent<PromotionSelector>().Panel = Create("Promotion Popup", promotion.transform, false);

        GameObject sfx = Create("Sfx Manager");
        Sfx = sfx.AddComponent<AudioSource>();
        Sfx.playOnAwake = false;
        sfx.AddComponent<SfxManager>().ExplosionClip = new AudioClip { name = "Explosion" };

        GameObject music = Create("Music");
        Music = music.AddComponent<AudioSource>();
        Music.clip = new AudioClip { name = "Theme" };
        music.AddComponent<A_Music>();
        GameObject musicButton = Create("Music Button");
        musicButton.AddComponent<Image>();
        MusicButton = musicButton.AddComponent<A_MusicButton>();
        // Show prints the name of whichever of these two sprites the button's Image currently
        // holds.
        MusicButton.spriteOn = new Sprite { name = "Music On" };
        MusicButton.spriteOff = new Sprite { name = "Music Off" };

        GameObject trailer = Create("Trailer Camera");
        // Show reports this position as the trailer camera's.
        trailer.transform.position = new Vector3(0, 150f, -120f);
        Trailer = trailer.AddComponent<CameraTrailer>();

        // Places the 32 active visual pieces: White's back rank on row 0 and its pawns on row 1,
        // Black's pawns on row 6 and its back rank on row 7. These are the same rows InitBoard
        // uses on the logical board.
        for (int column = 0; column < 8; column++)
        {
            CreatePiece(BackRank[column], PieceColor.White, column, true, 0);
            CreatePiece(PieceType.Pawn, PieceColor.White, column, true, 1);
            CreatePiece(PieceType.Pawn, PieceColor.Black, column, true, 6);
            CreatePiece(BackRank[column], PieceColor.Black, column, true, 7);
        }
    }

    /// <summary>
    /// The row defaults to 0, so the hidden pieces need none. Black pieces are turned 180 degrees
    /// about the vertical axis. The object name joins colour and type, for example "White Queen".
    /// </summary>
    private static GameObject CreatePiece(PieceType type, PieceColor color, int column, bool active, int row = 0)
    {
        GameObject piece = Create(color + " " + type, null, active);
        piece.tag = "VisualPiece";
        piece.transform.rotation = Quaternion.Euler(0, color == PieceColor.White ? 0f : 180f, 0);
        VisualPiece visualPiece = piece.AddComponent<VisualPiece>();
        visualPiece.Column = column;
        visualPiece.Row = row;
        visualPiece.PType = type;
        visualPiece.PColor = color;
        piece.AddComponent<Animator>();
        return piece;
    }

    /// <summary>The active piece whose square this is, as the screen shows it.</summary>
    public VisualPiece PieceAt(int column, int row, int level)
    {
        // Each call scans every active object tagged VisualPiece and returns the first one on the
        // given square, or null. Show calls this once for each of the 64 squares on each level.
        return GameObject.FindGameObjectsWithTag("VisualPiece").Select(o => o.GetComponent<VisualPiece>())
            .FirstOrDefault(p => p.Column == column && p.Row == row && p.Level == level);
    }

    /// <summary>
    /// A left click on a square: the piece standing there, else the tile if it is shown with its
    /// collider on. One frame runs after it.
    /// </summary>
    public string Click(string square, int level)
    {
        // Only a lower-case square such as "e2" and a level of 0 or more get past this check.
        // Input such as "i9" or level -1 prints the same message as a click that hits nothing.
        if (!Regex.IsMatch(square, "^[a-h][1-8]$") || level < 0)
            return "nothing to click at " + square + " " + level + "\n";
        // Worked example: "e2" gives column 'e' - 'a' = 4 and row '2' - '1' = 1.
        int column = square[0] - 'a';
        int row = square[1] - '1';
        GameObject hit = PieceAt(column, row, level)?.gameObject;
        // Tiles are looked up only for levels 0 to 2, the three that Build creates. A piece
        // standing on a higher level can still be hit.
        if (hit == null && level < 3)
        {
            VisualTile tile = BoardManager.GetVisualTile(column, row, level);
            if (tile.gameObject.activeSelf && tile.GetComponent<Collider>().enabled)
                hit = tile.gameObject;
        }
        if (hit == null)
            return "nothing to click at " + square + " " + level + "\n";
        // SendMessage calls OnMouseDown on the hit object's components, as a real click would. The
        // frame that follows lets the board respond.
        hit.SendMessage("OnMouseDown");
        Engine.RunFrame();
        return "";
    }

    /// <summary>Runs one command line and returns what it prints.</summary>
    public string Execute(string line)
    {
        // Extra spaces are dropped when the line is split. A blank line, or a line whose first
        // word starts with '#', prints nothing and runs no frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return "";
        string argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                // A click needs both a square and a level, as in "click e2 0". Anything else falls
                // through to the unknown-command message.
                if (words.Length < 3 || !int.TryParse(words[2], out int clickLevel))
                    goto default;
                return Click(argument, clickLevel);
            case "wait":
                // Seconds are parsed with the invariant culture, so "0.5" means half a second
                // whatever the machine's locale.
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    goto default;
                // Wait runs its own frames and returns at once, so it skips the single frame that
                // follows the switch.
                Engine.RunSeconds(seconds);
                return "";
            case "key":
                // The key must be a KeyCode name, as in "key Space". Enum.TryParse without the
                // ignore-case flag is case-sensitive and also accepts a number.
                if (!Enum.TryParse(argument, out KeyCode key))
                    goto default;
                Engine.PressKey(key);
                break;
            case "drag":
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float mouseX))
                    goto default;
                // Only the horizontal mouse axis is driven; the vertical value is always 0.
                Engine.HoldMouse(mouseX, 0);
                break;
            case "level":
                if (!int.TryParse(argument, out int level))
                    goto default;
                // The level number goes to SelectFocusLevel as given, without a range check here.
                LevelSwitcher.Instance.LevelChangeClicked(level);
                break;
            case "promote":
                // The piece is named as in PieceType, for example "promote Queen". Select receives
                // the enum value as an int, so Queen arrives as 4.
                if (!Enum.TryParse(argument, out PieceType pieceType))
                    goto default;
                if (!PromotionSelector.Instance.Panel.activeSelf)
                    return "the promotion popup is not open\n";
                PromotionSelector.Instance.Select((int)pieceType);
                break;
            case "music":
                MusicButton.Switch();
                break;
            case "autoswitch":
                // Any argument other than "on", or no argument at all, turns the toggle off.
                AutoSwitch.isOn = argument == "on";
                break;
            case "show":
                // Show only reads the scene and runs no frame.
                return Show();
            default:
                return "unknown command: " + line + "\n";
        }
        // Every command that breaks out of the switch (key, drag, level, promote, music and
        // autoswitch) is followed by exactly one frame.
        Engine.RunFrame();
        return "";
    }

    private static char Letter(VisualPiece piece)
    {
        // The string is indexed by the enum value: Pawn 0 gives 'P', Knight 2 gives 'N' and King 5
        // gives 'K'. Black pieces are printed in lower case.
        char letter = "PRNBQK"[(int)piece.PType];
        return piece.PColor == PieceColor.White ? letter : char.ToLower(letter);
    }

    private static char TileMark(VisualTile tile)
    {
        // An inactive tile prints '.' whatever its move type. Cant, CantReach and
        // CantBecauseAllyPieceIsThere also fall to '.' in the default branch.
        if (!tile.gameObject.activeSelf)
            return '.';
        switch (tile.CurrentMoveType)
        {
            case MoveType.Can: return '+';
            case MoveType.Take: return 'x';
            case MoveType.EnPassant: return 'e';
            case MoveType.Castling: return 'c';
            case MoveType.Threat: return '!';
            default: return '.';
        }
    }

    /// <summary>What the screen shows: each level in use, the texts, the camera and the music.</summary>
    public string Show()
    {
        StringBuilder screen = new StringBuilder();
        // The loop runs to ChessGame.LevelCount, which InitBoard sets from the level amount. A
        // two-level game therefore prints only levels 0 and 1, even though three level objects
        // exist.
        for (int level = 0; level < ChessGame.LevelCount; level++)
        {
            screen.AppendLine("level " + level);
            // Rows are printed from 8 down to 1, so White's side appears at the bottom, as in a
            // printed board diagram.
            for (int row = 7; row >= 0; row--)
            {
                screen.Append("  " + (row + 1));
                for (int column = 0; column < 8; column++)
                {
                    VisualPiece piece = PieceAt(column, row, level);
                    char mark = TileMark(BoardManager.GetVisualTile(column, row, level));
                    // Each square takes two characters: its tile mark, then the piece letter or
                    // the mark alone. An empty movable square prints " +", a takeable black pawn
                    // prints "xp", and a piece on an unmarked tile prints " p".
                    if (piece == null)
                        screen.Append(' ').Append(mark);
                    else
                        screen.Append(mark == '.' ? ' ' : mark).Append(Letter(piece));
                }
                screen.AppendLine();
            }
            screen.AppendLine("    a b c d e f g h");
        }
        screen.AppendLine("turn: " + UI.CurrentPlayerText.text);
        screen.AppendLine("check: " + UI.CheckText.text);
        screen.AppendLine("game over: " + (UI.GameOverPanel.activeSelf ? UI.GameOverText.text : "-"));
        screen.AppendLine("promotion popup: " + (PromotionSelector.Instance.Panel.activeSelf ? "open" : "closed"));
        screen.AppendLine("focused level: " + CameraManager.GetCurrentLevel());
        // The yaw is rounded to whole degrees and formatted with the invariant culture.
        screen.AppendLine("camera: " + Orbiter.transform.position + " yaw " + Orbiter.transform.rotation.eulerAngles.y.ToString("F0", CultureInfo.InvariantCulture));
        screen.AppendLine("skybox: " + (RenderSettings.skybox != null ? RenderSettings.skybox.name : "-"));
        screen.AppendLine("music: " + (Music.mute ? "muted" : "on") + ", button " + MusicButton.GetComponent<Image>().sprite.name);
        screen.AppendLine("trailer camera: " + Trailer.transform.position);
        return screen.ToString();
    }
}
