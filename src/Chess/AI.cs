/*
 * Chooses and plays a move for one side of a multi-level chess board. StartAi caches both sides'
 * pieces and kings, fills possibleMoves with every destination each own piece has left after
 * MarkIllegalMoves, and then starts a coroutine. EASY picks one of those moves at random; NORMAL
 * and HARD score each one with CalculateMoveScore and keep the highest. The scoring helpers share
 * the cached piece lists and temporarily relocate a piece with SetPosition to ask the game where
 * it could go, restoring it before they return. ExecuteMove plays the chosen move through the
 * board manager as if a player clicked the piece and then its tile, moving the camera between
 * levels and waiting while F1 pause is on. Init must run before StartAi.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Chess
{
    // Artifical intelligence
    public class AI : MonoBehaviour
    {
        /// <summary>
        /// EASY plays a random collected move. NORMAL and HARD both score every move; HARD also
        /// gives no capture score when the destination is attacked, and NORMAL adds one extra small
        /// random term.
        /// </summary>
        public enum AiDifficulty
        {
            EASY,
            NORMAL,
            HARD
        }

        /// <summary>
        /// Board width and height used by the scan loops; the level count comes from
        /// ChessGame.LevelCount, and move arrays are indexed [level, row, column].
        /// </summary>
        private int columnSize = 8;
        private int rowSize = 8;
        public AiDifficulty aiDifficulty = AiDifficulty.NORMAL;

        private ChessGame mChessGame = null;
        private ChessBoardManager mBoardManager = null;
        private CameraManager mCameraManager = null;
        private PieceColor aiColor;
        private PieceColor enemyColor;
        /// <summary>
        /// Refreshed by each StartAi call, so scoring always sees the pieces of the current turn.
        /// </summary>
        private List<Piece> ourPieces = null;
        private List<Piece> enemyPieces = null;
        private KingPiece ourKing = null;
        private KingPiece enemyKing = null;
        /// <summary>
        /// Reused between turns: StartAi clears it before CollectAllPossibleMoves appends to it.
        /// </summary>
        private List<AiPossibleMove> possibleMoves = null;
        private LevelSwitcher levelSwitcher = null;

        private const bool PRINT_BEST_MOVE_SCORE = false;
        /// <summary>
        /// Toggled by F1 in Update; ExecuteMove polls it and stalls frame by frame while it is set.
        /// </summary>
        private bool bIsPaused;

        // Hand-crafted score values
        private static float CO_VALUE_FOR_ENDANGERING_THE_PIECE = 1.1f; // Play safe
        /// <summary>
        /// Coefficients multiply a piece's GetPoint value, so a move's reward or penalty scales
        /// with the worth of the piece involved.
        /// </summary>
        private static float CO_VALUE_FOR_ENDANGERING_AN_ENEMY_PIECE = 0.5f; // Threaten
        private static float CO_VALUE_FOR_ESCAPING_FROM_DANGEROUS_SOURCE = 1.2f;
        private static float CO_VALUE_FOR_CAPTURING_PIECE = 2.0f;
        private static float CO_VALUE_RANDOM_EASY = 4.0f;
        /// <summary>
        /// Upper bound of the tiny random term, small enough to break ties between equal moves
        /// without overturning a real score difference.
        /// </summary>
        private static float CO_VALUE_RANDOM_NORMAL = 0.001f;
        private static float CO_VALUE_IMMOBILIZING_KING = 1.0f;
        private static float CO_VALUE_PAWN_FORWARD_MOVEMENT = 1.0f;
        private static float SCHOLARS_MATE_PROTECTION_SCORE = 4.0f;

        /// <summary>
        /// Must be called before StartAi; it caches the game, its board manager, and the scene's
        /// camera manager and level switcher.
        /// </summary>
        public void Init(ChessGame _mChessGame, AiDifficulty aiDiff)
        {
            mChessGame = _mChessGame;
            mBoardManager = _mChessGame.BoardManager;
            mCameraManager = FindObjectOfType<CameraManager>();
            levelSwitcher = FindObjectOfType<LevelSwitcher>();

            aiDifficulty = aiDiff;
        }

        // Calculates move score for certain moves
        // printScores: To check how scores are being calculated and prints it
        private float CalculateMoveScore(AiPossibleMove possibleMove, bool printScores = false)
        {
            // Sums independent terms into one score. Capture and Scholar's Mate protection always
            // count. A safe destination then earns escape credit, and, if every other own piece is
            // safe, credit for boxing in the enemy king and for new threats, plus pawn advance
            // credit. An unsafe destination instead subtracts the moving piece's weighted value.
            // For example, a value-3 piece moving onto an attacked square loses 3 * 1.1 = 3.3.
            if (printScores)
            {
                print("Printing scores for " + possibleMove.ToString());
            }

            float score = 0.0f;

            score += CalculateCaptureScore(possibleMove);
            
            if (printScores)
            {
                print("Capture score: " + CalculateCaptureScore(possibleMove));
            }

            score += CalculateScholarsMateProtection(possibleMove);

            if (printScores)
            {
                print("Scholar's Mate protection score: " + CalculateScholarsMateProtection(possibleMove));
            }

            // Add slight randomization in normal mode
            if (aiDifficulty == AiDifficulty.NORMAL)
            {
                // Adds up to 0.001 in NORMAL only; a second random term of the same size is added
                // below for every difficulty.
                score += UnityEngine.Random.Range(0.0f, CO_VALUE_RANDOM_NORMAL);
            }

            // If the position is safe
            bool bSafe = IsPositionSafe(possibleMove.dst, possibleMove.piece);

            if (bSafe)
            {
                // Only reached when the destination is safe, so escape credit is never paid for
                // moving into danger.
                score += CalculateEscapingFromDangerousSquareScore(possibleMove);

                if (printScores)
                {
                    print("Escaping from dangerous square score: " + CalculateEscapingFromDangerousSquareScore(possibleMove));
                }

                // The friends check runs on the board as it stands, with only the moving piece
                // skipped.
                if (WillHisFriendsBeSafe(possibleMove, printScores))
                {
                    if (WillWeImmobilizeEnemyKing(possibleMove))
                    {
                        print(possibleMove.ToString() + " immobilizes enemy king");
                        // Reward scales with the enemy king's own point value.
                        float immobilizeScore = CO_VALUE_IMMOBILIZING_KING * enemyKing.GetPoint();
                        score += immobilizeScore;

                        if (printScores)
                        {
                            print("Immobilizing enemy King score: " + immobilizeScore);
                        }
                    }

                    score += CalculateThreatingEnemyPieceScore(possibleMove);

                    if (printScores)
                    {
                        print("Enemy threat score: " + CalculateThreatingEnemyPieceScore(possibleMove));
                    }
                }

                if (IsPawnMovingForward(possibleMove))
                {
                    // A pawn that changes row earns its own point value once, with a coefficient
                    // of 1.0.
                    score += possibleMove.piece.GetPoint() * CO_VALUE_PAWN_FORWARD_MOVEMENT;
                }
            }
            else
            {
                score -= CalculateAvoidingScore(possibleMove);

                if (printScores)
                {
                    print("Avoiding score: " + CalculateAvoidingScore(possibleMove));
                }
            }

            float randomScore = UnityEngine.Random.Range(0.0f, CO_VALUE_RANDOM_NORMAL);
            score += randomScore;

            if (printScores)
            {
                print("Randomized score: " + randomScore);
                print("Total: " + score.ToString("0.000") + "\n");
            }

            // In the AI2 test mode every pawn move gets +10, which outweighs most other terms, so
            // pawn moves are strongly favoured.
            if (mBoardManager.isAiTest == ChessBoardManager.IsAiTest.AI2 && possibleMove.piece.Type == PieceType.Pawn)
            {
                score += 10;             // AI2 pawn은 무조건 많이 이동
            }
            return score;
        }

        private float CalculateScholarsMateProtection(AiPossibleMove possibleMove)
        {
            // Rewards a knight landing on one fixed square, AiPosition(7, 5) on the destination's
            // own level, but only while the enemy still has a queen.
            bool bIsKnight = possibleMove.piece.Type == PieceType.Knight;
            if (bIsKnight)
            {
                if (possibleMove.dst == new AiPosition(7, 5, possibleMove.dst.level) && DoesEnemyHaveQueen())
                {
                    return SCHOLARS_MATE_PROTECTION_SCORE;
                }
            }

            return 0.0f;
        }

        // Calculates score after a threat is created
        private float CalculateCaptureScore(AiPossibleMove possibleMove)
        {
            // 반드시 take
            if (possibleMove.moveType == MoveType.EnPassant)
            {
                // En passant returns a flat 1.0 before the HARD safety check, so it is scored even
                // onto an attacked square.
                return 1.0f;
            }

            // 안전하지 않으면 take 하지 말기
            if (aiDifficulty == AiDifficulty.HARD && !WouldPieceBeSafeAtPosition(possibleMove.dst, possibleMove.piece))
            {
                // In HARD, a capture onto an attacked square scores nothing, so a piece is not
                // traded away for a cheaper one.
                return 0.0f;
            }


            // 무조건 take
            if (possibleMove.moveType == MoveType.Take)
            {
                AiPosition destAiPosition = possibleMove.dst;
                Piece p = mChessGame.GetPiece(destAiPosition);
                // Assumes a Take destination holds a piece. The reward is the captured piece's
                // value times 2.0; taking a value-5 piece yields 10.
                return p.GetPoint() * CO_VALUE_FOR_CAPTURING_PIECE;
            }
            return 0.0f;
        }

        // Calculates score after an ally piece is now free to be captured by enemy
        private float CalculateAvoidingScore(AiPossibleMove possibleMove)
        {
            // Used as a penalty: the caller subtracts this when the destination is unsafe.
            return possibleMove.piece.GetPoint() * CO_VALUE_FOR_ENDANGERING_THE_PIECE;
        }

        // Calculates score after an ally piece escapes from dangerous square
        private float CalculateEscapingFromDangerousSquareScore(AiPossibleMove possibleMove)
        {
            // Pays only when the source square is attacked and the destination is not. For
            // example, a value-3 piece that escapes earns 3 * 1.2 = 3.6.
            if (!IsPositionSafe(possibleMove.src, possibleMove.piece))
            {
                if (!WouldPieceBeSafeAtPosition(possibleMove.dst, possibleMove.piece))
                {
                    print(possibleMove.piece.ToString() + " wouldn't be safe at " + possibleMove.dst.ToString());
                    return 0.0f;
                }
                return possibleMove.piece.GetPoint() * CO_VALUE_FOR_ESCAPING_FROM_DANGEROUS_SOURCE;
            }

            return 0.0f;
        }

        // Calculates score after a move threats enemy pieces
        private float CalculateThreatingEnemyPieceScore(AiPossibleMove possibleMove)
        {
            // Change the position of the potential best move piece
            Piece movingPiece = possibleMove.piece;
            // The piece is temporarily placed on dst so its move array is generated from there,
            // then restored below.
            AiPosition savedMovingPiecePos = movingPiece.GetPosition();
            movingPiece.SetPosition(possibleMove.dst);

            // Find the new How can move array for the piece
            MoveType[,,] newMoveTypeArray = movingPiece.Color == PieceColor.White ?
                movingPiece.WhereCanMoveWhite(mChessGame) :
                movingPiece.WhereCanMoveBlack(mChessGame);

            float threatScore = 0.0f;
            for (int i = 0; i < enemyPieces.Count; i++)
            {
                Piece enemyPiece = enemyPieces[i];
                AiPosition enemyPos = enemyPiece.GetPosition();

                // Look for if the moving piece can threat the enemy pieces
                MoveType result = newMoveTypeArray[enemyPos.level, enemyPos.row, enemyPos.column];

                if (result == MoveType.Take)
                {
                    // Each enemy piece the moved piece could take adds its value; an en passant
                    // target adds a flat 1.
                    threatScore += enemyPiece.GetPoint();
                }
                else if (result == MoveType.EnPassant)
                {
                    threatScore++;
                }
            }
            // Set back the position to the original one
            movingPiece.SetPosition(savedMovingPiecePos);

            // Scaling by a random 0.8 to 1.0 makes equal threats rank differently between turns.
            // For example, threats worth 5 + 3 = 8 give 8 * 0.5 * 0.8 to 1.0, which is 3.2 to 4.0.
            float randomScorePercentage = UnityEngine.Random.Range(0.8f, 1.0f);

            return threatScore * CO_VALUE_FOR_ENDANGERING_AN_ENEMY_PIECE * randomScorePercentage;
        }

        // Checks if given camera level # is currently run
        private bool IsCameraAtDestinationLevel(int destinationLevel)
        {
            // Compares against the level the CameraManager last focused, which ExecuteMove uses to
            // decide whether a second camera move and wait are needed.
            return (mCameraManager.GetCurrentLevel() == destinationLevel);
        }

        // Checks if a pawn was moved its vertical position
        private bool IsPawnMovingForward(AiPossibleMove possibleMove)
        {
            // Any row change by a pawn counts; the column is ignored, so a diagonal capture also
            // qualifies.
            if (possibleMove.piece.Type == PieceType.Pawn)
            {
                // If a white pawn moved forward
                // or if a black pawn moved forward
                if (possibleMove.src.row != possibleMove.dst.row)
                {
                    return true;
                }
            }
            return false;
        }

        // Checks if the enemy has a queen
        private bool DoesEnemyHaveQueen()
        {
            for (int i = 0; i < enemyPieces.Count; i++)
            {
                if (enemyPieces[i].Type == PieceType.Queen)
                {
                    return true;
                }
            }
            return false;
        }

        // Checks if other pieces will still be safe if given move being played
        private bool WillHisFriendsBeSafe(AiPossibleMove possibleMove, bool printLog = false)
        {
            // Returns false as soon as any other own piece is found attacked, so a single exposed
            // piece blocks the king and threat bonuses.
            for (int i = 0; i < ourPieces.Count; i++)
            {
                // Check other than the moving piece safety
                Piece myPiece = ourPieces[i];
                if (possibleMove.piece == myPiece) continue;

                // If the other pieces weren't safe already
                if (!IsPositionSafe(myPiece.GetPosition(), myPiece))
                {
                    if (printLog)
                    {
                        print(myPiece.ToString() + " is in danger at " + myPiece.GetPosition().ToString());
                    }
                    return false;
                }
            }
            return true;
        }

        // Checks if enemy king would be illegal to move given move being played
        private bool WillWeImmobilizeEnemyKing(AiPossibleMove move)
        {
            // Temporarily moves the piece to the destination so its reach is computed from there;
            // both exit paths restore it.
            Piece movingPiece = move.piece;
            AiPosition savedMovingPiecePos = movingPiece.GetPosition();
            movingPiece.SetPosition(move.dst);

            MoveType[,,] myNewMoveTypeArray = movingPiece.WhereCanMove(mChessGame);
            MoveType[,,] enemyKingTypeArray = enemyKing.WhereCanMove(mChessGame);
            // Removes king moves that the game considers illegal, so only squares the king could
            // really go to are tested.
            mChessGame.MarkIllegalMoves(enemyKing, enemyKingTypeArray);

            for (int level = 0; level < ChessGame.LevelCount; level++)
            {
                for (int row = 0; row < rowSize; row++)
                {
                    for (int column = 0; column < columnSize; column++)
                    {
                        // save a tile that the enemy king can move
                        if (enemyKingTypeArray[level, row, column] == MoveType.Can)
                        {
                            MoveType ourMoveResult = myNewMoveTypeArray[level, row, column];
                            // Each square the king can still reach must be covered by the moved
                            // piece's Can or Take. If the king has no such squares at all, the
                            // loop finds nothing and the method returns true.
                            if (ourMoveResult == MoveType.Can || ourMoveResult == MoveType.Take)
                            {
                                continue;
                            }
                            else
                            {
                                // restore my cpu original position
                                movingPiece.SetPosition(savedMovingPiecePos);
                                return false;
                            }
                        }
                    }
                }
            }

            print("WE IMMOBILIZED ENEMY KING!");

            movingPiece.SetPosition(savedMovingPiecePos);

            return true;
        }

        // Checks if the given position would be safe for our piece
        private bool WouldPieceBeSafeAtPosition(AiPosition pos, Piece ourPiece)
        {
            // Moving the piece first makes move generation see the board with it on pos rather
            // than on its current square; the original position is put back before returning.
            AiPosition originalPos = ourPiece.GetPosition();
            ourPiece.SetPosition(pos);
            bool result = IsPositionSafe(pos, ourPiece);
            ourPiece.SetPosition(originalPos);
            return result;
        }

        // Checks if given position is safe from enemy pieces
        private bool IsPositionSafe(AiPosition pos, Piece ourPiece)
        {
            for (int i = 0; i < enemyPieces.Count; ++i)
            {
                Piece enemyPiece = enemyPieces[i];
                // Enemy pawns are handled by their own capture test, because the squares a pawn
                // moves to differ from the squares it attacks.
                if (enemyPiece.Type == PieceType.Pawn)
                {
                    PawnPiece pawnPiece = (PawnPiece)enemyPiece;
                    if (pawnPiece.CouldPawnCaptureEnemyIfEnemyWasThere(pos))
                    {     
                        return false;
                    }        
                }
                else
                {
                    MoveType[,,] moveTypeArray = enemyPiece.WhereCanMove(mChessGame);
                    MoveType result = moveTypeArray[pos.level, pos.row, pos.column];

                    // Got executed when an enemy could take the position at this level
                    if (result == MoveType.Can || result == MoveType.CantBecauseAllyPieceIsThere || result == MoveType.Take)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // Collects all possible move that CPU can play
        private void CollectAllPossibleMoves()
        {
            // Appends to possibleMoves without clearing it, so StartAi must clear or create the
            // list first.
            for (int i = 0; i < ourPieces.Count; i++)
            {
                // Save the original position
                AiPosition originalPos = new AiPosition();
                // The same originalPos is shared as the source of every move collected for this
                // piece.
                originalPos.SetAsPiecePosition(ourPieces[i]);

                MoveType[,,] result;
                if (aiColor == PieceColor.Black)
                {
                    result = ourPieces[i].WhereCanMoveBlack(mChessGame);
                    // The game marks illegal entries in the result array before the scan below
                    // reads it.
                    mChessGame.MarkIllegalMoves(ourPieces[i], result);
                }
                else
                {
                    result = ourPieces[i].WhereCanMoveWhite(mChessGame);
                    mChessGame.MarkIllegalMoves(ourPieces[i], result);
                }
                
                for (int row = 0; row < this.rowSize; row++)
                {
                    for (int column = 0; column < this.columnSize; column++)
                    {
                        for (int level = 0; level < ChessGame.LevelCount; level++)
                        {
                            MoveType moveType = result[level, row, column];

                            // Got executed when a piece CAN move or TAKE the position
                            if (moveType == MoveType.Can ||
                                moveType == MoveType.Castling ||
                                moveType == MoveType.Take ||
                                moveType == MoveType.EnPassant)
                            {
                                // Save destination position
                                AiPosition dstPos = new AiPosition();
                                dstPos.Set(column, row, level);

                                // Create new move
                                AiPossibleMove p = new AiPossibleMove(ourPieces[i], originalPos, dstPos, moveType);
                                possibleMoves.Add(p);
                            }
                        }
                    }
                }
            }
        }

        // EASY 난이도에서 사용
        private System.Collections.IEnumerator PlayRandomMove()
        {
            // Get a random move
            int randomMoveID = UnityEngine.Random.Range(0, possibleMoves.Count);

            yield return ExecuteMove(possibleMoves[randomMoveID]);
        }

        // Moves camera to the given destination level
        private void MoveCameraToDestinationLevel(int level)
        {
            levelSwitcher.LevelChangeClicked(level);
        }

        /// <summary>
        /// Plays a move by feeding the board manager the same two clicks a player would make: the
        /// piece, and then the destination tile. Pause is checked before each step, and one-second
        /// waits let the selection and camera moves be seen.
        /// </summary>
        private System.Collections.IEnumerator ExecuteMove(AiPossibleMove move)
        {
            yield return new WaitForSeconds(0.01f);
            while(bIsPaused){
                yield return null;
            }

            if (move.piece.Type == PieceType.Pawn)
            {
                print("Pawn score: " + move.piece.GetPoint());
            }

            // Play the selected move
            VisualPiece visualPiece = mBoardManager.GetVisualPieceAtPosition(move.src);

            if (visualPiece == null)
            {
                print("No visual piece could be found! At " + move.src.ToString());
            }

            // This is to actually see the rotation and camera moves between destination levels
            MoveCameraToDestinationLevel(move.src.level);
            VisualTile dstVisualTile = mBoardManager.GetVisualTile(move.dst.column, move.dst.row, move.dst.level);

            mBoardManager.InformPieceClicked(visualPiece);

            while(bIsPaused){
                yield return null;
            }

            yield return new WaitForSeconds(1.0f);
            bool bWasCameraAtDestinationLevel = IsCameraAtDestinationLevel(move.dst.level);

            // Wait for 1 sec only when camera needs to update
            if (!bWasCameraAtDestinationLevel)
            {
                MoveCameraToDestinationLevel(move.dst.level);
                yield return new WaitForSeconds(1.0f);
            }
            mBoardManager.InformTileClicked(dstVisualTile);
        }

        // NORMAL, HARD 난이도에서 사용
        private System.Collections.IEnumerator PlayCalculatedMove()
        {
            int i;

            // Starting at Single.MinValue means the first finite score replaces it. Because the
            // comparison is strict, the earliest of equally scored moves is kept.
            float currentMaximumMoveScore = Single.MinValue;
            AiPossibleMove currentBestMove = possibleMoves[0];

            for (i = 0; i < possibleMoves.Count; ++i)
            {
                float currentMoveScore = CalculateMoveScore(possibleMoves[i]);

                if (currentMoveScore > currentMaximumMoveScore)
                {
                    currentBestMove = possibleMoves[i];
                    currentMaximumMoveScore = currentMoveScore;
                }

                // Yields on i = 0, 5, 10 and so on, spreading the scoring over several frames.
                // WaitForSecondsRealtime is not affected by Time.timeScale.
                if (i % 5 == 0)
                {
                    yield return new WaitForSecondsRealtime(0.001f);
                }
            }

            yield return ExecuteMove(currentBestMove);
        }

        /// <summary>
        /// Runs one AI turn for the given colour: it refreshes the piece lists and kings, rebuilds
        /// the move list, and starts the coroutine that matches the difficulty.
        /// </summary>
        public void StartAi(PieceColor _pColor)
        {
            aiColor = _pColor;
            enemyColor = mChessGame.GetEnemyColor(aiColor);

            print("AI starts to execute for " + aiColor.ToString());

            ourPieces = mChessGame.FindAllPieces(aiColor);
            enemyPieces = mChessGame.FindAllPieces(enemyColor);

            // Looking for ally and enemy king for future use
            int i;
            // Takes the first king found on each side; if none is found, the field keeps whatever
            // value it held before.
            for (i = 0; i < enemyPieces.Count; ++i)
            {
                if (enemyPieces[i].Type == PieceType.King)
                {
                    enemyKing = enemyPieces[i] as KingPiece;
                    break;
                }
            }

            for (i = 0; i < ourPieces.Count; ++i)
            {
                if (ourPieces[i].Type == PieceType.King)
                {
                    ourKing = ourPieces[i] as KingPiece;
                    break;
                }
            }

            // List of all possible move that AI can make
            if (possibleMoves != null)
            {
                possibleMoves.Clear();
            }
            else
            {
                possibleMoves = new List<AiPossibleMove>();
            }

            // Collect all possible move
            CollectAllPossibleMoves();

            // Execute a different AI move depending on the selected difficulty
            if (aiDifficulty == AiDifficulty.EASY)
            {
                // Coroutines are started by name, so these strings must match the method names
                // exactly.
                StartCoroutine("PlayRandomMove");
            }
            else if (aiDifficulty == AiDifficulty.NORMAL || aiDifficulty == AiDifficulty.HARD)
            {
                StartCoroutine("PlayCalculatedMove");
            }
        }

        /// <summary>
        /// F1 toggles the pause flag that ExecuteMove waits on.
        /// </summary>
        public void Update(){
            if (Input.GetKeyDown(KeyCode.F1))
            {
                bIsPaused = !bIsPaused;
                print(bIsPaused ? "Paused AI" : "Resuming AI");
            }
        }
    }
    /// <summary>
    /// Holds one candidate move: the piece, its source and destination, and the move type from the
    /// game's move array. The move type decides how CalculateCaptureScore treats it.
    /// </summary>
    public class AiPossibleMove
    {
        public AiPosition src;
        public AiPosition dst;
        public Piece piece;
        public MoveType moveType = MoveType.Can;

        public AiPossibleMove(Piece _piece, AiPosition _src, AiPosition _dst, MoveType _moveType)
        {
            piece = _piece;
            src = _src;
            dst = _dst;
            moveType = _moveType;
        }

        public override string ToString()
        {
            return piece.ToString() + " Src: " + src.ToString() + " Dst: " + dst.ToString() + " " + moveType.ToString();
        }
    }
}
