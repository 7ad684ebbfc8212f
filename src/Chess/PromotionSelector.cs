using System;
using UnityEngine;

namespace Chess
{
    ///   The popup that asks which piece a promoted pawn becomes.
    public class PromotionSelector : MonoBehaviour
    {
        public static PromotionSelector Instance;

        public GameObject Panel;

        private Action<PieceType> onSelected;

        private void Awake()
        {
            Instance = this;
        }

        public void Open(Action<PieceType> callback)
        {
            onSelected = callback;
            Panel.SetActive(true);
        }

        //   The popup's buttons pass the chosen PieceType as an int.
        public void Select(int pieceType)
        {
            Panel.SetActive(false);
            onSelected((PieceType)pieceType);
            FindObjectOfType<ChessBoardManager>().EndPromotionSelection();
        }
    }
}
