using UnityEngine;

namespace Chess
{
    ///   Manages the visual representation of a piece.
    public class VisualPiece : MonoBehaviour
    {
        //   The square the piece stands on
        public int Column;
        public int Row;
        public int Level;

        public PieceType PType;
        public PieceColor PColor;

        //   A reference to the Chess Board Manager.
        private ChessBoardManager CBM;

        //   A reference to the piece's animator.
        private Animator animator;

        //   Tells the ChessBoardManager that the piece's been clicked on.
        private void OnMouseDown()
        {
            CBM.InformPieceClicked(this);
        }

        //   Puts the piece on its colour's start level and onto its tile there.
        public void Init(int whiteStartLevel, int blackStartLevel)
        {
            CBM = GameObject.FindGameObjectWithTag("Board").GetComponent<ChessBoardManager>();
            animator = GetComponent<Animator>();
            Level = PColor == PieceColor.White ? whiteStartLevel : blackStartLevel;
            transform.position = CBM.GetVisualTile(Column, Row, Level).transform.position;
        }

        //   Sets the logical square only; the transform is moved by the board manager.
        public void Move(int column, int row, int level)
        {
            Column = column;
            Row = row;
            Level = level;
        }

        //   Passes the state to the animator's "State" parameter.
        public void SetAnimationState(VisualPieceState state)
        {
            animator.SetInteger("State", (int)state);
        }
    }
}
