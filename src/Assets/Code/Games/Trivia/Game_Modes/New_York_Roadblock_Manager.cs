/*
 * Runs a spoken-answer roadblock round. SetupRoadblock loads the question asset, shows the
 * microphone panel only to the board's owner and gives the speech recognizer the expected answer
 * as a context phrase. StartRoadblock or StartRoadblockPictures then opens recording. A recognized
 * answer arrives through SendYorkRoadblockAnswer, is displayed, and reaches the server a second
 * later. Retry allows one more attempt, while the pass and fail methods play feedback audio
 * through Patty and reveal the answer. InitManager must set the shared Roadblock_Manager before
 * any of this, and the typed-answer entry point throws NotSupportedException.
 */
using System.Collections;
using Assets.Code.Auxiliary;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;
using Assets.Code.Network;
using Code.Games.Trivia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using static Assets.Code.Auxiliary.Util;
using RTLTMPro;
using TMPro;

namespace Assets.Code.Games.Trivia.Game_Modes
{
    public class New_York_Roadblock_Manager : MonoBehaviour, IRoadblock, UI_Behaviour
    {
        [SerializeField] private Roadblock_Answer _roadblockAnswer;
        [SerializeField] private Recording_Button _roadblockRecordingButton;
        [SerializeField] private Animator _roadbockAnimator;
        [SerializeField] private Patty _patty;
        [SerializeField] private GameObject _waitingPanel;
        [SerializeField] private RTLTextMeshPro _waitingText;
        [SerializeField] private Mic_Side_Helper _micPanel;
        [SerializeField] private Asset_Player _assetPlayer;
        [SerializeField] protected VerticalLayoutGroup _layout;
        [SerializeField] private AudioClip _perfectAnswer, _veryClose, _wrongAnswer;

        private bool _roadblock;
        private Roadblock_Data _data;
        private Roadblock_Manager _manager;
        /// <summary>
        /// Captured in SetupRoadblock and used afterwards to show microphone controls and prompts
        /// only to the owner.
        /// </summary>
        private bool _isOwner;

        public bool Roadblock
        {
            get { return _roadblock; }
            set { _roadblock = value; }
        }

        public void SetupRoadblock(Roadblock_Data data)
        {
            _manager.SetupRoadblock(data);
            _assetPlayer.LoadRoadblockQuestion(data.Id);
            // Question text under 20 characters gets no left padding; longer text gets 131.
            _layout.padding.left = data.Question.Length < 20 ? 0 : 131;
            Roadblock = true;
            _isOwner = Object_Mapper.FindObjectOfType<Trivia_Board>().Me.Player.Owner;
            _micPanel.gameObject.SetActive(_isOwner);
            _waitingPanel.SetActive(true);
            // Owner and other players get different waiting messages.
            _waitingText.text = _isOwner ? "אמרו את התשובה..." : "ממתינים לתשובה של הנהג...";
            // SetData stores the data and hands the answer to the speech recognizer as its only
            // context phrase.
            this.SetData(data);
            _roadblockAnswer.SetupRightAnswer(data.Answer);
            _manager.MicrophoneState();
        }

        public bool SendLondonRoadblockAnswer(string answer)
        {
            throw new System.NotSupportedException();
        }

        public void SetData(Roadblock_Data data)
        {
            _data = data;
            Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().SetContextPhrases(new string[] {data.Answer});
        }

        public void StartRoadblock()
        {
            _manager.StartRoadblock();
            Show();
            if (_isOwner)
            {
                AnimateRecordingButtonIn();
            }
            _roadblockRecordingButton.TurnStarted();
            _roadbockAnimator.SetTrigger("mic");
            // Patty speaks whatever clip the scene's Asset_Player loaded last, with the talk
            // animation.
            _patty.PlayVoice(Object_Mapper.FindObjectOfType<Asset_Player>().GetLastAudioClip(), "talk");
        }

        /// <summary>
        /// Picture variant: marks the round active and restarts recording without showing the panel
        /// or animating the microphone in.
        /// </summary>
        public void StartRoadblockPictures()
        {
            Roadblock = true;
            _manager.StartRoadblockPictures();
            _roadblockRecordingButton.TurnStarted();
        }

        /// <summary>
        /// Fails the round: returns the animator to its answer state and hides the owner's
        /// microphone. It then plays the very-close clip with Patty's reaction and, after that
        /// clip's length, the answer audio and the revealed answer.
        /// </summary>
        public void RoadBlockFailed(bool millionQuestion)
        {
            _roadbockAnimator.SetTrigger("answer");
            if (_isOwner)
            {
                AnimateRecordingButtonOut();
            }
            _waitingPanel.SetActive(false);
            Roadblock = false;
            _manager.RoadBlockFailed(millionQuestion, 5f);
            
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_veryClose);
            _patty.VeryGood();
            StartCoroutine(DelayRoadblockAnswer(_veryClose.length));

        }

