using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Games.Trivia
{
    /// <summary>
    /// One emoji or game animation in a DLC list. A click sends it to the other players when the
    /// player owns it, else shows the locked-media message. It is sent by its number (an emoji's
    /// 1 to 20, as the display reads it) and owned as its inventory item (emojis 38001 to 38012).
    /// </summary>
    public class DLC_Content : MonoBehaviour
    {
        [SerializeField] private int _id;
        [SerializeField] private int _itemId;
        [SerializeField] private Button _button;
        [SerializeField] private GameObject _lock;

        private DLC_Content_Handler _handler;
        private bool _available;

        public bool IsAvailable(IEnumerable<int> ownedIds, DLC_Content_Handler handler)
        {
            _handler = handler;
            _available = ownedIds != null && ownedIds.Contains(_itemId);
            _lock.SetActive(!_available);
            _button.onClick.AddListener(Click);
            return _available;
        }

        private void Click()
        {
            if (_available)
            {
                _handler.SendMediaToPlayers(_id);
            }
            else
            {
                _handler.ShowLockedMediaMessage();
            }
        }
    }
}
