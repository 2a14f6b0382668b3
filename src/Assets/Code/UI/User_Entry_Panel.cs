/*
 * One row of the user list, showing a user's name, wheel level and owner state, plus a checkbox
 * for inviting that user to a private game. CheckPrivate decides whether the checkbox is hidden,
 * muted or active; when active, it hooks a pointer-down trigger to Private_Game_Controller's
 * invite list. While enabled, the row re-runs CheckPrivate through Executor's queue whenever the
 * user's "nq" variable changes. Users_List_Panel calls MuteRequests when "req" changes.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using Assets.Code.Network;
using RTLTMPro;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class User_Entry_Panel : MonoBehaviour, UI_Behaviour
    {
        [SerializeField]
        private Private_Game_Controller _privateGameController;

        [SerializeField]
        private RTLTextMeshPro _userName;
        [SerializeField]
        private TextMeshProUGUI _rank;
        [SerializeField]
        private Image _checkboxFilled;
        [SerializeField]
        private Image _checkboxButton;
        [SerializeField]
        private EventTrigger _checkboxPanel;
        [SerializeField]
        private Image _wheel;

        [SerializeField]
        private Sprite _checkbox;

        [SerializeField]
        private Sprite _mute;

        /// <summary>
        /// Set by SetInfo and replaced by the incoming User object when an "nq" change arrives. The
        /// methods below read it without a null check.
        /// </summary>
        private User _user;
        public User User { get { return _user; } }


        private void OnEnable()
        {
            Comm.Get.OnUserVariablesUpdateEvent += QueueVariablesUpdate;
        }
        private void OnDisable()
        {
            Comm.Get.OnUserVariablesUpdateEvent -= QueueVariablesUpdate;
        }

        private void QueueVariablesUpdate(User user, System.Collections.Hashtable changedVariables)
        {
            // Only updates for this row's user that include an "nq" change matter; all other
            // changes leave the row untouched.
            if (user.GetId() == _user.GetId())
            {
                foreach (System.Collections.DictionaryEntry item in changedVariables)
                {
                    if (item.Key.Equals("nq"))
                    {
                        _user = user;
                        Executor.QueueExecution(CheckPrivate);
                    }
                }
            }
        }

        public void SetInfo(User userToAdd)
        {
            _user = userToAdd;
            _userName.text = _user.GetName();
            // Defaults to 1. "r" may arrive as a number or a numeric string, so 7.0 and "7" both
            // give 7; any other type keeps 1.
            int wheel = 1;

            object wheelData = _user.GetVariable("r");
            if (wheelData != null)
            {
                if (wheelData is double)
                {
                    wheel = (int)((double)wheelData);
                }
                else if (wheelData is string)
                {
                    wheel = int.Parse(((string)wheelData));
                }
            }

            var guestData = _user.GetVariable("guest");

            _wheel.SetSpriteToImage(wheel, IsATaxiOwner(User), "");
            _rank.text = wheel.ToString();
        }

        /// <summary>
        /// "o" may be a numeric string or a double, and only the value 1 counts. For example, "1"
        /// gives true, 4.0 gives false, and an absent variable gives false.
        /// </summary>
        private bool IsATaxiOwner(User user)
        {
            var ownerRequest = user.GetVariable("o");
            if (ownerRequest == null)
            {
                return false;
            }

            int request;
            if (ownerRequest.GetType() == typeof(string))
            {
                request = int.Parse((string)ownerRequest);
            }
            else
            {
                request = (int)((double)ownerRequest);
            }

            return request == 1;

        }

      

        public void CheckPrivate()
        {
            if (_checkboxButton != null)
            {
                _privateGameController = FindObjectOfType<Private_Game_Controller>();
                if (_privateGameController == null)
                {
                    return;
                }

                // The player's own row and not-qualified users get no checkbox, and the pointer
                // listeners are emptied so that taps do nothing.
                if (_user.GetName().IsThisMe() || NotQualifiedDollars())
                {
                    foreach (EventTrigger.Entry entry in _checkboxPanel.triggers)
                    {
                        entry.callback.RemoveAllListeners();
                    }
                    _checkboxButton.gameObject.SetActive(false);
                    return;
                }

                object privateStateObject = _user.GetVariable("req");

                if (privateStateObject != null)
                {
                    // "req" is cast directly, so it is expected to be a string. "block" mutes the
                    // row; any other value falls through to the active checkbox.
                    string privateState = (string)privateStateObject;
                    if (privateState.Equals("block"))
                    {
                        MuteRequests(true);
                        return;
                    }
                }

                _checkboxButton.gameObject.SetActive(true);
                AddEventListener();
            }
        }

        /// <summary>
        /// Appends a new trigger entry on every call. Entries are never removed, only emptied by
        /// the paths that clear listeners, so each call before a clear adds one more invite call
        /// per tap.
        /// </summary>
        private void AddEventListener()
        {
            EventTrigger.Entry myEvent = new EventTrigger.Entry();
            myEvent.eventID = EventTriggerType.PointerDown;
            myEvent.callback.AddListener(eventData =>
            {
                _privateGameController.AddToInviteList(this);
                return;
            });

            _checkboxPanel.triggers.Add(myEvent);
        }

        private bool NotQualifiedDollars()
        {
            // Any value counts, even zero or false; only an absent "nq" qualifies the user.
            object nqDollars = _user.GetVariable("nq");

            return nqDollars != null;
        }


        /// <summary>
        /// Muting shows the mute sprite, takes the user off the invite list and empties the pointer
        /// listeners. Unmuting restores the checkbox sprite and adds a fresh listener. Both depend
        /// on _privateGameController, which CheckPrivate assigns.
        /// </summary>
        public void MuteRequests(bool mute)
        {
            if (_checkboxButton != null)
            {
                if (mute)
                {
                    _checkboxButton.sprite = _mute;
                    _privateGameController.RemoveUserFromInviteList(this);
                    foreach (EventTrigger.Entry entry in _checkboxPanel.triggers)
                    {
                        entry.callback.RemoveAllListeners();
                    }
                }
                else
                {
                    _checkboxButton.sprite = _checkbox;
                    AddEventListener();
                }
            }
        }

        public void CheckTheBox()
        {
            _checkboxFilled.gameObject.SetActive(true);
        }

        public void UncheckTheBox()
        {
            _checkboxFilled.gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
