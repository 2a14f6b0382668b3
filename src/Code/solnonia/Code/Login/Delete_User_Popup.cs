/*
 * A deletion confirmation popup that plays its own clip instead of Base_Popup's show sound and
 * moves the question mark in its title. Only the yes button has a callback.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using DG.Tweening;
using RTLTMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Code.solnonia.Code.Login
{
    public class Delete_User_Popup : Base_Popup
    {
        private UnityAction _yesAction;
        [SerializeField] private AudioClip _clip;
        [SerializeField] private RTLTextMeshPro _title;

        public void SetupPopup(string title, string content, UnityAction yesAction)
        {
            _yesAction = yesAction;
            _title.text = Text.ChangeQuestionMarkPosition(title);
            _message.text = content;
            Show();

            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_clip);
        }

        public void YesAction()
        {
            _yesAction?.Invoke();
            Hide();
        }

        /// <summary>
        /// This uses the same scale animation as Base_Popup.Show but without the sound, because
        /// SetupPopup plays _clip right after calling it.
        /// </summary>
        public override void Show()
        {
            transform.GetChild(0).localScale = new Vector2(.7f, .7f);
            gameObject.SetActive(true);
            transform.GetChild(0).DOScale(new Vector2(1f, 1f), .2f).SetEase(Ease.OutBack);
        }

        public void NoAction()
        {
            Hide();
        }

        /// <summary>
        /// This only starts the closing animation; the object is destroyed when Hide's shrink
        /// completes.
        /// </summary>
        public void Destroy()
        {
            Hide();
        }
    }
}
