/*
 * Renders one lobby room as a clickable entry and drives joining it. SetInfo must run first: it
 * stores the Game_Room and derives the cost and labels, and the click and destination handlers
 * read _room afterwards. A click checks the microphone for non-London games, then the player's
 * Mikcash balance, then passes JoinGame to Server_Request_Mediator; JoinGame sends the multi_join
 * extension and calls OnGameStart on Comm. While enabled, the panel disables its button on Comm's
 * start event and re-enables it on a denial. StartGameAnimation plays the cab-departure tween,
 * which ends by destroying the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.Games._Common;
using Assets.Code.Managers;
using Assets.Code.Network;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using RTLTMPro;
using SmartFoxClientAPI.Data;
using Globals = Assets.Code.Auxiliary.Globals;
using Task = System.Threading.Tasks.Task;

namespace Assets.Code.UI
{
    public class Room_Entry_Panel : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] private RTLTextMeshPro _roomName;
        [SerializeField] private RTLTextMeshPro _destination;
        [SerializeField] private RTLTextMeshPro _usersAmount;
        [SerializeField] private RTLTextMeshPro _mikcashCostText;
        [SerializeField] private Button _panelButton;
        [SerializeField] private SkeletonGraphic[] _smokes;
        [SerializeField] private Image _star;
        [SerializeField] private TextMeshProUGUI _rankText;
        [SerializeField] private Image _cab;
        [SerializeField] private Sprite _cabLondon;
        [SerializeField] private Sprite _londonFlag;
        [SerializeField] private Image _flag;
        [SerializeField] private AudioClip _engine;
        [SerializeField] private CanvasGroup _highlighter;
        [SerializeField] private CanvasGroup _joinCanvasGroup;
        [SerializeField] private RectTransform _cabTransform;
        [SerializeField] private Image _roomFillAmount;
        
        private Game_Room _room;
        private Sequence _mySequence;
        /// <summary>
        /// Mikcash price of joining: set in SetInfo and compared with the player's balance on
        /// click.
        /// </summary>
        private int _gameCost;

        public Game_Room Room => _room;

        public RTLTextMeshPro UsersAmount => _usersAmount;

        /// <summary>
        /// Paired with the removals in OnDisable, so an inactive or destroyed panel no longer
        /// reacts to start or denial events.
        /// </summary>
        private void OnEnable()
        {
            Comm.Get.OnGameStartEvent += DisableStartGameButton;
            Comm.Get.OnGameDeniedEvent += EnableStartGameButton;
        }

        private void OnDisable()
        {
            Comm.Get.OnGameStartEvent -= DisableStartGameButton;
            Comm.Get.OnGameDeniedEvent -= EnableStartGameButton;
        }

        private void EnableStartGameButton()
        {
            ToggleButton(true);
        }

        private void DisableStartGameButton()
        {
            ToggleButton(false);
        }

        public void SetInfo(Game_Room room)
        {
            _room = room;
            
            // London costs 10 and any other type 30; for example, a York room shows 30 and sends a
            // player holding 29 to the buy prompt.
            _gameCost = _room.GameType == Game_Type.London ? 10 : 30;
            _mikcashCostText.text = _gameCost.ToString();

            _roomName.text = _room.Username;
            _destination.text = GetDestinationById(_room.Destination);
            _usersAmount.text = room.UsersCount.ToString();

            // Only London swaps sprites; other types keep whatever the prefab assigned.
            if (_room.GameType == Game_Type.London)
            {
                _flag.sprite = _londonFlag;
                _cab.sprite = _cabLondon;
            }

            _flag.color = new Color(1, 1, 1, 1);

            // A rank of zero or below leaves the rank label at its prefab text.
            if (_room.Rank > 0)
            {
                _rankText.text = _room.Rank.ToString();
            }

            // When the room's username is not in the current server room, taxi ownership defaults
            // to true for the star sprite.
            var user = FindUser(_room.Username);
            if (user != null)
            {
                _star.SetSpriteToImage(_room.Rank, IsATaxiOwner(user), "");
            }
            else
            {
                _star.SetSpriteToImage(_room.Rank, true, "");
            }

            if (_room.IsPrivate)
                ShowHighlight();

            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform) transform);
        }

        /// <summary>
        /// Reads user variable "o", which may arrive as a string or as a boxed number, and returns
        /// true only for 1; a missing variable means false.
        /// </summary>
        private bool IsATaxiOwner(User user)
        {
            try
            {
                if (user.GetVariable("o") == null)
                    return false;

                int intValue;

                if (user.GetVariable("o").GetType() == typeof(string))
                {
                    intValue = int.Parse((string) user.GetVariable("o"));
                }
                else
                {
                    // The value is unboxed as a double and truncated, so 1.0 and 1.9 both give 1
                    // (true); any other boxed type throws and lands in the catch.
                    intValue = (int) (double) user.GetVariable("o");
                }

                return intValue == 1;
            }
            catch (Exception)
            {
                // Reports the variable's actual type, then falls through to true, the same default
                // used when the user is not found.
                Mono_Singleton<Exceptions_Handler>.Instance.SendInitiatedReportForObservation(nameof(Room_Entry_Panel),
                    nameof(IsATaxiOwner), "o type: " + user.GetVariable("o")?.GetType(), this);
            }

            return true;
        }

        public void ChangeDestination(string dest)
        {
            // Skips the update once the label is destroyed or unassigned; GetDestinationById still
            // needs _room from SetInfo.
            if(_destination != null)
            {
                _destination.text = GetDestinationById(dest);
            }
          
        }
        
        public void ChangeUserCount(int count)
        {
            if (_usersAmount != null)
            {
                _usersAmount.text = count.ToString();
                // Only a count of exactly 4 disables joining; a drop from 4 to 3 re-enables it.
                ToggleButton(count != 4);
            }
        }
    

        private void ShowHighlight()
        {
            _mySequence = DOTween.Sequence();
            // Loops with no end: fade in, hold 0.5 s, out, in again, hold 5 s, out, which is 7.5 s
            // per cycle; the sequence is kept so CancelHighlight can kill it.
            _mySequence.Append(_highlighter.DOFade(1, 0.5f))
                .AppendInterval(0.5f)
                .Append(_highlighter.DOFade(0, 0.5f))
                .Append(_highlighter.DOFade(1, 0.5f)) 
                .AppendInterval(5f) 
                .Append(_highlighter.DOFade(0, 0.5f))
                .SetLoops(-1);
        }

        public void CancelHighlight()
        {
            // A room that never started a highlight, such as a public one, has no sequence, so the
            // call does nothing.
            if (_mySequence == null)
                return;
            
            _mySequence.Kill();
            // Fades out from whatever alpha the loop was killed at.
            _highlighter.DOFade(0, 0.5f);
        }

        public IEnumerator HideCarSmoke()
        {
            // Waiting the same 0.3 s as the fade lets it finish before the panel is destroyed.
            foreach (var smoke in _smokes) 
                smoke.DOFade(0, 0.3f);

            yield return new WaitForSeconds(0.3f);
            
            Destroy(gameObject);
        }

        /// <summary>
        /// Run through StartCoroutine; after the short delay it slides the cab out and destroys the
        /// panel through HideCarSmoke when the slide completes.
        /// </summary>
        public IEnumerator RoomAnimation()
        {
            CancelHighlight();

            // Indexes 0 to 2 require at least three smoke graphics; the first scales at once and
            // the next two take 0.3 s each.
            DOTween.Sequence()
                .Append(_smokes[0].transform.DOScale(Vector3.one, 0))
                .Append(_smokes[1].transform.DOScale(Vector3.one, 0.3f))
                .Append(_smokes[2].transform.DOScale(Vector3.one, 0.3f));
            _roomFillAmount
                .DOFillAmount(0, 2f)
                .SetEase(Ease.InQuad);
                
            yield return new WaitForSeconds(0.07f);

            // The cab moves to local x equal to minus the panel width, for example -400 for a
            // 400-wide panel, taking it past the left edge over 2 s.
            var width = ((RectTransform) transform).sizeDelta.x;
            _cabTransform.transform
                .DOLocalMoveX(-width, 2f)
                .SetEase(Ease.InQuad)
                .OnComplete(() =>
                {
                    StartCoroutine(HideCarSmoke());
                });
        }

        public void StartGameAnimation()
        {
            // Disabling first stops the departing entry from taking more clicks.
            ToggleButton(false);
            StartCoroutine(RoomAnimation());
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_engine, 0.1f, 0, 1);
        }

        public void ToggleButton(bool toggle)
        {
            if (_panelButton != null)
            {
                _panelButton.enabled = toggle;
                // Greyed to 0.3 alpha rather than hidden, so the disabled state stays visible.
                _joinCanvasGroup.alpha = toggle ? 1 : 0.3f;
            }
        }

        public void OnRoomButtonClick()
        {
            // London skips the microphone check; for other types a missing microphone makes the
            // click return with no message.
            var isMicConnected = _room.GameType == Game_Type.London || Object_Mapper.FindObjectOfType<Microphone_Manager>().MicrophoneConnected();
            if (!isMicConnected)
                return;

            if (Globals.Player.Myself._mikcash < _gameCost)
            {
                Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompts.Buy_Missing_Mikcash_Prompt>(n => 
                {
                    n.SetupWantToPlay();
                });
                return;
            }
            
            // The guest check sits in JoinGame, after the microphone and balance checks, so a
            // guest short of Mikcash sees the buy prompt rather than the sign-in message.
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethod(JoinGame);
        }


        private void JoinGame(params object[] args)
        {
            if (Globals.Player.Myself._guest)
            {
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().MemberRequired("כדי להצטרף למשחק עליך להתחבר למיקמק");
                return;
            }

            var parameters = new Hashtable();
            // Any type other than London is sent as "york".
            parameters["type"] = _room.GameType == Game_Type.London ? "london" : "york";
            parameters["name"] = "apptrivia";
            parameters["nameExtended"] = _room.DatabaseId;

            Comm.Get.SendExtension("multi_join",
                parameters,
                "ExtManager", "json");
            // Called right after sending, without waiting for a server reply.
            Comm.Get.OnGameStart();
        }

        /// <summary>
        /// Linear scan of the current server room's users by exact, case-sensitive name; returns
        /// null when absent.
        /// </summary>
        private User FindUser(string username)
        {
            var users = Comm.Get.CurrentRoom.GetUserList();

            foreach (DictionaryEntry user in users) 
            {
                if (((User) user.Value).GetName().Equals(username))
                {
                    return ((User) user.Value);
                }
            }

            return null;
        }

        private string GetDestinationById(string destinationId)
        {
            var val = -1; 
            // TryParse overwrites the -1 with 0 on failure, so text such as "abc" yields 0 and
            // hits the default label.
            int.TryParse(destinationId, out val);
            
            if (_room.GameType == Game_Type.London)
            {
                // Ids 1 to 3 pick their own label; any other id gets the same label as 1.
                var str = "רמה 1";
                switch (val)
                {
                    case 1:
                        str = "רמה 1";
                        break;
                    case 2:
                        str = "רמה 2";
                        break;
                    case 3:
                        str = "רמה 3";
                        break;
                }

                return str;
            }

            // Ids 1 to 4 pick their labels; any other, such as 0 or 7, falls back to the id-2
            // label.
            var en = "שתי תשובות";

            switch (val)
            {
                case 1:
                    en = "תמונות";
                    break;
                case 2:
                    en = "שתי תשובות";
                    break;
                case 3:
                    en = "ארבע תשובות";
                    break;
                case 4:
                    en = "מה השאלה";
                    break;
            }

            return en;
        }
        
        public void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Only deactivates, unlike HideCarSmoke, which destroys; the event subscriptions drop
        /// through OnDisable.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
