using UnityEngine;
using UnityEngine.UI;

namespace Chess
{
    ///   Shows whose turn it is, the check state and the end of the game.
    public class UIController : MonoBehaviour
    {
        public Text CurrentPlayerText;
        public Text CheckText;
        public Text GameOverText;
        public GameObject GameOverPanel;

        public void SetCurrentPlayer(PieceColor color)
        {
            CurrentPlayerText.text = color + "'s turn";
        }

        //   Empty while the king is safe.
        public void SetCheckText(CheckState state)
        {
            CheckText.text = state == CheckState.Safe ? "" : state + "!";
        }

        public void SetGameOver(PieceColor winner, bool isDraw)
        {
            GameOverPanel.SetActive(true);
            GameOverText.text = isDraw ? "Draw" : winner + " wins";
        }
    }
}
