/*
 * Lets the player hear one answer spoken aloud. On the first press, Speak asks the Trivia_Board
 * for the word at _answerIndex. The ReleaseButton callback then caches, plays and locks the button
 * for the clip's length, and later presses replay the cached clip. Board events reset the button
 * at each new question and disable it and unload the clip when the turn ends.
 */
using System.Collections;
using Assets.Code.Auxiliary;
using Assets.Code.Games.trivia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Games.Trivia
{
    public class Speaker_Button : MonoBehaviour , UI_Behaviour
    {
        /// <summary>
        /// Index of the answer whose word SpeakWord is asked for.
        /// </summary>
        [SerializeField] private int _answerIndex = 0;
        [SerializeField] private Sprite _disabledIcon;
        [SerializeField] private Sprite _enabledIcon;
        [SerializeField] private Image _speaker;
        
        private Button _button;
    
        /// <summary>
        /// Cached spoken clip for the current question; it is null until the first SpeakWord
        /// callback and is cleared by Reset and Ended.
        /// </summary>
        private AudioClip _clip; 
        
        
        private void Start()
        {
            _button = GetComponent<Button>();
            
            Object_Mapper.FindObjectOfType<Trivia_Board>().OnNewQuestionStarted += Reset;
            Object_Mapper.FindObjectOfType<Trivia_Board>().OnTurnEnded += Ended;
        }
        
        private void OnDestroy()
        {
            // Removes the same two handlers Start added, so the board stops calling into a
            // destroyed button.
            Object_Mapper.FindObjectOfType<Trivia_Board>().OnNewQuestionStarted -= Reset;
            Object_Mapper.FindObjectOfType<Trivia_Board>().OnTurnEnded -= Ended;
        }

        private void Reset()
        {
            _button.interactable = true;
            _speaker.enabled = true;
            // Drops the cached clip without unloading it, so the next press fetches fresh audio
            // for the new question.
            _clip = null;
        }

        private void Ended()
        {
            _button.interactable = false;
            _speaker.enabled = false;
            if (_clip != null)
            {
                _clip.UnloadAudioData();
                _clip = null ;
            }
        }
    
        public void Speak()
        {
            // The button locks at once so repeated presses cannot start overlapping playback;
            // ReleaseButtonDelay unlocks it after the clip's duration.
            _button.interactable = false;
            
            if (_clip != null)
            {
                // For a cached clip, PlayPatty's return value sets the lock time, while first
                // playback uses the clip's own length.
                var delay = Object_Mapper.FindObjectOfType<Trivia_Board>().PlayPatty(_clip, false);
                StartCoroutine(ReleaseButtonDelay(delay));
            }

            else 
                Object_Mapper.FindObjectOfType<Trivia_Board>().SpeakWord(_answerIndex, ReleaseButton);
        }

        private void ReleaseButton(AudioClip clip)
        {
            _clip = clip;
            Object_Mapper.FindObjectOfType<Trivia_Board>().PlayPatty(_clip, false);
            StartCoroutine(ReleaseButtonDelay(_clip.length));
        }

        private IEnumerator ReleaseButtonDelay(float delay)
        {
            // The disabled icon stays for the whole delay, so a 1.5-second clip keeps the button
            // locked and dimmed for 1.5 seconds.
            _speaker.sprite = _disabledIcon;
            yield return new WaitForSeconds(delay);
            _speaker.sprite = _enabledIcon;
            _button.interactable = true;
            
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
