using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Player
{
    /// <summary>
    /// The component on an item prefab ("Assets/Prefabs/UI/Items/" + item id + ".prefab", and the
    /// prize and timeline previews): the attachments that the item puts on a skeleton, by slot.
    /// Whoever dresses with it copies them, since callers release the prefab right after.
    /// </summary>
    public class Avatar_Item : MonoBehaviour
    {
        [SerializeField] private Item_Attachment[] _attachments = new Item_Attachment[0];

        public IReadOnlyList<Item_Attachment> Attachments => _attachments;

        [Serializable]
        public class Item_Attachment
        {
            public string Slot;
            public string Attachment;
        }
    }
}
