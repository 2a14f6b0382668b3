/*
 * A Graphic that emits no vertices: nothing draws, but it still takes part in UI raycasts.
 */
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class EmptyGraphic : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
