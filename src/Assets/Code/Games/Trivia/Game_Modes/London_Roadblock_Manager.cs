/*
 * Runs a typed-answer roadblock round in the trivia game. SetupRoadblock rebuilds one Key box per
 * answer letter, and StartRoadblock fades the panel in and focuses the input field for the board's
 * owner player. KeyPressed filters the typed text and mirrors it into the boxes. Only the owner
 * gets the input and send button; other players see the waiting panel. SendAnswer checks the
 * length and sends to the server, then RoadblockPassed or RoadBlockFailed animate every box and
 * hand off to the Roadblock_Manager, which InitManager must set first. Picture and spoken-answer
 * entry points throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;
using Assets.Code.Network;
using Code.Games.Trivia;
using Code.UI.Chats;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Assets.Code.Games.Trivia.Game_Modes
{
    public class London_Roadblock_Manager : MonoBehaviour, IRoadblock, UI_Behaviour
    {
        [SerializeField] private Key _keyPrefab;
        [SerializeField] private Transform _keysContent;
        [SerializeField] private TMP_InputField _inputField;
        [SerializeField] private CanvasGroup _roadbockAnimator;
        [SerializeField] private UnityEngine.UI.Button _sendButton;
        [SerializeField] private GameObject _passengerWaiting;
        /// <summary>
        /// Holds letter boxes only: boxes created as blanks for space positions are left out, so
        /// index i here is the i-th letter of the typed text, not the i-th answer position.
        /// </summary>
        public List<Key> _keys;
        /// <summary>
        /// Text seen on the previous KeyPressed pass, compared by length to skip redrawing and
        /// resending.
        /// </summary>
        private string _lastInput = string.Empty;
        private Roadblock_Data _data;
        private Roadblock_Manager _manager;
        /// <summary>
        /// While true, Update pulls keystrokes into the input field and submits on Enter.
        /// </summary>
        private bool _roadblock;

        public bool Roadblock
        {
            get { return _roadblock; }
            set { _roadblock = value; }
        }

        public void SetupRoadblock(Roadblock_Data data)
        {
            // A zero-duration fade hides the panel at once, so StartRoadblock's one-second fade-in
            // starts from transparent.
            _roadbockAnimator.DOFade(0f, 0f);
            // Owner decides who may type: the owner gets the field and send button, everyone else
            // gets the waiting panel.
            var owner = Object_Mapper.FindObjectOfType<Trivia_Board>().Me.Player.Owner;
            _sendButton.gameObject.SetActive(owner);
            _inputField.gameObject.SetActive(owner);
            _passengerWaiting.gameObject.SetActive(!owner);
            _manager.SetupRoadblock(data);
            _data = data;
            // The limit counts letters only, because spaces have no key: AnswerLength 10 with 2
            // space indexes gives a limit of 8.
            _inputField.characterLimit = data.Spaces == null ? data.AnswerLength.Value : data.AnswerLength.Value - data.Spaces.Count;
            // CreateKeys reads _data, so it must run after the assignment above.
            CreateKeys();
            _sendButton.interactable = true;
            _sendButton.GetComponent<CanvasGroup>().DOFade(1f, 1f);
            _manager.KeyboardState();
        }

        public void StartRoadblock()
        {
            if (Object_Mapper.FindObjectOfType<Trivia_Board>().Me.Player.Owner == true)
            {
                _inputField.gameObject.SetActive(true);
            }

            Show();
            Roadblock = true;
            _roadbockAnimator.DOFade(1f, 1f);
            _manager.StartRoadblock();
            
            if (Object_Mapper.FindObjectOfType<Trivia_Board>().Me.Player.Owner)
            {
                _inputField.contentType = TMP_InputField.ContentType.EmailAddress;
                _inputField.contentType = TMP_InputField.ContentType.Standard;
                _inputField.Select();
                _inputField.ActivateInputField();
                // Plays the boxes' selected animation one second after the field is focused.
                StartCoroutine(ShowSelected());
                // The chat game focus handler is switched off while the owner types and switched
                // back on in RoadblockPassed and RoadBlockFailed.
                if (Object_Mapper.FindObjectOfType<Focus_Chat_Game>() != null)
                {
                    Object_Mapper.FindObjectOfType<Focus_Chat_Game>().enabled = false;
                }
            }
        }

        public void StartRoadblockPictures()
        {
            throw new System.NotSupportedException();
        }

        private IEnumerator ShowSelected()
        {
            yield return new WaitForSeconds(1f);
            foreach (var key in _keys)
            {
                key.SelectedAnimation();
            }
        }

        /// <summary>
        /// Ends the round as failed: restores chat focus for the owner, hides input and waiting
        /// panel, tells the manager, then marks every letter box incorrect.
        /// </summary>
        public void RoadBlockFailed(bool millionQuestion)
        {
            if (Object_Mapper.FindObjectOfType<Trivia_Board>().Me.Player.Owner)
            {
                Object_Mapper.FindObjectOfType<Focus_Chat_Game>().enabled = true;
            }
            Roadblock = false;
            _passengerWaiting.SetActive(false);
            _inputField.gameObject.SetActive(false);
            _inputField.DeactivateInputField(false);
            _manager.RoadBlockFailed(millionQuestion, 2f);
            foreach (var key in _keys)
            {
                key.IncorrectAnswer();
            }
        }

        /// <summary>
        /// Sends the answer under key "a" with the answerRoadblock command and disables the send
        /// button so it cannot fire twice. It fades the button out after a second and returns the
        /// manager's _isFirstTime as it is at that moment.
        /// </summary>
        public bool SendLondonRoadblockAnswer(string answer)
        {
            var data = new Hashtable();
            data["a"] = answer;
            Comm.Get.SendExtension("answerRoadblock", data, Globals.CurrentExtension, "json");
            _sendButton.interactable = false;
            StartCoroutine(HideButton());
            return _manager._isFirstTime;
        }

        /// <summary>
        /// Submits only from the owner and only when the typed letter count fits the answer; any
        /// other case returns silently.
        /// </summary>
        public void SendAnswer()
        {
            if (Object_Mapper.FindObjectOfType<Trivia_Board>().Me.Player.Owner == false)
            {
                return;
            }

            var answer = _inputField.text.Trim();
            if (string.IsNullOrEmpty(answer))
            {
                return;
            }

            // Without spaces the field must hold exactly AnswerLength characters; with them, the
            // characters plus the space count must equal it. For example, AnswerLength 10 with 2
            // spaces needs 8 characters. The check uses the untrimmed field text, while the
            // trimmed text is what gets sent.
            if (_data.Spaces == null)
            {
                if (_data.AnswerLength.Value != _inputField.text.Length)
                {
                    return;
                }
            }

            if (_data.Spaces != null)
            {
                if (_data.AnswerLength.Value != _inputField.text.Length + _data.Spaces.Count)
                {
                    return;
                }   
            }

            this.SendLondonRoadblockAnswer(answer);
        }

        private IEnumerator HideButton()
        {
            yield return new WaitForSeconds(1f);
            _sendButton.GetComponent<CanvasGroup>().DOFade(0f, 1f);
        }

        /// <summary>
        /// Does nothing in this mode; _data is assigned in SetupRoadblock instead.
        /// </summary>
        public void SetData(Roadblock_Data data)
        {
        }

        /// <summary>
        /// Same cleanup as a failure, but marks each letter box correct and passes allPassed
        /// through to the manager.
        /// </summary>
        public void RoadblockPassed(bool allPassed = false)
        {
            if (Object_Mapper.FindObjectOfType<Trivia_Board>().Me.Player.Owner)
            {
                Object_Mapper.FindObjectOfType<Focus_Chat_Game>().enabled = true;
            }
            Roadblock = false;
            _passengerWaiting.SetActive(false);
            _inputField.gameObject.SetActive(false);
            foreach (var key in _keys)
            {
                key.CorrectAnswer();
            }

            _manager.RoadblockPassed(allPassed);
        }

        public void Retry()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Registers this mode with the manager; SetupRoadblock and the other round methods call
        /// _manager, so this must run first.
        /// </summary>
        public void InitManager(Roadblock_Manager manager)
        {
            _manager = manager;
            _manager.InitRoadblock(this);
        }

        public float FailedPictures(bool millionQuestion)
        {
            throw new System.NotSupportedException();
        }

        public void SuccessPictures()
        {
            throw new System.NotSupportedException();
        }

        public bool SendYorkRoadblockAnswer(Speech_Answer spokenAnswer)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Writes the text straight into the field, without the filtering KeyPressed applies.
        /// </summary>
        public void SetInputToPassengers(string input)
        {
            _inputField.text = input;
        }

        private void Update()
        {
            if (!_roadblock)
            {
                return;
            }

            // Checks every KeyCode each frame. Any pressed key other than mouse buttons and Space
            // refocuses the roadblock field, unless the chat input has focus.
            foreach (KeyCode keyCode in Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyDown(keyCode))
                {
                    if (!keyCode.ToString().Contains("Mouse") && keyCode != KeyCode.Space && !Object_Mapper.FindObjectOfType<Chat_InputField>().IsFocused)
                    {
                        _inputField.Select();
                        _inputField.ActivateInputField();
                    }
                }
            }

            // Enter on either keyboard goes through SendAnswer, so the owner and length checks
            // still apply.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                this.SendAnswer();
            }
        }

        public void KeyPressed()
        {
            // Removes every character outside Latin letters, apostrophe, slash and the other
            // letters listed in the pattern, then maps characters through
            // Text.FixHebrewCharactersToEnglishCharacters.
            _inputField.text = Regex.Replace(_inputField.text, "[^a-zA-Zאבגדהוזחטיכלמנסעפצקןםרשך'/]+", "", RegexOptions.Compiled);
            _inputField.text = Text.FixHebrewCharactersToEnglishCharacters(_inputField.text);

            // An edit that keeps the length, such as replacing one letter with another, is not
            // redrawn or sent to other players.
            if (_lastInput.Length == _inputField.text.Length)
            {
                return;
            }

            _lastInput = _inputField.text;

            // Box i shows character i and boxes past the end are cleared. For example, text "ab"
            // with 4 boxes fills boxes 0 and 1 and clears 2 and 3. Characters beyond the box count
            // are not drawn.
            for (var index = 0; index < _keys.Count; index++)
            {
                if (_inputField.text.Length <= index)
                {
                    _keys[index].Clear();
                    continue;
                }

                _keys[index].KeyPressed(_inputField.text[index]);
            }

            if (Object_Mapper.FindObjectOfType<Trivia_Board>().SendToOtherPlayers())
            {
                SendRoadblockAnswerToOtherPlayers();
            }
        }

        /// <summary>
        /// Sends the trimmed current text under key "l" with the qul command.
        /// </summary>
        public void SendRoadblockAnswerToOtherPlayers()
        {
            string answer = _inputField.text.Trim();
            Hashtable data = new Hashtable() {["l"] = answer}; 
            Comm.Get.SendExtension("qul", data, Globals.CurrentExtension, "json");
        }

        /// <summary>
        /// Clears the field, destroys all old boxes and creates one box per answer position.
        /// Positions listed in Spaces become empty boxes kept out of _keys. For example, length 5
        /// with Spaces {2} creates five boxes, and _keys holds those at positions 0, 1, 3 and 4.
        /// </summary>
        private void CreateKeys()
        {
            _inputField.text = string.Empty;
            _keysContent.DestroyChildren();
            _keys = new List<Key>();
            for (var i = 0; i < _data.AnswerLength; i++)
            {
                var key = Instantiate(_keyPrefab, _keysContent.transform, false);
                if (_data.Spaces != null && _data.Spaces.Contains(i))
                {
                    key.EmptyBox();
                }
                else
                {
                    _keys.Add(key);
                }
            }
        }

        /// <summary>
        /// On regaining application focus the field is deactivated.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus)
            {
                Deactivate();
            }
        }

        public void OnEndEdit()
        {
            Deactivate();
        }

        public void Deactivate()
        {
            _inputField.DeactivateInputField();
        }

        /// <summary>
        /// Show and Hide only toggle the panel's game object; the fade is handled separately
        /// through the CanvasGroup.
        /// </summary>
        public void Show()
        {
            _roadbockAnimator.gameObject.SetActive(true);
        }

        public void Hide()
        {
            _roadbockAnimator.gameObject.SetActive(false);
        }
    }
}
