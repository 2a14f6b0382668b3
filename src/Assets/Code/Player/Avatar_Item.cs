using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Player
{
    /// <summary>
    /// The component on an item prefab ("Assets/Prefabs/UI/Items/" + item id + ".prefab", and the
    /// prize and timeline previews): the attachments that the item puts on a skeleton, by slot.
    /// Whoever dresses with it copies them (PutOn), since callers release the prefab right after.
    /// </summary>
    public class Avatar_Item : MonoBehaviour
    {
        [SerializeField] private Item_Attachment[] _attachments = new Item_Attachment[0];

        /// <summary>
        /// Puts this item's attachments into a wearer's slot-to-attachment map, over what those
        /// slots held; other slots keep theirs.
        /// </summary>
        public void PutOn(IDictionary<string, string> worn)
        {
            foreach (Item_Attachment part in _attachments)
            {
                worn[part.Slot] = part.Attachment;
            }
        }

        [Serializable]
        public class Item_Attachment
        {
            public string Slot;
            public string Attachment;
        }
    }
}
