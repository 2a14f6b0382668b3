using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Games.Trivia
{
    /// <summary>
    /// One emoji or game animation in a DLC list. A click sends it to the other players when the
    /// player owns it, else shows the locked-media message.
    /// </summary>
    public class DLC_Content : MonoBehaviour
    {
        [SerializeField] private int _id;
        [SerializeField] private Button _button;
        [SerializeField] private GameObject _lock;

        private DLC_Content_Handler _handler;
        private bool _available;

        public bool IsAvailable(IEnumerable<int> ownedIds, DLC_Content_Handler handler)
        {
            _handler = handler;
            _available = ownedIds != null && ownedIds.Contains(_id);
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
