/*
 * Connects the 3D chess scene to the board logic in ChessGame and to the AI. Awake applies the
 * menu choices and builds the per-level tile lists, and Start sets up the board and pieces. A
 * click on an own piece selects it and marks its legal target tiles. A click on a marked tile (or
 * on an opponent standing on a Take tile) starts one of four move coroutines: normal, take,
 * castling or en passant. Each coroutine animates the move and then commits it through
 * ChessGame.Play in EndPlay or EndPlayCastling, which update the UI and hand the turn to a human
 * or the AI. The click handlers and coroutines share the selection fields, and mCanPlay,
 * mPieceClicked and mIsPromotionPopup gate input while an animation or the promotion selector is
 * running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Chess.GameDecision;

namespace Chess
{
    public class ChessBoardManager : MonoBehaviour
    {
        #region VARIABLES

        /// <summary>
        /// Default number of levels, replaced by the menu choice when one was made. When it is 1,
        /// Awake forces both start levels to 0.
        /// </summary>
        public int LevelAmount = 3;
        /// <summary>
        /// Parents whose children are the tiles of one level. GetVisualTile reads child index row *
        /// 8 + column, so the children must be ordered row by row, eight per row.
        /// </summary>
        public Transform Level1;
        public Transform Level2;
        public Transform Level3;
        /// <summary>
        /// Progress of each slide, in lerp units per second. A slide from 0 to 1 takes about 1 /
        /// PieceMoveSpeed seconds, so 2 gives about half a second. It must be positive for the
        /// slide loops to reach 1.
        /// </summary>
        public float PieceMoveSpeed;
        public UIController UICont; 
        public PlayerType whitePlayerType = PlayerType.HUMAN;
        public PlayerType blackPlayerType = PlayerType.AI;

        /// <summary>
        /// Selection marker. It is parented under the selected piece and hidden when a move ends.
        /// </summary>
        public Transform SelectedQuad;
        public GameObject HitParticleFx;
        /// <summary>
        /// Shown at the start and end squares when a queen makes a normal move.
        /// </summary>
        public GameObject TeleportParticleFx1;
        public GameObject TeleportParticleFx2;
        public GameObject FireBallParticleFx;
        public GameObject ArrowFx;

        /// <summary>
        /// Level index each side starts on. It is passed to both ChessGame.InitBoard and every
        /// VisualPiece.Init.
        /// </summary>
        public int WhiteStartLevel;
        public int BlackStartLevel;
        public Material[] SkyboxMaterials;

        /// <summary>
        /// One inner list per level, indexed row * 8 + column. Three lists are always built,
        /// whatever LevelAmount is.
        /// </summary>
        private List<List<VisualTile>> visualTiles;
        /// <summary>
        /// All tagged pieces found at start plus every promotion copy. Captured or replaced pieces
        /// stay in the list but inactive, so lookups filter on activeSelf.
        /// </summary>
        private List<VisualPiece> mVisualPieces;

        /// <summary>
        /// Cleared by InitPlay and InitCastlingPlay, and set again when a move ends. While false,
        /// piece clicks are ignored.
        /// </summary>
        private bool mCanPlay = true;
        private bool mMovePiece;
        /// <summary>
        /// True once an own piece is selected. InformTileClicked ignores taps until then, and
        /// InitPlay clears it so a second tap cannot start another move.
        /// </summary>
        private bool mPieceClicked;

        /// <summary>
        /// Piece being selected or moved. OnPromotion replaces it with the promoted copy.
        /// </summary>
        private VisualPiece mCurrentVisualPiece;
        /// <summary>
        /// Victim of the current capture. DestroyPiece reads it and then clears it.
        /// </summary>
        private VisualPiece mCurrentOpponentPiece;

        /// <summary>
        /// Logic piece matching mCurrentVisualPiece. It is passed to ChessGame.Play and swapped for
        /// a new piece on promotion.
        /// </summary>
        private Piece mCurrentPiece;

        /// <summary>
        /// World target of the moving piece. During an en passant it first holds the captured
        /// pawn's position and is reset to the real tile before the last step.
        /// </summary>
        private Vector3 mTilePos;
        private VisualTile mVisualTile;
        private ChessGame mChessGame;

        /// <summary>
        /// Set by CheckMate. After that, every piece click is ignored.
        /// </summary>
        private bool mCheckMate;
        /// <summary>
        /// True while the promotion selector is open. Both click handlers ignore input during that
        /// time.
        /// </summary>
        private bool mIsPromotionPopup;
        private MouseOrbiter mMouseOrbiter;

        private AI mAI;
        private CameraManager mCamMan;

        /// <summary>
        /// Passed unchanged to ChessGame.InitBoard.
        /// </summary>
        public enum IsAiTest
        {
            NO,
            AI1,
            AI2
        }
        public IsAiTest isAiTest;

        /// <summary>
        /// Prefabs that GiveVisualPieceCopy picks from, one per colour and promotable type.
        /// </summary>
        [Header("Promotion Pieces")]
        public GameObject WhiteQueen;
        public GameObject WhiteKnight;
        public GameObject WhiteRook;
        public GameObject WhiteBishop;

        public GameObject BlackQueen;
        public GameObject BlackKnight;
        public GameObject BlackRook;
        public GameObject BlackBishop;
        #endregion

        #region UNITY_FUNCTIONS

        /// <summary>
        /// Runs before Start, so mChessGame and the tile lists exist when Start calls InitBoard. It
        /// needs an AI component in the scene and a main camera carrying CameraManager and
        /// MouseOrbiter.
        /// </summary>
        private void Awake()
        {
            mCamMan = Camera.main.GetComponent<CameraManager>();
            mAI = FindObjectOfType<AI>();
            // The difficulty set on the AI component is the default, and it is replaced by the
            // menu value when the player made a choice.
            AI.AiDifficulty aiDifficulty = mAI.aiDifficulty;
            if (GameTypeSelection.DidPlayerMakeChoice)
            {
                LevelAmount = GameTypeSelection.LevelAmount;
                whitePlayerType = GameTypeSelection.IsPlayer1AI ? PlayerType.AI : PlayerType.HUMAN;
                blackPlayerType = GameTypeSelection.IsPlayer2AI ? PlayerType.AI : PlayerType.HUMAN;

                WhiteStartLevel = GameTypeSelection.Player1StartLevel;
                BlackStartLevel = GameTypeSelection.Player2StartLevel;
                aiDifficulty = (AI.AiDifficulty)GameTypeSelection.AIDiffLevel;
            }

            // A single-level game has only level 0, so both sides must start there.
            if (LevelAmount == 1)
            {
                WhiteStartLevel = 0;
                BlackStartLevel = 0;
            }

            // SwitchSkybox ignores an index at or beyond the material count.
            SwitchSkybox(GameTypeSelection.Ambient);

            InitVisualTiles();
            mChessGame = new ChessGame(this);
            mAI.Init(mChessGame, aiDifficulty);
            // DieAnimation needs this for its camera shake.
            mMouseOrbiter = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<MouseOrbiter>();
        }

        /// <summary>
        /// The logic board is built before the visual pieces so that both use the same start
        /// levels. The level switcher then shows white's start level.
        /// </summary>
        private void Start()
        {
            mChessGame.InitBoard(LevelAmount, WhiteStartLevel, BlackStartLevel, isAiTest);
            InitVisualPieces(WhiteStartLevel, BlackStartLevel);
            LevelSwitcher.Instance.LevelChangeClicked(WhiteStartLevel); 

            SetPlayerTurnNotif(mChessGame.CurrentPlayer);

            // No click will ever start an AI white player, so its first move is started here.
            if (whitePlayerType == PlayerType.AI)
            {
                mAI.StartAi(PieceColor.White);
            }
        }

        #endregion

        #region PUBLIC_FUNCTIONS

        /// <summary>
        /// Stores the target tile and its position in the shared fields, then dispatches on the
        /// tile's move type. A tile whose type matches none of the four branches does nothing.
        /// </summary>
        public void InformTileClicked(VisualTile vTile)
        {
            if (!mPieceClicked)
            {
                return;
            }

            if (mIsPromotionPopup)
            {
                return;
            }

            // Cleared so that only the take and en passant paths, which set it again, leave a
            // victim for DestroyPiece.
            mCurrentOpponentPiece = null;
            mVisualTile = vTile;
            mTilePos = vTile.transform.position;

            if (vTile.CurrentMoveType == MoveType.Can)
            {
                DoNormalMove();
            }
            else if (vTile.CurrentMoveType == MoveType.Take)
            {
                DoTakeMove();
            }
            else if (vTile.CurrentMoveType == MoveType.Castling)
            {
                DoCastling();
            }
            else if (vTile.CurrentMoveType == MoveType.EnPassant)
            {
                DoEnPassant();
            }
        }

        public ChessGame GetChessGame()
        {
            return mChessGame; 
        }

        /// <summary>
        /// Called from outside this class. From then on, InformPieceClicked returns at once.
        /// </summary>
        public void CheckMate()
        {
            mCheckMate = true;
        }

        /// <summary>
        /// Looks the piece up by AI board coordinates. Only active pieces can match.
        /// </summary>
        public VisualPiece GetVisualPieceAtPosition(AiPosition pos)
        {
            return GetActiveVisualPiece(pos.column, pos.row, pos.level); 
        }
 
        /// <summary>
        /// Selects a piece of the side to move. For an opponent piece, it forwards the click to the
        /// tile under that piece, but only if that tile is active and marked Take.
        /// </summary>
        public void InformPieceClicked(VisualPiece vPiece)
        {
            if (!mCanPlay || mCheckMate || mIsPromotionPopup)
            {
                return;
            }

            Piece piece = mChessGame.GetPiece(vPiece.Column, vPiece.Row, vPiece.Level);

            if (piece == null)
            {
                Debug.LogError("Data integrity error in Piece-Tile: " + vPiece);
                return;
            }

            if (piece.Color == mChessGame.CurrentPlayer)
            {
                // Resets the animation of a previously selected piece. Clicking the same piece
                // again keeps it in the Selected state.
                if (mCurrentVisualPiece != null && mCurrentVisualPiece.GetInstanceID() != vPiece.GetInstanceID())
                {
                    mCurrentVisualPiece.SetAnimationState(VisualPieceState.Idle);
                }

                SelectedQuad.gameObject.SetActive(true);
                SelectedQuad.SetParent(vPiece.transform);
                // Raises the marker slightly above the piece's base.
                SelectedQuad.localPosition = new  Vector3(0f, 0.05f, 0f);
                vPiece.SetAnimationState(VisualPieceState.Selected);

                mCurrentVisualPiece = vPiece;
                mCurrentPiece = piece;
                mPieceClicked = true;

                // Disables every tile first so that no mark from the last selection stays.
                // MarkIllegalMoves must run after SelectPiece because it edits the array
                // SelectPiece returns.
                SetEnableTiles(false);
                MoveType[,,] movables = mChessGame.SelectPiece(piece);
                mChessGame.MarkIllegalMoves(piece, movables);
                SetMovableTiles(movables);
            }
            else
            { 
                bool isMovable;
                // An opponent piece counts as a target only when its tile is active and marked
                // Take.
                VisualTile vTile = GetMovableVisualTile(vPiece.Column, vPiece.Row, vPiece.Level, out isMovable);

                if (isMovable)
                {
                    InformTileClicked(vTile); 
                }
            }
        }

        public void SetEnableTiles(bool enabled)
        {
            foreach (List<VisualTile> level in visualTiles)
            {
                foreach (VisualTile vTile in level)
                {
                    vTile.SetActive(enabled);
                }
            }
        }

        public void SetCheckState(CheckState state)
        {
            UICont.SetCheckText(state);
        }

        /// <summary>
        /// Updates the turn text and turns the camera to the given side's view.
        /// </summary>
        public void SetPlayerTurnNotif(PieceColor pColor)
        {
            UICont.SetCurrentPlayer(pColor);
            mCamMan.SwitchPlayerView(pColor);
        }

        public void SetGameOver(PieceColor winnerPlayer, bool isDraw)
        {
            UICont.SetGameOver(winnerPlayer, isDraw);
        }

        /// <summary>
        /// Tiles are stored flat per level. For example, column 3, row 2 gives index 2 * 8 + 3 =
        /// 19.
        /// </summary>
        public VisualTile GetVisualTile(int column, int row, int level)
        {
            return visualTiles[level][row * 8 + column];
        }
         
        private void SwitchSkybox(int ambient)
        {
            if(ambient < SkyboxMaterials.Length)
            {
                RenderSettings.skybox = SkyboxMaterials[ambient];
            } 
        }
        #endregion

        #region PRIVATE_FUNCTIONS

        private void DoNormalMove()
        {
            StartCoroutine(StartNormalMove());
        }

        /// <summary>
        /// Finds the piece standing on the target tile as the victim. Bishops and queens attack
        /// from range, and every other type walks up for a melee. If no active piece is found, it
        /// logs and starts no move, so the selection stays open.
        /// </summary>
        private void DoTakeMove()
        {
            mCurrentOpponentPiece = GetActiveVisualPiece(mVisualTile.Column, mVisualTile.Row, mVisualTile.Level);

            if (mCurrentOpponentPiece == null)
            {
                Debug.LogError("Data integrity error in VisualPiece-Tile: " + mCurrentOpponentPiece);
                return;
            }

            if (mCurrentVisualPiece.PType == PieceType.Bishop || mCurrentVisualPiece.PType == PieceType.Queen)
            {
                StartCoroutine(StartDistanceCombat());
            }
            else
            {
                StartCoroutine(StartAttackMove(false));
            }
        }

        /// <summary>
        /// A king target on column 2 pairs with the rook on column 0, which moves to column 3.
        /// Column 6 pairs with the rook on column 7, which moves to column 5. The rook is read from
        /// both the visual and the logic board.
        /// </summary>
        private void DoCastling()
        {
            VisualPiece rookPiece = null;
            Piece rook = null;
            VisualTile kingTarget = null;
            VisualTile rookTarget = null;

            if (mVisualTile.Column == 2)
            {
                rookPiece = GetActiveVisualPiece(0, mVisualTile.Row, mVisualTile.Level);
                rook = mChessGame.GetPiece(0, mVisualTile.Row, mVisualTile.Level);
                kingTarget = GetVisualTile(2, mVisualTile.Row, mVisualTile.Level);
                rookTarget = GetVisualTile(3, mVisualTile.Row, mVisualTile.Level);
            }
            else if (mVisualTile.Column == 6)
            {
                rookPiece = GetActiveVisualPiece(7, mVisualTile.Row, mVisualTile.Level);
                rook = mChessGame.GetPiece(7, mVisualTile.Row, mVisualTile.Level);
                kingTarget = GetVisualTile(6, mVisualTile.Row, mVisualTile.Level);
                rookTarget = GetVisualTile(5, mVisualTile.Row, mVisualTile.Level);
            }

            StartCoroutine(StartCastlingMove(rook, rookPiece, kingTarget, rookTarget));
        }

        /// <summary>
        /// The victim is ChessGame.EnPassantPawn rather than a piece on the target tile. mTilePos
        /// is pointed at that pawn so the attack walks there, and StartAttackMove(true) then makes
        /// a normal move onto the real tile. If no en passant pawn is set, it returns with the
        /// selection still open.
        /// </summary>
        private void DoEnPassant()
        {
            if (mChessGame.EnPassantPawn == null)
            {
                return;
            }

            mCurrentOpponentPiece = GetActiveVisualPiece(mChessGame.EnPassantPawn.Column, mChessGame.EnPassantPawn.Row, mChessGame.EnPassantPawn.Level);  
            mTilePos = mCurrentOpponentPiece.transform.position;
            StartCoroutine(StartAttackMove(true));
        }

        /// <summary>
        /// A pawn landing on row 0 or 7 opens the selector with OnPromotion as the callback and
        /// sets the popup flag. For example, a pawn arriving on row 7 returns true. Any other move
        /// returns false.
        /// </summary>
        private bool PawnPromotionControl(VisualTile vTile)
        {
            if (mCurrentPiece.Type == PieceType.Pawn)
            {
                if (vTile.Row == 0 || vTile.Row == 7)
                {
                    PromotionSelector.Instance.Open(OnPromotion);
                    mIsPromotionPopup = true;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a new logic piece of the chosen type from the colour and coordinates held by
        /// mCurrentPiece. It then swaps the pawn's visual for a fresh copy placed at the same
        /// position and rotation, hands the new piece to ChessGame.Promotion, and releases the
        /// popup lock.
        /// </summary>
        private void OnPromotion(PieceType pieceType)
        {
            if (pieceType == PieceType.Queen)
            {
                mCurrentPiece = new QueenPiece(mCurrentPiece.Color, mCurrentPiece.Column, mCurrentPiece.Row, mCurrentPiece.Level);
            }
            else if (pieceType == PieceType.Knight)
            {
                mCurrentPiece = new KnightPiece(mCurrentPiece.Color, mCurrentPiece.Column, mCurrentPiece.Row, mCurrentPiece.Level);
            }
            else if (pieceType == PieceType.Rook)
            {
                mCurrentPiece = new RookPiece(mCurrentPiece.Color, mCurrentPiece.Column, mCurrentPiece.Row, mCurrentPiece.Level);
            }
            else if (pieceType == PieceType.Bishop)
            {
                mCurrentPiece = new BishopPiece(mCurrentPiece.Color, mCurrentPiece.Column, mCurrentPiece.Row, mCurrentPiece.Level);
            }

            VisualPiece promotionVisualPiece = GiveVisualPieceCopy(mCurrentPiece.Color, pieceType);
            promotionVisualPiece.transform.position = mCurrentVisualPiece.transform.position;
            promotionVisualPiece.transform.rotation = mCurrentVisualPiece.transform.rotation;
            // Gives the copy the pawn's board coordinates, since GiveVisualPieceCopy only
            // initialised it with start levels 0 and 0.
            promotionVisualPiece.Move(mCurrentVisualPiece.Column, mCurrentVisualPiece.Row, mCurrentVisualPiece.Level); 

            // The pawn is hidden, not destroyed. It stays in mVisualPieces, and lookups skip it
            // because they filter on activeSelf.
            mCurrentVisualPiece.gameObject.SetActive(false);
            mCurrentVisualPiece = promotionVisualPiece;
            mChessGame.Promotion(mCurrentPiece);
            mIsPromotionPopup = false;
        }

        /// <summary>
        /// List.Find returns the first match or null. The activeSelf test keeps a hidden piece on
        /// the same coordinates from shadowing the live one.
        /// </summary>
        private VisualPiece GetActiveVisualPiece(int column, int row, int level)
        {
            return mVisualPieces.Find(x => x.Column == column && x.Row == row && x.Level == level && x.gameObject.activeSelf);
        }

        /// <summary>
        /// Picks the prefab by colour and type and instantiates it. The copy is added to
        /// mVisualPieces so later lookups can find it. Its name is set to the prefab name, which
        /// drops the suffix Unity adds to clones.
        /// </summary>
        private VisualPiece GiveVisualPieceCopy(PieceColor pColor, PieceType pType)
        {
            GameObject prefab = null; 

            if (pColor == PieceColor.White)
            {
                if (pType == PieceType.Queen)
                {
                    prefab = WhiteQueen;
                }
                else if (pType == PieceType.Knight)
                {
                    prefab = WhiteKnight;
                }
                else if (pType == PieceType.Rook)
                {
                    prefab = WhiteRook;
                }
                else if (pType == PieceType.Bishop)
                {
                    prefab = WhiteBishop;
                }

            } else {

                if (pType == PieceType.Queen)
                {
                    prefab = BlackQueen;
                }
                else if (pType == PieceType.Knight)
                {
                    prefab = BlackKnight;
                }
                else if (pType == PieceType.Rook)
                {
                    prefab = BlackRook;
                }
                else if (pType == PieceType.Bishop)
                {
                    prefab = BlackBishop;
                }
            }

            VisualPiece vPiece = Instantiate(prefab).GetComponent<VisualPiece>();
            mVisualPieces.Add(vPiece);
            vPiece.name = prefab.name;
            vPiece.Init(0, 0);
            vPiece.gameObject.SetActive(true);
            return vPiece;
        }

        /// <summary>
        /// Collects every object tagged VisualPiece and gives each the start levels. Unity's tag
        /// search returns only active objects, so the pieces must be active at Start.
        /// </summary>
        private void InitVisualPieces(int whiteStartLevel, int blackStartLevel)
        {
            mVisualPieces = GameObject.FindGameObjectsWithTag("VisualPiece").Select(x => x.GetComponent<VisualPiece>()).ToList();

            foreach (VisualPiece vPiece in mVisualPieces)
            {
                vPiece.Init(whiteStartLevel, blackStartLevel);
            }
        }

        /// <summary>
        /// Fills each level's list from the matching parent's children in child order, then calls
        /// Init on every tile.
        /// </summary>
        private void InitVisualTiles()
        {
            visualTiles = new List<List<VisualTile>>();
            visualTiles.Add(new List<VisualTile>());
            visualTiles.Add(new List<VisualTile>());
            visualTiles.Add(new List<VisualTile>());
             
            for (int i = 0; i < Level1.childCount; i++)
            {
                visualTiles[0].Add(Level1.GetChild(i).GetComponent<VisualTile>());
            }

            for (int i = 0; i < Level2.childCount; i++)
            {
                visualTiles[1].Add(Level2.GetChild(i).GetComponent<VisualTile>());
            }

            for (int i = 0; i < Level3.childCount; i++)
            {
                visualTiles[2].Add(Level3.GetChild(i).GetComponent<VisualTile>());
            }

            foreach (List<VisualTile> tileLevel in visualTiles)
            {
                foreach (VisualTile vTile in tileLevel)
                {
                    vTile.Init();
                }
            }
        }

        /// <summary>
        /// Copies each move type from the [level, row, column] array onto the flat tile list. For
        /// example, movable[1, 4, 2] goes to visualTiles[1][34]. Only ChessGame.LevelCount levels
        /// are visited.
        /// </summary>
        private void SetMovableTiles(MoveType[,,] movable)
        {
            for (int level = 0; level < ChessGame.LevelCount; level++)
            {
                for (int row = 0; row < 8; row++)
                {
                    for (int column = 0; column < 8; column++)
                    {
                        int index = row * 8 + column;
                        visualTiles[level][index].SetTileType(movable[level, row, column]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the tile at the given square and reports through isMovable whether it is both
        /// active and marked Take. A missing tile is logged and reported as not movable.
        /// </summary>
        private VisualTile GetMovableVisualTile(int column, int row, int level, out bool isMovable)
        {
            VisualTile vTile = visualTiles[level][row * 8 + column];
            isMovable = false;

            if (vTile == null)
            {
                Debug.LogError("Data integrity error in GetMovableVisualTile: " + column + ", " + row + ", " + level);
            }
            else
            {
                isMovable = vTile.gameObject.activeSelf && vTile.CurrentMoveType == MoveType.Take;
            }

            return vTile;
        }

        /// <summary>
        /// LookAt can tilt the piece when the target is on another level at a different height.
        /// Keeping only the yaw keeps the piece upright.
        /// </summary>
        private void RotateToTarget()
        {
            mCurrentVisualPiece.transform.LookAt(mTilePos, Vector3.up);
            Vector3 localRot = mCurrentVisualPiece.transform.localEulerAngles;
            mCurrentVisualPiece.transform.localRotation = Quaternion.Euler(0, localRot.y, 0);
        }

        private void RotateToTargetCastling(VisualPiece rookPiece, Vector3 kingTargetPos, Vector3 rookTargetPos)
        {
            mCurrentVisualPiece.transform.LookAt(kingTargetPos, Vector3.up);
            rookPiece.transform.LookAt(rookTargetPos, Vector3.up);

            Vector3 localRot = mCurrentVisualPiece.transform.localEulerAngles;
            mCurrentVisualPiece.transform.localRotation = Quaternion.Euler(0, localRot.y, 0);
            localRot = rookPiece.transform.localEulerAngles;
            rookPiece.transform.localRotation = Quaternion.Euler(0, localRot.y, 0);
        }

        /// <summary>
        /// Resting yaw is 0 for white and 180 for black, which resets whatever facing was used for
        /// the move.
        /// </summary>
        private void RotateToDefault()
        {
            if (mCurrentVisualPiece.PColor == PieceColor.White)
            {
                mCurrentVisualPiece.transform.localRotation = Quaternion.Euler(0, 0f, 0);
            }
            else
            {
                mCurrentVisualPiece.transform.localRotation = Quaternion.Euler(0, 180f, 0);
            }
        }

        private void RotateToDefaultCastling(VisualPiece rookPiece)
        {
            if (mCurrentVisualPiece.PColor == PieceColor.White)
            {
                mCurrentVisualPiece.transform.localRotation = Quaternion.Euler(0, 0f, 0);
                rookPiece.transform.localRotation = Quaternion.Euler(0, 0f, 0);
            }
            else
            {
                mCurrentVisualPiece.transform.localRotation = Quaternion.Euler(0, 180f, 0);
                rookPiece.transform.localRotation = Quaternion.Euler(0, 180f, 0);
            }
        }

        /// <summary>
        /// Locks input, clears the selection flag, hides the tile marks and turns the piece toward
        /// mTilePos. Every non-castling coroutine calls it first. StartNormalMove calls it again
        /// after a capture, which is harmless because it only repeats these steps.
        /// </summary>
        private void InitPlay()
        {
            mCanPlay = false;
            mPieceClicked = false;
            SetEnableTiles(false);
            RotateToTarget(); 
        }

        private void InitCastlingPlay(VisualPiece rookPiece, Vector3 kingTargetPos, Vector3 rookTargetPos)
        {
            mCanPlay = false;
            mPieceClicked = false;
            SetEnableTiles(false);
            RotateToTargetCastling(rookPiece, kingTargetPos, rookTargetPos);
        }

        /// <summary>
        /// Finishes every non-castling move. It snaps the piece to mTilePos, which covers the small
        /// gap the slide loops leave, resets the piece's facing and selection, and checks for
        /// promotion. It then commits the move and updates the UI or starts the AI.
        /// </summary>
        private void EndPlay()
        {
            mCurrentVisualPiece.transform.position = mTilePos;
            RotateToDefault();
            mCurrentVisualPiece.SetAnimationState(VisualPieceState.Idle);
            mPieceClicked = false;
            SelectedQuad.gameObject.SetActive(false);
            SelectedQuad.transform.SetParent(null);

            // Pawn Promotion 
            bool isPromotionAvailable = PawnPromotionControl(mVisualTile);

            // While the promotion selector is open, Play receives false as its last argument.
            // EndPromotionSelection completes the turn afterwards.
            bool endTurn = !isPromotionAvailable;
            // A victim whose die delay has not run out yet is taken off now, before the attacker
            // takes its square and before a new move can replace mCurrentOpponentPiece.
            CancelInvoke("DestroyPiece");
            DestroyPiece();
            // Runs after DestroyPiece, so the victim's board cell is already empty when the
            // attacker's move is written.
            mChessGame.Play(mCurrentPiece, mCurrentVisualPiece, mVisualTile, endTurn);
            SetCheckState(mChessGame.CheckState);

            if (mChessGame.IsGameOver)
            {
                SetGameOver(mChessGame.WinnerPlayer, mChessGame.IsDraw);
            }
            else
            { 
                SetPlayerTurnNotif(mChessGame.CurrentPlayer);

                // When the next player is human, input is unlocked. When it is the AI and no
                // promotion is pending, the AI starts. With a pending promotion and an AI to move,
                // neither branch runs, so mCanPlay stays false until EndPromotionSelection.
                if (mChessGame.IsPlayerHuman(mChessGame.CurrentPlayer))
                {
                    mCanPlay = true;
                }
                else if(!isPromotionAvailable)
                {
                    mCanPlay = true;
                    mAI.StartAi(mChessGame.CurrentPlayer);
                }
            }
        }

        /// <summary>
        /// Public tail of a turn that EndPlay held back for promotion. It repeats EndPlay's UI and
        /// turn hand-off, and always starts the AI when the next player is not human.
        /// </summary>
        public void EndPromotionSelection()
        {
            SetCheckState(mChessGame.CheckState);

            if (mChessGame.IsGameOver)
            {
                SetGameOver(mChessGame.WinnerPlayer, mChessGame.IsDraw);
                return;
            }

            SetPlayerTurnNotif(mChessGame.CurrentPlayer);

            if (mChessGame.IsPlayerHuman(mChessGame.CurrentPlayer))
            {
                mCanPlay = true;
            }
            else
            {
                mCanPlay = true;
                mAI.StartAi(mChessGame.CurrentPlayer);
            } 
        }

        /// <summary>
        /// Snaps king and rook onto their target tiles and commits both to ChessGame. The last Play
        /// argument, which EndPlay uses as its end-turn flag, is false for the king and true for
        /// the rook. The marker is hidden here but stays parented to the king until the next
        /// selection moves it.
        /// </summary>
        private void EndPlayCastling(Piece rook, VisualPiece rookPiece, VisualTile kingTarget, VisualTile rookTarget)
        {
            Vector3 kingTargetPos = kingTarget.transform.position;
            Vector3 rookTargetPos = rookTarget.transform.position;

            mCurrentVisualPiece.transform.position = kingTargetPos;
            rookPiece.transform.position = rookTargetPos;
            RotateToDefaultCastling(rookPiece);
            mCurrentVisualPiece.SetAnimationState(VisualPieceState.Idle);
            rookPiece.SetAnimationState(VisualPieceState.Idle);

            mPieceClicked = false;
            SelectedQuad.gameObject.SetActive(false);

            mChessGame.Play(mCurrentPiece, mCurrentVisualPiece, kingTarget, false);
            mChessGame.Play(rook, rookPiece, rookTarget, true);
            SetCheckState(mChessGame.CheckState);

            if (mChessGame.IsGameOver)
            {
                SetGameOver(mChessGame.WinnerPlayer, mChessGame.IsDraw);
            }
            else
            {
                SetPlayerTurnNotif(mChessGame.CurrentPlayer);

                if (mChessGame.IsPlayerHuman(mChessGame.CurrentPlayer))
                {
                    mCanPlay = true;
                }
                else
                {
                    mCanPlay = true;
                    mAI.StartAi(mChessGame.CurrentPlayer);
                }
            }
        }

        #endregion

        #region UNITY_COROUTINES

        /// <summary>
        /// A queen teleports: effect at the start, a 1.25 s wait, effect at the target, a 0.25 s
        /// wait, then a snap. Every other piece slides from timer 0 toward 1 at PieceMoveSpeed per
        /// second. For example, a speed of 2 takes about 0.5 s. EndPlay runs at the end in both
        /// cases.
        /// </summary>
        private IEnumerator StartNormalMove()
        {
            InitPlay();
            mCurrentVisualPiece.SetAnimationState(VisualPieceState.Move);
            float timer = 0f;
            Vector3 firstPiecePos = mCurrentVisualPiece.transform.position;

            if (mCurrentVisualPiece.PType == PieceType.Queen)
            {
                TeleportParticleFx1.transform.position = firstPiecePos;
                TeleportParticleFx1.SetActive(true); 
                yield return new WaitForSeconds(1.25f);

                TeleportParticleFx2.transform.position = mTilePos;
                TeleportParticleFx2.SetActive(true);
                yield return new WaitForSeconds(0.25f);

                mCurrentVisualPiece.transform.position = mTilePos; 
            }
            else
            {
                while (timer < 1)
                {
                    mCurrentVisualPiece.transform.position = Vector3.Lerp(firstPiecePos, mTilePos, timer);
                    timer += Time.deltaTime * PieceMoveSpeed;

                    yield return new WaitForEndOfFrame();
                }
            }

            EndPlay();
        }

        /// <summary>
        /// King and rook slide in the same loop with the same timer, so they arrive together.
        /// </summary>
        private IEnumerator StartCastlingMove(Piece rook, VisualPiece rookPiece, VisualTile kingTarget, VisualTile rookTarget)
        {
            Vector3 kingTargetPos = kingTarget.transform.position;
            Vector3 rookTargetPos = rookTarget.transform.position;

            InitCastlingPlay(rookPiece, kingTargetPos, rookTargetPos);
            mCurrentVisualPiece.SetAnimationState(VisualPieceState.Move);
            rookPiece.SetAnimationState(VisualPieceState.Move);

            float timer = 0f;
            Vector3 kingPiecePos = mCurrentVisualPiece.transform.position;
            Vector3 rookPiecePos = rookPiece.transform.position;

            while (timer < 1)
            {
                mCurrentVisualPiece.transform.position = Vector3.Lerp(kingPiecePos, kingTargetPos, timer);
                rookPiece.transform.position = Vector3.Lerp(rookPiecePos, rookTargetPos, timer);
                timer += Time.deltaTime * PieceMoveSpeed;

                yield return new WaitForEndOfFrame();
            }

            EndPlayCastling(rook, rookPiece, kingTarget, rookTarget);
        }

        /// <summary>
        /// The approach stops 10 units short of the target. With a distance of 40, lerpTime is 1 -
        /// 10 / 40 = 0.75, so the piece halts 10 units away. At a distance of 10 or less, lerpTime
        /// is not positive and the attack happens in place. After the combat and die waits, the
        /// piece slides from where it stopped onto the target.
        /// </summary>
        private IEnumerator StartAttackMove(bool skipEndPlay)
        {
            InitPlay();
            mCurrentVisualPiece.SetAnimationState(VisualPieceState.Move);

            float attackDistance = 10f;
            float timer = 0f;
            float distance = Vector3.Distance(mCurrentVisualPiece.transform.position, mTilePos);
            float lerpTime = 1 - (attackDistance / distance);

            Vector3 firstPiecePos = mCurrentVisualPiece.transform.position;

            while (timer < lerpTime)
            {
                mCurrentVisualPiece.transform.position = Vector3.Lerp(firstPiecePos, mTilePos, timer);
                timer += Time.deltaTime * PieceMoveSpeed;

                yield return new WaitForEndOfFrame();
            }

            float combatTime = CombatAnimation();
            yield return new WaitForSeconds(combatTime);

            float dieTime = DieAnimation();
            // Waits 0.8 s less than the die animation time, so the final slide starts before the
            // scheduled DestroyPiece fires.
            yield return new WaitForSeconds(dieTime - 0.8f);


            mCurrentVisualPiece.SetAnimationState(VisualPieceState.Move);
            timer = 0f;
            Vector3 lastPos = mCurrentVisualPiece.transform.position;

            while (timer < 1)
            {
                mCurrentVisualPiece.transform.position = Vector3.Lerp(lastPos, mTilePos, timer);
                timer += Time.deltaTime * PieceMoveSpeed;

                yield return new WaitForEndOfFrame();
            }

            // For en passant, mTilePos still points at the captured pawn. It is reset to the real
            // tile, and a normal move finishes the turn there.
            if (!skipEndPlay)
            {
                EndPlay();
            }
            else
            {
                mTilePos = mVisualTile.transform.position;
                StartCoroutine(StartNormalMove()); 
            }
        }

        /// <summary>
        /// Used for bishop and queen captures. InitPlay has already turned the attacker toward the
        /// target, so its forward vector points at the victim. The projectile starts above and in
        /// front of the attacker and flies to a point above the victim. After the die wait, a
        /// normal move carries the attacker onto the target tile.
        /// </summary>
        private IEnumerator StartDistanceCombat()
        {
            InitPlay();
            mCurrentVisualPiece.SetAnimationState(VisualPieceState.Attack);

            if (mCurrentVisualPiece.PType == PieceType.Queen)
            {
                float t = 0f;
                Vector3 handPos = new Vector3(0, 10, 0);
                // The fireball starts 10 units up and 5 forward, waits 1.5 s, then flies at 1.2
                // lerp units per second, which takes about 0.83 s.
                Vector3 initPos = mCurrentVisualPiece.transform.position + handPos + (mCurrentVisualPiece.transform.forward * 5f);
                Vector3 targetPos = mCurrentOpponentPiece.transform.position + handPos;
                FireBallParticleFx.transform.position = initPos;
                FireBallParticleFx.SetActive(true);
                yield return new WaitForSeconds(1.5f);

                while(t < 1)
                {
                    FireBallParticleFx.transform.position = Vector3.Lerp(initPos, targetPos, t);
                    t += Time.deltaTime * 1.2f;
                    yield return new WaitForEndOfFrame();
                } 

                SfxManager.PlayExplosion();
                float dieTime = DieAnimation();
                yield return new WaitForSeconds(dieTime - 0.8f);
                FireBallParticleFx.SetActive(false);
                StartCoroutine(StartNormalMove());
            }
            else if (mCurrentVisualPiece.PType == PieceType.Bishop)
            {
                // The arrow waits 1.1 s, starts 12 units up and 4 forward, and flies at 5 lerp
                // units per second, which takes about 0.2 s. It is left at the target point.
                yield return new WaitForSeconds(1.1f);

                float t = 0f;
                Vector3 handPos = new Vector3(0, 12, 0);
                Vector3 initPos = mCurrentVisualPiece.transform.position + handPos + (mCurrentVisualPiece.transform.forward * 4f);
                Vector3 targetPos = mCurrentOpponentPiece.transform.position + handPos;

                while (t < 1)
                {
                    ArrowFx.transform.position = Vector3.Lerp(initPos, targetPos, t);
                    t += Time.deltaTime * 5f;
                    yield return new WaitForEndOfFrame();
                }

                SfxManager.PlayExplosion();
                ArrowFx.transform.position = targetPos;
                float dieTime = DieAnimation();
                yield return new WaitForSeconds(dieTime - 0.8f);
                StartCoroutine(StartNormalMove());
            }
            else
            {
                Debug.LogError("Only Bishop and Queen can make distance combat!");
            }
        }
        #endregion

        #region ANIMATION_CALLBACK

        /// <summary>
        /// Puts the attacker in its attack state and returns how long StartAttackMove waits before
        /// the victim starts dying. The time depends on the attacker type, for example 0.3 s for a
        /// rook. Types not listed get 1 s.
        /// </summary>
        private float CombatAnimation()
        {
            mCurrentVisualPiece.SetAnimationState(VisualPieceState.Attack);
            float time = 0f;

            switch (mCurrentVisualPiece.PType)
            {
                case PieceType.Pawn:
                    time = 0.7f;
                    break;
                case PieceType.Rook:
                    time = 0.3f;
                    break;
                case PieceType.Bishop:
                    time = 1f;
                    break;
                case PieceType.Knight:
                    time = 0.75f;
                    break;
                case PieceType.King:
                    time = 0.65f;
                    break;
                default:
                    time = 1f;
                    break;
            }

            return time;
        }

        /// <summary>
        /// Places the hit effect 10 units above the victim, starts its die animation, shakes the
        /// camera, and returns the die time by victim type. For example, a rook gives 4 s, so
        /// callers wait 3.2 s. The king and any unlisted type get 2 s.
        /// </summary>
        private float DieAnimation()
        {
            HitParticleFx.transform.position = mCurrentOpponentPiece.transform.position + new Vector3(0, 10, 0);
            HitParticleFx.SetActive(true);
            mCurrentOpponentPiece.SetAnimationState(VisualPieceState.Die); 
            float time = 0f;
            mMouseOrbiter.ShakeCamera(1f, 2.5f);

            switch (mCurrentOpponentPiece.PType)
            {
                case PieceType.Pawn:
                    time = 2f;
                    break;
                case PieceType.Rook:
                    time = 4f;
                    break;
                case PieceType.Knight:
                    time = 3.5f;
                    break;
                case PieceType.Bishop:
                    time = 3.8f;
                    break;
                case PieceType.Queen:
                    time = 3.4f;
                    break;
                default:
                    time = 2f;
                    break;
            }

            // Board data and visibility for the captured piece are cleared after the die
            // animation time has passed, or in EndPlay if the attacker lands sooner. Until then,
            // the Board cell still holds the opponent piece.
            Invoke("DestroyPiece", time);

            return time;
        }

        /// <summary>
        /// The null check makes a second call a no-op. This covers EndPlay running after the Invoke
        /// has already fired, and moves with no victim at all. It clears the board cell at [level,
        /// row, column] taken from the visual piece's coordinates, then hides the piece.
        /// </summary>
        private void DestroyPiece()
        {
            if (mCurrentOpponentPiece != null)
            {
                mChessGame.Board[mCurrentOpponentPiece.Level, mCurrentOpponentPiece.Row, mCurrentOpponentPiece.Column].Piece = null;
                mCurrentOpponentPiece.gameObject.SetActive(false);
                mCurrentOpponentPiece = null;
            }
        }

        #endregion
    }
}
