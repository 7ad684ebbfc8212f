using UnityEngine;

namespace Chess
{
    ///   Manages the virtual representation of a tile.
    public class VisualTile : MonoBehaviour
    {
        //   The column that the tile resides in
        public int Column;

        //   The row that the tile resides in
        public int Row;

        //   The level that the tile resides in
        public int Level;

        //   A reference to the Chess Board Manager.
        private ChessBoardManager CBM;

        //   The tile's move type.
        public MoveType CurrentMoveType;
        
        //   A reference to the tile's material.
        private Material material;

        //   A reference to the tile's collider.
        private Collider tileCollider;

        //   The color of the tile when it can be moved to.
        private Color canMoveColor = new Color(21f / 255f, 208f / 255f, 61f / 255f, 150f / 255f);

        //   The color of the tile when it can't be moved to.
        private Color cantMoveColor = new Color(0, 0, 0, 0);

        //   The color of the tile when it can be taken out.
        private Color takeMoveColor = new Color(240f / 255f, 240f / 255f, 61f / 255f, 150f / 255f);

        //   The color of the tile when it's a direct threat to the King of the opposing team.
        private Color threatMoveColor = new Color(208f / 255f, 21f / 255f, 56f / 255f, 150f / 255f);

        //   The color of the tile when it can castle.
        private Color castlingColor = new Color(20f / 255f, 100f / 255f, 225f / 255f, 150f / 255f);

        //   Tells the ChessBoardManager that the tile's been
        //   clicked on.
        private void OnMouseDown()
        {
            CBM.InformTileClicked(this);
        }

        //   Enables/disables the tile's visibility.
        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        //   Initializes the tile.
        public void Init()
        {
            // Init must run before any click or SetTileType call. It needs an object tagged
            // "Board" that holds a ChessBoardManager.
            CBM = GameObject.FindGameObjectWithTag("Board").GetComponent<ChessBoardManager>();
            // Renderer.material gives this renderer its own material instance, so recolouring one
            // tile leaves the others unchanged.
            material = GetComponent<Renderer>().material;
            tileCollider = GetComponent<Collider>();
        }

        //   Determines the tile's material and move type
        //   from a given moveType.
        public void SetTileType(MoveType moveType)
        {
            // A move type not matched below is still recorded, but the tile's visibility, collider
            // and colour stay as they were.
            CurrentMoveType = moveType;
            if (moveType == MoveType.Can)
            {
                gameObject.SetActive(true);
                tileCollider.enabled = true;
                // Alpha 150/255 is about 0.59, so the highlight is semi-transparent.
                material.color = canMoveColor;
            }
            else if (moveType == MoveType.Cant || moveType == MoveType.CantBecauseAllyPieceIsThere)
            {
                gameObject.SetActive(false);
                // The collider stays off even if SetActive(true) shows the tile again later.
                tileCollider.enabled = false;
                material.color = cantMoveColor;
            }
            else if (moveType == MoveType.Take || moveType == MoveType.EnPassant)
            {
                gameObject.SetActive(true);
                tileCollider.enabled = true;
                material.color = takeMoveColor;
            }
            else if (moveType == MoveType.Threat)
            {
                gameObject.SetActive(true);
                // Threat tiles are shown but get no collider, so OnMouseDown never fires on them
                // and they cannot be chosen as a move.
                tileCollider.enabled = false;
                material.color = threatMoveColor;
            }
            else if (moveType == MoveType.Castling)
            {
                gameObject.SetActive(true);
                tileCollider.enabled = true;
                material.color = castlingColor;
            }

        }
    }
}
