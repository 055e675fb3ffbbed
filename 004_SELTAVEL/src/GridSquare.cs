/*
 * A coloured overlay square that covers a grid area, sized in tiles and tinted green or red. The
 * static Do_AnimateSquares drives a shared pulse by setting the same opacity on every tracked
 * square.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class GridSquare : TrackInstances<GridSquare>
    {
        const float colorOpacityA = 0.1f;
        const float colorOpacityB = 0.2f;

        [SerializeField] Renderer renderer;
        [SerializeField] Transform scaleTransform;
        [SerializeField] Transform positionTransform;
        readonly Color greenColor = new Color(0, 1f, 0);
        readonly Color redColor = new Color(1f, 0, 0);

        SquareState state;
        Color color;

        public static void Do_AnimateSquares(float lerpValue)
        {
            // Opacity moves between 0.1 and 0.2, so a lerpValue of 0.5 gives 0.15.
            float opacity = Mathf.Lerp(colorOpacityA, colorOpacityB, lerpValue);
            foreach(var square in _instanceList)
            {
                square.Do_SetOpacity(opacity);
            }
        }

        public void Do_SetGridArea(GridArea gridArea)
        {
            Do_SetPosition(gridArea.gridPosition);
            Do_SetSize(gridArea.areaSize);
        }

        public void Do_SetPosition(Vector2Int position)
        {
            positionTransform.localPosition = new Vector3(position.x * GridManager.tileSize, positionTransform.localPosition.y, position.y * GridManager.tileSize);
        }

        public void Do_SetSize(Vector2Int size)
        {
            scaleTransform.localScale = new Vector3(size.x, 1, size.y);
            // Texture tiling follows the tile count. A 2 by 3 area gets scale (2,1,3) and repeats
            // the texture 2 by 3 times.
            renderer.material.mainTextureScale = size;
        }

        public void Do_SetState(SquareState state)
        {
            // A repeated call with the same state does nothing. A first call with NONE also
            // returns early because NONE is the field's default.
            if (this.state == state) return;
            this.state = state;

            // The new colours have full alpha, so the current pulse opacity is saved here and
            // applied again after the swap.
            float currentOpacity = color.a;

            switch (state)
            {
                case SquareState.NONE:
                    renderer.enabled = false;
                    break;
                case SquareState.Green:
                    renderer.enabled = true;
                    color = greenColor;
                    break;
                case SquareState.Red:
                    renderer.enabled = true;
                    color = redColor;
                    break;
            }
            Do_SetOpacity(currentOpacity);
        }

        public void Do_SetOpacity(float opacity)
        {
            color.a = opacity;
            renderer.material.color = color;
        }
        
        public enum SquareState
        {
            NONE,
            Green,
            Red
        }
    }
}
