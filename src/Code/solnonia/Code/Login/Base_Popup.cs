/*
 * Opens a popup by growing its first child from 0.7 to full scale with an overshoot while a sound
 * plays. It closes the popup by shrinking that child back and then destroying the whole popup
 * object.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using DG.Tweening;
using RTLTMPro;
using UnityEngine;

namespace Code.solnonia.Code.Login
{
    public class Base_Popup : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] protected RTLTextMeshPro _message;

        [SerializeField] protected AudioClip _showSound;

        public void SetupPopup(string message = null)
        {
            // A null message leaves the label's existing text in place.
            if (message != null) _message.text = message;
            Show();
        }

        public virtual void Show()
        {
            transform.GetChild(0).localScale = new Vector2(.7f, .7f);
            gameObject.SetActive(true);
            transform.GetChild(0).DOScale(new Vector2(1f, 1f), .2f).SetEase(Ease.OutBack);
            if (_showSound == null)
                Mono_Singleton<Sound_Manager>.Instance.PlayWooshInSound();
            else
                Mono_Singleton<Sound_Manager>.Instance.PlaySound(_showSound);
        }

        public virtual void Hide()
        {
            // Destroy runs when the 0.2 second shrink completes, so an instance cannot be shown
            // again after Hide.
            transform.GetChild(0).DOScale(new Vector2(.7f, .7f), .2f).SetEase(Ease.InBack).OnComplete(() => Destroy(gameObject));
            Mono_Singleton<Sound_Manager>.Instance.PlayWooshOutSound();
        }
    }
}
