/*
 * Shows the chat list for the current room and turns server replies into chat lines. Outgoing text
 * comes from typing or from a speech recording and is sent as a public room message. Replies come
 * back through the handler table built in InitializeHandlers and are sorted into error prompts or
 * new lines. ChatsListCommand parses each reply into a sender, text, color and font size, then
 * queues GenerateChatUI. GenerateChatUI keeps at most 30 entries and scrolls to the bottom. A
 * shared blocked flag set by Start or by block replies stops sending until Update's 300 second
 * countdown clears it.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Games.trivia;
using Assets.Code.Games.Trivia;
using Assets.Code.Managers;
using Assets.Code.Network;
using static Assets.Code.Player.Me;
using Assets.Code.UI.Chats;
using Assets.Code.UI.Prompts;
using Code.UI.Chats;
using LitJson;
using SmartFoxClientAPI.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Util = Assets.Code.Auxiliary.Util;

namespace Assets.Code.UI
{
    public class Chats_List_Panel : MonoBehaviour, IResponse_Handler
    {
        /// <summary>
        /// Prefab cloned for every line; GenerateChatUI, AddAutomaticMessage, AddPowerMessage and
        /// SetNewMessages all instantiate it under this transform.
        /// </summary>
        [SerializeField] private Chat_Entry_Panel _chatEntryPrefab;
        [SerializeField] private ScrollRect _scrollrect;
        [SerializeField] private Recording_Button _recordingButton;
        [SerializeField] private Chat_Explanation_View _recordingExplanationPrefab;
        [SerializeField] private Mic_Error_Notification _errorNotification;
        [SerializeField] private VerticalLayoutGroup _verticalLayoutGroup;
        /// <summary>
        /// Input method of the most recent send. ShowErrorMessage uses it to pick its wording and
        /// FocusBackToInputFIeld uses it to decide whether to refocus.
        /// </summary>
        [SerializeField] private Chat_Type _type;
        /// <summary>
        /// Chooses the font size of plain "msg" lines: 30 for ChatType.Game, 20 otherwise.
        /// </summary>
        [SerializeField] private ChatType _chatType;

        public List<Chat_Entry_Panel> ChatsEntries => _chatsEntries;
        public delegate void MessageSent();
        public delegate void UserLostIdle(string username);
        public event MessageSent MessageSentEvent;
        /// <summary>
        /// Raised by ChatsListCommand with the player's name when a MSG_USER_IS_NOT_PARTICIPATING
        /// notice arrives.
        /// </summary>
        public UserLostIdle OnUserLostIdleEvent;

        /// <summary>
        /// The X is replaced in ShowErrorMessage with a word that depends on _type, and only when
        /// the game language is Hebrew.
        /// </summary>
        private const string MESSAGE_CENSOR = "מה X לא עבר את מערכת הסינון";
        private const string MESSAGE_FLOAT = "הצפת את הצ'אט";
        private const string MESSAGE_BLOCKED = "הצ'אט חסום";
        private const string MESSAGE_MIN = "מה X לא עבר את מערכת הסינון";

        /// <summary>
        /// Values of the "id" field that ChatsListCommand checks when a reply also carries
        /// "userName".
        /// </summary>
        private const int MSG_USER_IS_NOT_PARTICIPATING = 1;
        private const int PASSENGER_LEFT = 2;
        private const int DRIVER_LEFT = 12;
        private const int UPGRADE_ACTIVATED = 4;

        private List<Chat_Entry_Panel> _chatsEntries = new List<Chat_Entry_Panel>();
        /// <summary>
        /// Maps server command names to handlers. It is rebuilt on every OnEnable and exposed
        /// through ResponseHandlers.
        /// </summary>
        private Dictionary<string, Action<object>> _responseHandlers;
        private bool _chatBlocked;
        /// <summary>
        /// Prompt replayed on every send attempt while _chatBlocked is true. Update sets it to null
        /// when the block expires.
        /// </summary>
        private Action _blockedMessage;
        /// <summary>
        /// Seconds left on the current block. Update only counts it down while blocked and resets
        /// it to 300 when the block lifts.
        /// </summary>
        private float _timeLeft = 300;
        /// <summary>
        /// Failed recordings since this component was created. Nothing in this class resets it, so
        /// after the first failure every later one with nonzero time gets the microphone-connection
        /// hint.
        /// </summary>
        int _failedAttempts;
        [SerializeField] private AudioClip _errorSound;

        public Dictionary<string, Action<object>> ResponseHandlers { get => _responseHandlers; set => _responseHandlers = value; }

        private void Start()
        {
            // RecordingSuccess receives each finished recording; HoldLonger is the button's second
            // callback.
            _recordingButton.Setup(RecordingSuccess, HoldLonger);

            // The stored chat status blocks sending from the start. Blocked_Forever uses prompt
            // 10, Blocked_Tomorrow uses 5 and Secured uses 9. Only Blocked_Forever outlasts
            // Update's timer.
            if (Globals.Player.Myself._chatStatus == Player.Me.Chat_Status.Blocked_Forever)
            {
                _blockedMessage = () => { Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(10); }); };
                _chatBlocked = true;
            }
            else if (Globals.Player.Myself._chatStatus == Player.Me.Chat_Status.Blocked_Tomorrow)
            {
                _blockedMessage = () => { Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(5); }); };
                _chatBlocked = true;
            }
            else if (Globals.Player.Myself._chatStatus == Player.Me.Chat_Status.Secured)
            {
                _blockedMessage = () => { Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(9); }); };
                _chatBlocked = true;
            }
        }

        private void OnEnable()
        {
            // Handlers are rebuilt before subscribing, so the table is filled before any reply can
            // arrive.
            InitializeHandlers();
            SubscribeToResponses();
        }

        private void OnDisable()
        {
            // Unsubscribing here means a disabled panel gets no replies until it is enabled again.
            UnsubscribeFromResponses();
        }

        /// <summary>
        /// Counts down only while blocked. When the 300 seconds are up, the block and its prompt
        /// are cleared and the timer is reset for the next block. This applies to blocks from Start
        /// as well as from server replies, but never while the stored status is permanently blocked.
        /// </summary>
        private void Update()
        {
            if (!_chatBlocked)
                return;

            _timeLeft -= Time.deltaTime;

            if (_timeLeft < 0f && Globals.Player.Myself._chatStatus != Player.Me.Chat_Status.Blocked_Forever)
            {
                _blockedMessage = null;
                _chatBlocked = false;
                _timeLeft = 300;
            }
        }

        public void DeleteAllMessages()
        {
            transform.DestroyChildren();
            _chatsEntries.Clear();
        }

        public void InitializeHandlers()
        {
            // "msg" and "msg_e" both go to ChatsListCommand, so answers requested through
            // SendAnswerToPlayers come back through the same parser as ordinary chat.
            ResponseHandlers = new Dictionary<string, Action<object>>
            {
                {"msg", ChatsListCommand},
                {"msg_e", ChatsListCommand },
                {"chat_censor", ChatCensor},
                {"chat_flooding", ChatFlood},
                {"chat_floating_warning", ChatFloodWarning},
                {"chat_blocked_session", ChatBlockedTemp},
                {"chat_blocked", ChatBlockedNight},
                {"censor_ban_alert", ChatBanAlert},
                {"censor_ban", ChatBan},
                {"chatBlockedTomorrow", ChatBlocked },
                {"chat_min_chars" ,ChatMinChars}
    };
        }

        public void SubscribeToResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this);
        }

        public void SendAnswerToPlayers(string id)
        {
            // Sends only the answer id. The "msg_e" reply is expected to carry an "id", which
            // ChatsListCommand turns into text.
            Hashtable param = new Hashtable();
            param["id"] = id;

            Comm.Get.SendExtension("msg_e", param, "ExtManager", "json");
        }

        /// <summary>
        /// Looks at the users in the current room. The first user whose name matches the sender
        /// decides the result. The "o" variable may arrive as a string or as a number unboxed as
        /// double. For example "1" parses to 1 and 1.0 casts to 1, and both mean owner. A missing
        /// variable, any other value, or no matching user returns false.
        /// </summary>
        private bool IsUserCabOwner(string sender)
        {
            if (string.IsNullOrEmpty(sender)) return false;

            foreach (DictionaryEntry de in Comm.Get.CurrentRoom.GetUserList())
            {
                User u = (User)de.Value;
                if (u.GetName().Equals(sender))
                {
                    if (u.GetVariable("o") != null)
                    {
                        int owner;
                        if (u.GetVariable("o").GetType() == typeof(string))
                        {
                            owner = int.Parse((string)u.GetVariable("o"));
                        }
                        else owner = (int)((double)u.GetVariable("o"));

                        if ((owner) == 1)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true as soon as the coroutine starts. The explanation itself appears 1.5 seconds
        /// later under the Main_Canvas.
        /// </summary>
        public bool ShowRecordingExplanation()
        {
            if (_recordingExplanationPrefab == null)
                return false;

            StartCoroutine(ShowRecordingExplanationDelay());
            return true;
        }

        private IEnumerator ShowRecordingExplanationDelay()
        {
            yield return new WaitForSeconds(1.5f);
            Instantiate(_recordingExplanationPrefab, Object_Mapper.FindObjectOfType<Main_Canvas>().transform, false);
        }

        private void RecordingSuccess(Speech_Answer answer)
        {
            // A blocked player only sees the stored block prompt again; the recording is thrown
            // away.
            if (_chatBlocked)
            {
                _blockedMessage?.Invoke();
                return;
            }

            // A null answer counts as a failure. A zero Time means the button was released at
            // once, so the hold-the-button hint comes first. After that, the first other failure
            // suggests moving closer and later ones suggest checking the microphone.
            if (answer.Answer == null)
            {
                _recordingButton.ErrorButton();
                _failedAttempts++;
                Mono_Singleton<Sound_Manager>.Instance.PlaySound(_errorSound);

                if (answer.Time == 0)
                    _errorNotification.ShowError(Util.IsGameHebrewLanguage() ? "החזיקו את הכפתור לחוץ בזמן הדיבור" : "hold the button while speaking", Chat_Type.Microphone);
                else if (_failedAttempts > 1)
                    _errorNotification.ShowError(Util.IsGameHebrewLanguage() ? "וודאו שהמיקרופון שלכם מופעל" : "check your microphone connection", Chat_Type.Microphone);
                else
                    _errorNotification.ShowError(Util.IsGameHebrewLanguage() ? "התקרבו יותר למיקרופון" : "get closer to the microphone", Chat_Type.Microphone);

                return;
            }

            string message = answer.Answer;
            int res;
            // A transcript that is only a number is rewritten by ConvertWholeNumber. For example
            // "7" is passed on as ConvertWholeNumber("7").
            if (int.TryParse(message, out res))
                message = Util.Text.ConvertWholeNumber(res.ToString());

            // Recorded messages are cut to 35 characters. A 50 character transcript keeps its
            // first 35.
            if (message.Length > 35)
                message = message.Substring(0, 35);

            SendPublicMessage(message, Chat_Type.Microphone);
        }

        private void HoldLonger()
        {
            // Always shows the Hebrew hold-the-button text, whatever the game language.
            _errorNotification.ShowError("החזיקו את הכפתור לחוץ בזמן הדיבור", Chat_Type.Microphone);
        }

        public void SendPublicMessage(string chatMessage, Chat_Type type)
        {
            if (_chatBlocked)
            {
                _blockedMessage?.Invoke();
                return;
            }

            // The input type is recorded before any checks, so later error messages and refocusing
            // match this send.
            _type = type;
            Object_Mapper.FindObjectOfType<Scene_Traversal>();
            chatMessage = chatMessage.RemoveSpecialCharactersSolmevik();

            // If the text is empty after RemoveSpecialCharactersSolmevik, nothing is sent.
            // Otherwise the trimmed text goes to the current room.
            if (chatMessage != null && !String.IsNullOrEmpty(chatMessage))
            {
                string msg = chatMessage.Trim();
                Comm.Get.SendPublicMessage(msg, Comm.Get.CurrentRoom.GetId());
            }
        }

        private void ChatCensor(object jsonDataObject)
        {
            // The coroutine is started from a delegate on Executor.ExecutionQueueEmpty, not
            // directly in the handler.
            Executor.ExecutionQueueEmpty.Enqueue(() =>
            {
                StartCoroutine(ShowErrorMessage(MESSAGE_CENSOR));
            });
        }

        private void ChatFlood(object jsonDataObject)
        {
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(1); });
        }

        private void ChatFloodWarning(object jsonDataObject)
        {
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(2); });
        }

        /// <summary>
        /// Sets the block and shows prompt 3 at once. The same prompt is stored and replayed on
        /// later sends until Update lifts the block. A block that arrives while another is counting
        /// down continues from the remaining time.
        /// </summary>
        private void ChatBlockedTemp(object jsonDataObject)
        {
            _blockedMessage = () => { Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(3); }); };
            _chatBlocked = true;
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(3); });
        }

        /// <summary>
        /// Same pattern as ChatBlockedTemp, but with prompt 5, the prompt Start uses for
        /// Blocked_Tomorrow.
        /// </summary>
        private void ChatBlocked(object jsonDataObject)
        {
            _blockedMessage = () => { Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(5); }); };
            _chatBlocked = true;
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(5); });
        }

        private void ChatBlockedForever(object jsonDataObject)
        {
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(10); });
        }

        private void ChatSecured(object jsonDataObject)
        {
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(9); });

        }

        private void ChatBanAlert(object jsonDataObject)
        {
        }

        /// <summary>
        /// Reached from the err path of ChatsListCommand with the "info" field. "1" shows prompt 6,
        /// "2" shows prompt 8, and any other value shows nothing.
        /// </summary>
        private void ChatBanAlert(string warningNumber)
        {
            if (warningNumber.Equals("1"))
            {
                Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(6); });
            }
            else if (warningNumber.Equals("2"))
            {
                Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(8); });
            }
        }

        private void ChatBan(object jsonDataObject)
        {
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(7); });
        }

        /// <summary>
        /// Only shows prompt 4. Unlike ChatBlockedTemp and ChatBlocked, it does not set
        /// _chatBlocked, so sending is still allowed.
        /// </summary>
        private void ChatBlockedNight(object jsonDataObject)
        {
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => { n.SetupAgent(4); });
        }

        private void ChatMinChars(object jsonDataObject)
        {
            Executor.ExecutionQueueEmpty.Enqueue(() =>
            {
                StartCoroutine(ShowErrorMessage(MESSAGE_MIN));
            });
        }

        /// <summary>
        /// The error sound plays first. The text is then shown after 0.1 seconds, and the input
        /// field is refocused if the last send was typed. For example, a typed send in English
        /// gives "Try writing something" followed by "else" on a new line.
        /// </summary>
        private IEnumerator ShowErrorMessage(string message)
        {
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_errorSound);

            if (Util.IsGameHebrewLanguage())
                message = message.Replace("X", _type == Chat_Type.Keyboard ? "שכתבת" : "שאמרת");
            else
                message = $"Try {(_type == Chat_Type.Keyboard ? "writing" : "saying")} something\n else";

            yield return new WaitForSeconds(0.1f);
            _errorNotification.ShowError(message, _type);
            FocusBackToInputFIeld();
        }

        /// <summary>
        /// A null sender stays white. The local player is green, the owner found by IsUserCabOwner
        /// is FFCC00 at full alpha, and everyone else is white.
        /// </summary>
        private Color GetSendersColor(string sender)
        {
            Color color = Color.white;

            if (sender != null)
            {
                if (Util.Text.IsThisMe(sender))
                {
                    color = Color.green;
                }
                else if (IsUserCabOwner(sender))
                {
                    color = Util.Colors.HexToColor("FFCC00", 255);
                }
                else color = Color.white;
            }

            return color;
        }

        public void ShowErrorNotification(string error)
        {
            _errorNotification.ShowError(error, _type);
        }

        /// <summary>
        /// Only JsonData replies are parsed; other objects are ignored. An "err" field turns the
        /// reply into a prompt and returns without adding a line. Otherwise the reply becomes a
        /// line with sender, text, color and font size.
        /// </summary>
        private void ChatsListCommand(object jsonDataObject)
        {
            JsonData data = jsonDataObject as JsonData;
            if (data != null)
            {
                float fontSize = 0;
                string message = null, sender = null, name = null, info, answerKey = null;
                Color color;

                if (data["err"] != null)
                {
                    string error = (string)data["err"];
                    // Errors not listed here, such as "chat_censor", fall to default and still
                    // return, so they add no line.
                    switch (error)
                    {
                        case "chat_floating_warning":
                            //Flooding warning.
                            ChatFloodWarning(null);
                            break;
                        case "chat_blocked_session":
                            //Temporary Ban.
                            ChatBlockedTemp(null);
                            break;
                        case "chat_blocked":
                            //Night Ban.
                            ChatBlockedNight(null);
                            break;
                        case "censor_ban_alert":
                            //Day 1,2 warning ban.
                            info = (string)data["info"];
                            ChatBanAlert(info);
                            break;
                        case "chatBlockedTomorrow":
                            ChatBlocked(null);
                            break;
                        case "chat_min_chars":
                            ChatMinChars(null);
                            break;
                        default:
                            break;
                    }
                    return;
                }

                fontSize = 0;

                if (data["sender"] != null)
                    sender = data["sender"].ToString();

                if (data["userName"] != null)
                {
                    name = data["userName"].ToString();
                }
                info = null;

                color = GetSendersColor(sender);

                // An echo of the player's own message raises MessageSentEvent and refocuses the
                // input, before the line is built.
                if (sender != null && Util.Text.IsThisMe(sender))
                {
                    MessageSentEvent?.Invoke();
                    FocusBackToInputFIeld();
                }

                // Plain text takes priority. The "id" path is used only when "msg" is absent. If
                // neither field is present, the line is still queued with a null message and a
                // font size of 0.
                if (data["msg"] != null)
                {
                    message = data["msg"].ToString();

                    if (_chatType == ChatType.Game)
                        fontSize = 30.0f;
                    else
                        fontSize = 20.0f;
                }
                else
                {
                    if (data["id"] != null)
                    {
                        int id = int.Parse(data["id"].ToString());

                        // With a "userName", the id is a system notice. It is shown in yellow at
                        // size 33 with an empty sender, overriding the color from GetSendersColor.
                        // Unknown ids keep a null message but are still queued.
                        if (name != null)
                        {
                            color = new Color(1.0f, 1.0f, 0.0f);
                            sender = string.Empty;
                            fontSize = 33.0f;
                            switch (id)
                            {
                                case MSG_USER_IS_NOT_PARTICIPATING:
                                    message = name + " , לא ענית על 3 שאלות - המשחק שלך הסתיים";
                                    OnUserLostIdleEvent?.Invoke(name);
                                    break;
                                case PASSENGER_LEFT:
                                    message = name + " כבר לא במשחק";
                                    break;
                                case DRIVER_LEFT:
                                    info = (string)data["info"];
                                    message = name + " כבר לא במשחק.\nההגה עבר לידיים של " + info;
                                    // Also tells Trivia_Board that the driver named in "info" has
                                    // taken over.
                                    Object_Mapper.FindObjectOfType<Trivia_Board>().ReplaceDriver(info);
                                    break;
                                case UPGRADE_ACTIVATED:
                                    var messageBuilder = new StringBuilder("שדרוג ");
                                    // A known upgrade code adds its label and a newline. An
                                    // unknown code adds only the newline, and a missing "info"
                                    // adds neither. The name is appended last and the line turns
                                    // green.
                                    info = data["info"] != null ? data["info"].ToString() : null;
                                    if (info != null)
                                    {
                                        if (info.Equals("up_5050"))
                                        {
                                            messageBuilder.Append("50/50");
                                        }
                                        else if (info.Equals("up_fuel"))
                                        {
                                            messageBuilder.Append("תוספת דלק");
                                        }
                                        else if (info.Equals("up_nextQ"))
                                        {
                                            messageBuilder.Append("החלפת שאלה");
                                        }
                                        messageBuilder.Append("\n");
                                    }

                                    messageBuilder.Append(" הופעל ע\"י " + name);
                                    message = messageBuilder.ToString();
                                    color = Color.green;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            fontSize = 30.0f;

                            // Without a "userName", the id is a trivia chat phrase looked up by
                            // its string form in XML.TrivaChatGame. Ids 80 to 83 fall back to
                            // fixed answer-choice texts, and any other unknown id returns without
                            // adding a line.
                            if (XML.TrivaChatGame.ContainsKey(id.ToString()))
                            {
                                message = XML.TrivaChatGame[id.ToString()];
                            }
                            else
                            {
                                switch (id)
                                {
                                    case 80:
                                        message = "בחרתי 1";
                                        break;
                                    case 81:
                                        message = "בחרתי 2";
                                        break;
                                    case 82:
                                        message = "בחרתי 3";
                                        break;
                                    case 83:
                                        message = "בחרתי 4";
                                        break;
                                    default:
                                        return;
                                }
                            }
                        }
                    }
                }

                // Argument order and types must match what GenerateChatUI unpacks: sender string,
                // message string, Color, then a boxed float.
                Executor.QueueExecution(GenerateChatUI, new object[] { sender, message, color, fontSize });
            }
        }

        private void FocusBackToInputFIeld()
        {
            // Refocuses only after typed input and only when a TMP_InputField exists in the scene.
            if (_type == Chat_Type.Keyboard && Object_Mapper.FindObjectOfType<TMP_InputField>() != null)
            {
                Object_Mapper.FindObjectOfType<Chat_InputField>().Focus();
            }
        }

        public void AddAutomaticMessage(string username, string chat, Color color, int fontSize)
        {
            Chat_Entry_Panel entry = Instantiate(_chatEntryPrefab);
            // The entry is always drawn at size 33.
            entry.SetInfo(username, chat, color, 33);
            entry.transform.SetParent(transform, false);
            _chatsEntries.Add(entry);
            StartCoroutine(RefreshPanel());
        }

        public void AddPowerMessage(string username, string power, Color color)
        {
            // Builds the upgrade label and then an instruction. The wording depends on whether
            // Trivia_Board reports the local player as the upgrade owner. An unknown power code
            // adds no label.
            string message = "קיבלתם שדרוג ";

            if (power.Equals("up_5050"))
            {
                message += ",50/50 ";
            }
            else if (power.Equals("up_fuel"))
            {
                message += "תוספת דלק, ";
            }
            else if (power.Equals("up_nextQ"))
            {
                message += "החלפת שאלה, ";
            }

            if (Object_Mapper.FindObjectOfType<Trivia_Board>().IsUpgradeOwner())
            {
                message += "בחרו מתי להפעיל אותו";
            }
            else message += "בקשו מהנהג להפעיל אותו";

            // A blank line goes in before the upgrade message, so each upgrade message adds two
            // entries.
            CreateBlankLine();
            Chat_Entry_Panel entry = Instantiate(_chatEntryPrefab);
            entry.SetInfo(username, message, color, 33);
            entry.transform.SetParent(transform, false);
            _chatsEntries.Add(entry);
            StartCoroutine(RefreshPanel());
        }

        public void CreateBlankLine()
        {
            // 30f is passed as a float literal, because GenerateChatUI unboxes the fourth argument
            // as float.
            GenerateChatUI(new object[] { string.Empty, string.Empty, Color.white, 30f });
        }

        public void GenerateChatUI(object parameters)
        {
            try
            {
                object[] parms = parameters as object[];
                // Anything other than a four-element object array is logged and dropped.
                if (parms == null || parms.Length != 4)
                {
                    Debug.LogError(DateTime.UtcNow.ToString() + " > Wrong parameter type!");
                    return;
                }

                // Caps the list at 30. When 30 entries exist, the oldest is destroyed with
                // DestroyImmediate before the new one is added, so the count stays at 30.
                if (_chatsEntries.Count >= 30)
                {
                    DestroyImmediate(_chatsEntries[0].gameObject);
                    _chatsEntries.RemoveAt(0);
                }

                // Any Walkie object in the scene is destroyed whenever a line is added.
                if(Object_Mapper.FindObjectOfType<Walkie>() != null)
                    Destroy(Object_Mapper.FindObjectOfType<Walkie>().gameObject);

                Chat_Entry_Panel entry = Instantiate(_chatEntryPrefab);
                // The casts throw if the types do not match, for example an int or a double in the
                // last slot. The catch below then reports the failure and no entry is added.
                entry.SetInfo((string)parms[0], (string)parms[1], (Color)parms[2], (float)parms[3]);
                entry.transform.SetParent(transform, false);
                _chatsEntries.Add(entry);
                StartCoroutine(RefreshPanel());
            }
            catch (Exception)
            {
                // Failures are reported to Exceptions_Handler instead of being rethrown.
                Mono_Singleton<Exceptions_Handler>.Instance.SendInitiatedReportForObservation(nameof(Chats_List_Panel), nameof(GenerateChatUI),
                    "prefab: " + _chatEntryPrefab + "; _chatsEntries" + _chatsEntries, this);
            }
        }

        private IEnumerator ScrollChatToBottom()
        {
            yield return new WaitForEndOfFrame();
            StartCoroutine(RefreshPanel());
        }

        /// <summary>
        /// Replaces the panel with fresh copies of the given entries, keeping their name, text and
        /// color but using size 0. It then destroys the originals and empties the caller's list.
        /// The new copies become _chatsEntries and are activated, and the panel refreshes after 0.1
        /// seconds.
        /// </summary>
        private IEnumerator SetNewMessages(List<Chat_Entry_Panel> newChatsEntries)
        {
            transform.DestroyChildren();
            _chatsEntries.Clear();
            List<Chat_Entry_Panel> localChatsEntries = new List<Chat_Entry_Panel>();

            for (int i = 0; i < newChatsEntries.Count; i++)
            {
                Chat_Entry_Panel entry = Instantiate(_chatEntryPrefab);
                entry.SetInfo(newChatsEntries[i].UserName, newChatsEntries[i].Chat, newChatsEntries[i].ChatToSend.color, 0);
                entry.transform.SetParent(transform, false);
                localChatsEntries.Add(entry);
            }

            foreach (Chat_Entry_Panel foo in newChatsEntries)
            {
                if (foo != null)
                {
                    Destroy(foo.gameObject);
                }
            }

            newChatsEntries.Clear();
            _chatsEntries = localChatsEntries;

            foreach (Chat_Entry_Panel foo2 in _chatsEntries)
            {
                foo2.gameObject.SetActive(true);
            }

            yield return new WaitForSeconds(0.1f);
            StartCoroutine(RefreshPanel());
        }

        public void ScrollToBottom()
        {
            // In a ScrollRect, a normalized position of (0, 0) is the bottom-left corner, which
            // shows the newest line.
            _scrollrect.normalizedPosition = new Vector2(0, 0);
        }

        private IEnumerator RefreshPanel()
        {
            // The layout is rebuilt at once so the new entry has its size. Scrolling waits until
            // the end of the frame so it uses that size.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_verticalLayoutGroup.transform.GetComponent<RectTransform>());
            yield return new WaitForEndOfFrame();
            ScrollToBottom();
        }

        public void Disable()
        {
            StartCoroutine(DisableChatInTutorial());
        }

        /// <summary>
        /// Waits 0.5 seconds and then stops receiving replies, but leaves the panel enabled. A
        /// later OnEnable subscribes again.
        /// </summary>
        private IEnumerator DisableChatInTutorial()
        {
            yield return new WaitForSeconds(0.5f);
            UnsubscribeFromResponses();
        }

    }
}
