namespace Chess
{
    /// <summary>
    /// One square of the logical board.
    /// </summary>
    public class Tile
    {
        public Piece Piece { get; set; }

        public bool HasPiece
        {
            get { return Piece != null; }
        }
    }
}
