/*
 * Tracks the visual state of a login input field (unselected, selected, error or success) through
 * its stroke colour and a status icon loaded from Addressables and scaled in with DOTween. Error
 * and success are sticky: InputUnselected, which also runs on every enable, leaves them alone.
 * Only InputNormal or InputReset clear them.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace Code.solnonia.Code.Login
{
    [RequireComponent(typeof(Animator))]
    public class Input_Status_View_Base : MonoBehaviour
    {
        [SerializeField] protected Animator _animator;
        protected Input_Status_Type _type;
        [SerializeField] protected TMP_InputField _input;
        [SerializeField] protected Image _stroke;
        [SerializeField] protected Image _status;

        /// <summary>
        /// Folder prefix for the status icons; file names such as alert.png are appended to it.
        /// </summary>
        protected const string PATH = "Assets/Textures/NY/Addressables/Login Register/";

        public virtual void Awake()
        {
            _type = Input_Status_Type.Unselected;
        }

        void OnEnable()
        {
            InputUnselected();
        }

        /// <summary>
        /// All instances in the scene are searched on each call, so opening one field unselects
        /// every other field before this one turns selected.
        /// </summary>
        public void InputOpened()
        {
            //each input holder knows his own input field so when you click on another input holder
            //the current opened input needs to change to normal state
            Input_Status_View_Base[] inputs = FindObjectsOfType<Input_Status_View_Base>();
            foreach (var item in inputs)
            {
                if (item != this)
                    item.InputUnselected();
            }
            InputNormal();
        }

        public virtual void InputSelected()
        {
            if (_type != Input_Status_Type.Selected)
                InputNormal();
        }

        public void InputError()
        {
            // The state and stroke change at once, while the icon appears only when the
            // asynchronous load completes.
            Addressables.LoadAssetAsync<Sprite>(PATH + "alert.png").Completed += (handle) =>
            {
                _status.sprite = handle.Result;
                _status.SetNativeSize();

                _status.transform.DOScale(1f, 0.3f).SetEase(Ease.InCubic);
            };

            _type = Input_Status_Type.Failure;
            _stroke.color = Colors.HexToColor("F67675");
        }

        public void InputSuccess()
        {
            try
            {
                Addressables.LoadAssetAsync<Sprite>(PATH + "v.png").Completed += (handle) =>
                {
                    // The image may be destroyed before the load finishes, so the callback stops
                    // instead of touching it.
                    if (_status == null)
                        return;

                    _status.sprite = handle.Result;
                    _status.SetNativeSize();

                    _status.transform.DOScale(1f, 0.3f).SetEase(Ease.InCubic);
                };

                _type = Input_Status_Type.Success;
                _stroke.color = Colors.HexToColor("8DD95B");
            }
            catch (System.Exception)
            {

                throw;
            }
        }

        public virtual void InputNormal()
        {
            // Shrinking the icon hides any error or success mark once the field is selected again.
            _status.transform.DOScale(0f, 0.3f).SetEase(Ease.OutCubic);
            _type = Input_Status_Type.Selected;
            _stroke.color = Colors.HexToColor("2A95FF");
        }

        public virtual void InputUnselected()
        {
            // Error and success survive both losing focus and re-enabling.
            if (_type == Input_Status_Type.Failure || _type == Input_Status_Type.Success)
                return;

            _type = Input_Status_Type.Unselected;
            _stroke.color = Colors.HexToColor("CDD0DF");
        }

        public virtual void InputReset()
        {
            // The icon is hidden immediately, without the shrink tween, and error or success is
            // cleared.
            _status.transform.localScale = Vector3.zero;
            _type = Input_Status_Type.Unselected;
            _stroke.color = Colors.HexToColor("CDD0DF");
        }
    }
}
