/*
 * Adds a show/hide toggle to a password field on top of Input_Status_View_Base. ChangeVisibility
 * flips the field between plain and masked text. It also swaps the status icon between two
 * Addressables eye sprites, each loaded on first use and cached in a field.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace Code.solnonia.Code.Login
{
    public class Input_Status_Password_View : Input_Status_View_Base
    {
        /// <summary>
        /// True while the text is shown in plain form. The closed-eye icon is displayed then, and
        /// the open-eye icon while the text is masked.
        /// </summary>
        private bool _eyeOpen = false;
        [SerializeField] private AssetReferenceSprite _eyeCloseSprite;
        [SerializeField] private AssetReferenceSprite _eyeOpenSprite;
        private Sprite _closed;
        private Sprite _opened;

        /// <summary>
        /// Unlike the base version, entering the selected state shows the eye icon instead of
        /// shrinking the status icon away.
        /// </summary>
        public override void InputNormal()
        {
            if (_type == Input_Status_Type.Selected)
                return;

            SetStatus();

            _type = Input_Status_Type.Selected;
            _stroke.color = Colors.HexToColor("2A95FF");
        }

        void SetStatus()
        {
            _status.transform.localScale = Vector3.zero;

            if (_eyeOpen)
            {
                // IsValid is true once the reference has been loaded, so later toggles reuse the
                // cached sprite instead of loading the reference again.
                if (_eyeCloseSprite.IsValid())
                {
                    ChangeStatus(_closed);
                }
                else
                {
                    _eyeCloseSprite.LoadAssetAsync<Sprite>().Completed += (handle) => ClosedLoaded(handle.Result);
                }

                return;
            }

            if (_eyeOpenSprite.IsValid())
            {
                ChangeStatus(_opened);
            }
            else
            {
                _eyeOpenSprite.LoadAssetAsync<Sprite>().Completed += (handle) => OpenLoaded(handle.Result);
            }
        }

        private void OpenLoaded(Sprite handleResult)
        {
            _opened = handleResult;
            ChangeStatus(_opened);
        }

        private void ClosedLoaded(Sprite handleResult)
        {
            _closed = handleResult;
            ChangeStatus(_closed);
        }

        void ChangeStatus(Sprite sprite)
        {
            _status.sprite = sprite;
            _status.SetNativeSize();

            _status.transform.DOScale(1f, 0.3f).SetEase(Ease.InCubic);
        }

        public void ResetPassword()
        {
            _status.transform.localScale = Vector3.zero;

            // This icon is loaded by path on every reset, separately from the cached eye
            // references.
            Addressables.LoadAssetAsync<Sprite>(PATH + "eye_close.png").Completed += (handle) =>
            {
                _status.sprite = handle.Result;
                _status.SetNativeSize();

                _status.transform.DOScale(1f, 0.3f).SetEase(Ease.InCubic);
            };

            _input.contentType = TMPro.TMP_InputField.ContentType.Password;

            _type = Input_Status_Type.Unselected;
            _stroke.color = Colors.HexToColor("CDD0DF");
        }

        public void ChangeVisibility()
        {
            // Toggling is ignored while the field shows the error or success icon.
            if (_type != Input_Status_Type.Selected && _type != Input_Status_Type.Unselected)
                return;

            _eyeOpen = !_eyeOpen;
            _input.contentType = _eyeOpen ? TMPro.TMP_InputField.ContentType.Standard : TMPro.TMP_InputField.ContentType.Password;
            // ForceLabelUpdate redraws the existing text so the new content type takes effect
            // immediately.
            _input.ForceLabelUpdate();
            SetStatus();
        }
    }
}
