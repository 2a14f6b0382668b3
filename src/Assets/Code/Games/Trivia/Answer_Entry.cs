/*
 * A MonoBehaviour for one trivia answer button. It puts the answer text into either a
 * right-to-left Hebrew label or an English label, and it swaps the button sprite to show the
 * selected, regular, correct, incorrect or correct-after-wrong state. It can also fire a highlight
 * animation. SetAnswerType must run first. SetAnswer, SetInvisible, HideAnswerPanel and GetAnswer
 * all work through the label it picks, and until then _answer is null.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Games._Common;
using Assets.Code.Games.trivia;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Games.Trivia
{
    public class Answer_Entry : MonoBehaviour
    {
        [SerializeField] private Image _button;
        [SerializeField] private Sprite _selected;
        [SerializeField] private Sprite _regular;
        [SerializeField] private Sprite _correct;
        [SerializeField] private Sprite _incorrect;
        [SerializeField] private Sprite _correctAfterWrong;
        [SerializeField] private TextMeshProUGUI _answerEnglish;
        [SerializeField] private RTLTextMeshPro _answerHebrew;
        [SerializeField] private GameObject _speaker;
        [SerializeField] private Animator _highlightAnimator;

        private TextMeshProUGUI _answer;

        public void SetButtonState()
        {
            // The button is disabled only when the board's game type is NewYork in a non-debug
            // build. Every other mode, and any debug build, returns without touching the button.
            if (Object_Mapper.FindObjectOfType<Trivia_Board>().GameMode.GetGameType() != Game_Type.NewYork
                || Debug.isDebugBuild)
                return;
            GetComponent<Button>().interactable = false;
        }

        public void ToggleButton(bool enable)
        {
            GetComponent<Button>().interactable = enable;
        }

        public void SetAnswerType(bool hebrew)
        {
            _answer = hebrew ? _answerHebrew : _answerEnglish;
        }

        public void SetAnswer(string answer)
        {
            _answer.text = answer;
            _answer.gameObject.SetActive(true);
        }

        public void ShowSpeaker()
        {
            _speaker.SetActive(true);
        }

        public void SetSelected()
        {
            _button.sprite = _selected;
        }

        public void SetRegular()
        {
            _button.sprite = _regular;
        }

        public void SetCorrect()
        {
            _button.sprite = _correct;
        }

        public void SetRightAnswerAfterWrong()
        {
            _button.sprite = _correctAfterWrong;
        }

        public void SetIncorrect()
        {
            _button.sprite = _incorrect;
        }

        public void SetInvisible()
        {
            _answer.gameObject.SetActive(false);
        }

        public void HideAnswerPanel()
        {
            // This hides the label's parent, so the whole panel disappears, not just the text.
            // SetAnswer reactivates only the label, so the parent stays hidden after it.
            _answer.transform.parent.gameObject.SetActive(false);
        }

        public void HighlightAnswer()
        {
            // "highlight" has to match a trigger in the animator controller.
            _highlightAnimator.SetTrigger("highlight");
        }

        public string GetAnswer()
        {
            return _answer.text;
        }
    }
}
