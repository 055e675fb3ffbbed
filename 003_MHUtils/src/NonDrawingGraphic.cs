/*
 * A UI Graphic with an always-empty mesh: it can still be a raycast target, but nothing is
 * rendered or rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MHUtils
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class NonDrawingGraphic : Graphic
    {
        public override void SetMaterialDirty() { }
        public override void SetVerticesDirty() { }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