        /// <summary>
        /// Returns the very-close clip's length in seconds, the same delay that passes before the
        /// answer is revealed.
        /// </summary>
        public float FailedPictures(bool millionQuestion)
        {
            if (_isOwner)
            {
                AnimateRecordingButtonOut();
            }
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_veryClose);
            _patty.VeryGood();
            StartCoroutine(DelayRoadblockAnswer(_veryClose.length));
            _manager.RoadBlockFailed(millionQuestion, 5f);
            return _veryClose.length;
        }

        private IEnumerator DelayRoadblockAnswer(float delay)
        {
            yield return new WaitForSeconds(delay);
            // The audio id is the question Id plus "_a1", so Id 42 gives "42_a1". The download is
            // started, not awaited, so the answer text shows before the audio arrives.
            this.StartCoroutine(PlayAudioFromServer(_data.Id + "_a1"));
            _roadblockAnswer.ShowTheRightAnswer();
        }

        private IEnumerator PlayAudioFromServer(string audioId)
        {
            // The host token in the template is replaced with Internet.GetHost(), and the audio id
            // becomes an .ogg file name.
            string url = "http://XXX/apps/taxiyork/questions/Roadblock/" + audioId + ".ogg";
           
            url = url.Replace("XXX", Internet.GetHost());

            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.OGGVORBIS))
            {
                // Timeout is in seconds; on a network or HTTP error only the error is logged and no
                // answer audio plays.
                www.timeout = 12;
                yield return www.SendWebRequest();
         
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    AudioClip myClip = DownloadHandlerAudioClip.GetContent(www);
                    _patty.PlayVoice(myClip, "talk");
                }
            }
        }

        /// <summary>
        /// Acts only while _isFirstTime is true. It plays the wrong-answer clip, re-arms recording
        /// after 2 seconds and shows the owner a prompt, then clears the flag so a second call does
        /// nothing.
        /// </summary>
        public void Retry()
        {
            if (_manager._isFirstTime == false)
            {
                return;
            }
            _patty.PlayVoice(_wrongAnswer, "talk");
            this.StartCoroutine(ResetAnswer());
            if (_isOwner)
            {
                UI_Manager.Instance.GetPrompt<Speech_Error_Notification>((n =>
                {
                    n.SetupMessage("זו לא התשובה, יש לכם עוד ניסיון אחד...", 2);
                    
                }));
            }
            _manager._isFirstTime = false;
        }

        /// <summary>
        /// After 2 seconds, returns the animator to the mic state, restarts recording and blanks
        /// the displayed answer.
        /// </summary>
        private IEnumerator ResetAnswer()
        {
            yield return new WaitForSeconds(2f);
            _roadbockAnimator.SetTrigger("mic");
            _roadblockRecordingButton.TurnStarted();
            _roadblockAnswer.SetSpokenAnswer(string.Empty);
        }

        /// <summary>
        /// Hides the microphone without an owner check, unlike the failure path.
        /// </summary>
        public void RoadblockPassed(bool allPassed = false)
        {
            _roadbockAnimator.SetTrigger("answer");
            AnimateRecordingButtonOut();
            _waitingPanel.SetActive(false);
            Roadblock = false;
            _manager.RoadblockPassed(allPassed);
            _patty.PlayVoice(_perfectAnswer, "perfect");
            _roadblockAnswer.CorrectAnswer();
        }
        
        public void SuccessPictures()
        {
            AnimateRecordingButtonOut();
            _patty.PlayVoice(_perfectAnswer, "perfect");
            _roadblockAnswer.CorrectAnswer();
        }

        /// <summary>
        /// A null answer or an empty Answer is ignored, but _isFirstTime is still returned. Only
        /// the text before the first comma of GetAnswers() is displayed, while the whole string is
        /// sent.
        /// </summary>
        public bool SendYorkRoadblockAnswer(Speech_Answer answer)
        {
            if (answer != null && answer.Answer != null && !answer.Answer.Equals(string.Empty))
            {
                _roadblockAnswer.SetSpokenAnswer(answer.GetAnswers().Split(',')[0]);
                StartCoroutine(SendRoadblockAnswerDelay(answer.GetAnswers(), answer.Time));
                
            }

            return _manager._isFirstTime;
        }

        /// <summary>
        /// After one second, ends recording and sends the answer under "a". The recording time goes
        /// under "t" only when positive, so the default -1 leaves it out. The extension name is
        /// fixed rather than taken from Globals.CurrentExtension.
        /// </summary>
        private IEnumerator SendRoadblockAnswerDelay(string answer, int recordingTime = -1)
        {
            yield return new WaitForSeconds(1f);
            _roadblockRecordingButton.TurnEnded();
            Hashtable data = new Hashtable();
            data["a"] = answer;
            if (recordingTime > 0)
            {
                data["t"] = recordingTime;
            }
            Comm.Get.SendExtension("answerRoadblock", data, "extTriviaYork", "json");
        }

        public void Show()
        {
            _roadbockAnimator.gameObject.SetActive(true);
        }

        public void Hide()
        {
            _roadbockAnimator.gameObject.SetActive(false);
        }

        /// <summary>
        /// Registers this mode with the manager; every round method uses _manager, so this must run
        /// first.
        /// </summary>
        public void InitManager(Roadblock_Manager manager)
        {
            _manager = manager;
            _manager.InitRoadblock(this);
        }

        public void AnimateRecordingButtonIn()
        {
            _micPanel.ShowMicrophone();
        }

        public void AnimateRecordingButtonOut()
        {
            _micPanel.HideMicrophone();
        }
    }
}
