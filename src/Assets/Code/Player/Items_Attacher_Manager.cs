using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Player
{
    /// <summary>
    /// Puts items on one skeleton and keeps the attachment worn in each slot. The scale and the
    /// repack and cache flags are the engine's sizing and texture packing of the attachments;
    /// nothing is drawn or packed here.
    /// </summary>
    public class Items_Attacher_Manager : MonoBehaviour
    {
        private readonly Dictionary<string, string> _attachments = new Dictionary<string, string>();

        /// <summary>
        /// Each item's attachments go on over what their slots held; a null item is skipped.
        /// </summary>
        public void AttachItem(Avatar_Item[] items, float scale, bool repack, bool clearCache)
        {
            foreach (var item in items)
            {
                if (item == null)
                    continue;

                item.PutOn(_attachments);
            }
        }

        public void RemoveAllItems(bool repack, bool clearCache)
        {
            _attachments.Clear();
        }

        public void RemoveAllItemsAndRepack()
        {
            RemoveAllItems(true, false);
        }
    }
}
