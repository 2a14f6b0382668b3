/*
 * Runs the slide-up emoji panel and sends a chosen emoji id to the server. Start makes every emoji
 * button close the panel on click and caches a two-second wait. Show opens the panel, or closes it
 * if it is already active. Hide tweens the panel down and only deactivates it once the tween
 * completes. SendAnswerToPlayers sends at most one id per two-second cooldown. OnDestroy strips
 * the button listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Assets.Code.Network;
using DG.Tweening;

namespace Code.Games.Trivia
{
    public class Emoji_Send_Manager : MonoBehaviour
    {
        // Editor
        [SerializeField] private Button[] _emojies;
        [SerializeField] private RectTransform _panel;
        [SerializeField] private GameObject _content;
        
        private bool _cooldown;
        private WaitForSeconds _wait;

        private void Start()
        {
            for (var i = 0; i < _emojies.Length; i++)
            {
                _emojies[i].onClick.AddListener(Hide);
            }

            // One WaitForSeconds is created here and reused by every cooldown.
            _wait = new WaitForSeconds(2f);
        }

        public void Show()
        {
            // An already visible panel makes Show act as a toggle and close it.
            if (_panel.gameObject.activeInHierarchy)
            {
                Hide();
                return;
            }
            
            _panel.gameObject.SetActive(true);
            _content.gameObject.SetActive(true);
            // Slides the panel to local y 0 over 0.35 seconds.
            _panel.DOLocalMoveY(0, 0.35f).SetEase(Ease.OutQuad);
        }

        public void Hide()
        {
            // Slides the panel down to local y -170 over 0.25 seconds. HidePanels runs only on
            // completion, so the slide stays visible before the objects turn off.
            DOTween.Sequence().Append(_panel.DOLocalMoveY(-170, 0.25f)).SetEase(Ease.InQuad).OnComplete(HidePanels);
        }
        
        private void HidePanels()
        {
            if (_content.activeSelf) 
            {
                _content.gameObject.SetActive(false);
            }
            
            _panel.gameObject.SetActive(false);
        }

        #region Server communication

        public void SendAnswerToPlayers(int id)
        {
            // A call made within two seconds of the last send is dropped, not queued.
            if (_cooldown) return;
            
            var data = new System.Collections.Hashtable();
            data["id"] = id;
            Comm.Get.SendExtension("msg_e", data, "ExtManager", "json");
            _cooldown = true;
            StartCoroutine(Cooldown());
        }

        private IEnumerator Cooldown()
        {
            yield return _wait;
            _cooldown = false;
        }
        
        #endregion

        private void OnDestroy()
        {
            for (var i = 0; i < _emojies.Length; i++)
            {
                // RemoveAllListeners clears every runtime listener on the button, not just Hide.
                _emojies[i].onClick.RemoveAllListeners();
            }
        }
    }
}
