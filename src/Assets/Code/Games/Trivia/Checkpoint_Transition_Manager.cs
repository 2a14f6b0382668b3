/*
 * Runs the pop-up shown between stages. SetupCheckpoint writes the coin total, activates the
 * panel, fires the "show" trigger and picks a random congratulation title for that milestone, in
 * Hebrew or English as Util.IsGameHebrewLanguage decides. SetupMillion and TutorialEnd are two
 * special screens. Each adds a listener to the same button: the million screen then asks
 * Trivia_Board for the end-of-game summary, and the tutorial screen asks Tutorial_Mode_Manager to
 * skip the tutorial.
 */
using System;
using System.Globalization;
using Assets.Code.Auxiliary;
using Assets.Code.Games.trivia;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Games.Trivia
{
    public class Checkpoint_Transition_Manager : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private TextMeshProUGUI _coins;
        [SerializeField] private TextMeshProUGUI _buttonText;

        [SerializeField] private RTLTextMeshPro _title;
        [SerializeField] private Button _button;

        /// <summary>
        /// The title pools come in Hebrew and English pairs, one pair per milestone band. The two
        /// arrays of a pair need not match in length, because each is indexed with its own Length.
        /// </summary>
        private string[] _thousand = new[] {"כל הכבוד!", "מעולה!", "טוב מאוד", "יפה!"};

        private string[] _tenThousand = new[]
            {"אתם ממש מקצוענים!", "שיחקתם אותה!", "אתם בדרך הנכונה.."};

        private string[] _fiftyThousand = new[]
            {"מעולה!", "הרמה עולה, מוכנים?", "אתם אלופים!", "כל הכבוד, התקדמתם!"};

        private string[] _hunidThousand = new[] {"אתם גדולים!", "קדימה למיליון!"};

        private string[] _halfMil = new[] {
            "מעולה! עוד קצת ותגיעו למיליון!", "וואו! המיליון ממש מעבר לפינה!",
            "ישששששששש!", "איזה טירוף!"
        };

        private string[] _thousandEnglish = new[] {"Excellent", "Amazing!", "Well Done", "Good Job!"};

        private string[] _tenThousandEnglish = new[]
            {"You Rock!", "Great progress!", "You're doing great!"};

        private string[] _fiftyThousandEnglish = new[]
            {"Splendid!", "It's getting harder, ready?", "Well done, you've made progress"};

        private string[] _hunidThousandEnglish = new[]
            {"You're great!", "On to the million!"};

        private string[] _halfMilEnglish = new[]
            {"Great! you're almost there", "WOW! you're very close", "WOW!"};

        public void SetupCheckpoint(int coins)
        {
            // "#,#" with the invariant culture groups digits with commas, so 50000 becomes
            // "50,000".
            _coins.text = coins.ToString("#,#", CultureInfo.InvariantCulture);
            this.gameObject.SetActive(true);
            _animator.SetTrigger("show");

            // Only these exact totals set a title: 500 and 1000 share the first pool, and 5000 and
            // 10000 share the second. Any other value leaves whatever title the previous call
            // wrote.
            switch (coins)
            {
                case 500:
                case 1000:
                    // Random.Range with int arguments excludes the upper bound, so the index runs
                    // from 0 to Length - 1.
                    _title.text = Util.IsGameHebrewLanguage()
                        ? _thousand[
                            UnityEngine.Random.Range(0, _thousand.Length)]
                        : _thousandEnglish[
                            UnityEngine.Random.Range(0, _thousandEnglish.Length)];
                    break;
                case 5000:
                case 10000:
                    _title.text = Util.IsGameHebrewLanguage()
                        ? _tenThousand[
                            UnityEngine.Random.Range(0, _tenThousand.Length)]
                        : _tenThousandEnglish[
                            UnityEngine.Random.Range(0, _tenThousandEnglish.Length)];
                    break;
                case 50000:
                    _title.text = Util.IsGameHebrewLanguage()
                        ? _fiftyThousand[
                            UnityEngine.Random.Range(0, _fiftyThousand.Length)]
                        : _fiftyThousandEnglish[
                            UnityEngine.Random.Range(0, _fiftyThousandEnglish.Length)];
                    break;
                case 100000:
                    _title.text = Util.IsGameHebrewLanguage()
                        ? _hunidThousand[
                            UnityEngine.Random.Range(0, _hunidThousand.Length)]
                        : _hunidThousandEnglish[
                            UnityEngine.Random.Range(0, _hunidThousandEnglish.Length)];
                    break;
                case 500000:
                    _title.text = Util.IsGameHebrewLanguage()
                        ? _halfMil[UnityEngine.Random.Range(0, _halfMil.Length)]
                        : _halfMilEnglish[
                            UnityEngine.Random.Range(0, _halfMilEnglish.Length)];
                    break;
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetupMillion()
        {
            // AddListener adds to the button's listeners rather than replacing them, so the click
            // runs ShowSummary together with anything already attached.
            _button.onClick.AddListener(ShowSummary);
            // Written as a literal, and it reads the same as "#,#" applied to 1000000.
            _coins.text = "1,000,000";
            _title.text = Util.IsGameHebrewLanguage() ? "כל הכבוד! זכיתם במיליון!" : "Amazing! You've Won!";
            this.gameObject.SetActive(true);
            _animator.SetTrigger("million");
        }

        public void TutorialEnd()
        {
            _button.onClick.AddListener(StartNewGame);
            // The tutorial screen always shows 100 coins and no title.
            _coins.text = "100";
            this.gameObject.SetActive(true);
            _animator.SetTrigger("tutorial");
            // The button label is set to "Play" whatever the language setting is.
            _buttonText.text = "Play";
        }
        
        public void ShowSummary()
        {
            Object_Mapper.FindObjectOfType<Trivia_Board>().EndGameSummary();
        }

        public void StartNewGame()
        {
            Object_Mapper.FindObjectOfType<Tutorial_Mode_Manager>().SkipTutorial();
        }
    }
}
