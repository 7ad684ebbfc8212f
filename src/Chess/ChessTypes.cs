namespace Chess
{
    /// <summary>
    /// What a move array says of a square. Cant is the default value, so an unmarked square is
    /// hidden.
    /// </summary>
    public enum MoveType
    {
        Cant,
        Can,
        Take,
        CantBecauseAllyPieceIsThere,
        EnPassant,
        Castling,
        Threat,
        CantReach
    }

    public enum PieceType
    {
        Pawn,
        Rook,
        Knight,
        Bishop,
        Queen,
        King
    }

    public enum PieceColor
    {
        White,
        Black
    }

    public enum CheckState
    {
        Safe,
        Check,
        CheckMate
    }

    public enum PlayerType
    {
        HUMAN,
        AI
    }

    public enum VisualPieceState
    {
        Idle,
        Selected,
        Move,
        Attack,
        Die
    }
}
