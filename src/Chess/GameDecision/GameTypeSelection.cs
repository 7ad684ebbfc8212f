namespace Chess.GameDecision
{
    ///   What the player chose in the menu. The game scene reads it only when a choice was made,
    ///   except the ambient skybox.
    public class GameTypeSelection
    {
        public static bool DidPlayerMakeChoice;
        public static int LevelAmount = 3;
        public static bool IsPlayer1AI;
        public static bool IsPlayer2AI = true;
        public static int Player1StartLevel;
        public static int Player2StartLevel;
        public static int AIDiffLevel = (int)AI.AiDifficulty.NORMAL;
        public static int Ambient;
    }
}
