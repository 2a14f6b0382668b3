/*
 * A ScrollRect whose drag handlers are empty, so pointer drags never move its content.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class Dragless_ScrollView : ScrollRect
    {
        public override void OnBeginDrag(PointerEventData eventData) { }

        public override void OnDrag(PointerEventData eventData) { }

        public override void OnEndDrag(PointerEventData eventData) { }
    }
}
