using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Player
{
    /// <summary>
    /// Dresses a skeleton in items: the milestone and prize previews, and the profile's skin
    /// picker. Keeps the attachment worn in each slot.
    /// </summary>
    public class Items_Dresser : MonoBehaviour
    {
        /// <summary>
        /// Slot name to the attachment worn there.
        /// </summary>
        private readonly Dictionary<string, string> _attachments = new Dictionary<string, string>();

        /// <summary>
        /// Puts the item's attachments on over what their slots held; other slots keep theirs. A
        /// null item (a prefab without Avatar_Item) changes nothing. repack and clearCache are the
        /// engine's texture packing of the worn attachments; nothing is packed here.
        /// </summary>
        public void Dress(Avatar_Item item, bool repack = false, bool clearCache = false)
        {
            if (item == null)
                return;

            item.PutOn(_attachments);
        }

        /// <summary>
        /// Takes every item off, then dresses in this one alone.
        /// </summary>
        public void ClearAndDress(Avatar_Item item, bool repack, bool clearCache)
        {
            _attachments.Clear();
            Dress(item, repack, clearCache);
        }
    }
}
