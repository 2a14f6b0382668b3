/*
 * Runs the trivia end-of-game summary screen. Init takes an End_Game_Data, tells the animator
 * which panels to show, picks Benny for London games and Patty otherwise, starts loading a voice
 * clip chosen by the coin amount, sets the roof animations and listens for the presenter's
 * animation completions. DisplayStars starts the reveal: star pops, then the chained AnimateScore
 * coroutine shows score, multiplier, highscore, bonus, coins and Mikcash, and brings in the
 * presenter. When the presenter's popup_in finishes, PlayFeedback speaks the clip and schedules
 * the pop-out for after it. The accept button is enabled at the end, and ClosePopup or Destroy
 * leave the game through Game_Logic_Trivia.
 */
using System;
using System.Collections;
using System.Globalization;
using Assets.Code.Auxiliary;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;
using Code.Auxiliary;
using Code.UI.Wheels;
using RTLTMPro;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Object = System.Object;

namespace Code.Games.Trivia
{
    public class Game_End_Summary : MonoBehaviour
    {
        #region Presentor vars

        /// <summary>
        /// Animation names shared by both presenters, because _presentor may hold either Benny or
        /// Patty.
        /// </summary>
        public struct Patty_Animations
        {
            public const string POPUP_LOOP = "popup_loop";
            public const string IDLE_MOVEMENT = "popup_idle_movment";
            public const string IDLE = "idle";
            public const string POPUP_IN = "popup_in";
            public const string POPUP_OUT = "popup_out";
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Set in Init and read by every coroutine, so Init must run before DisplayStars.
        /// </summary>
        private End_Game_Data _data;

        /// <summary>
        /// Indexed from 0 up to StarsAverage minus one, alongside _starsFX, so both arrays need at
        /// least that many entries.
        /// </summary>
        [SerializeField] private SkeletonGraphic[] _stars;
        [SerializeField] private Increment_Digits _score;
        [SerializeField] private Increment_Digits _coins;
        [SerializeField] private Increment_Digits _bonus;
        [SerializeField] private Toolbar_Currency_Manipulator _coinsCurrency;
        [SerializeField] private Toolbar_Currency_Manipulator _mikcashCurrency;
        [SerializeField] private Increment_Digits _highscore;
        [SerializeField] private RTLTextMeshPro _multiplier;
        [SerializeField] private RTLTextMeshPro _bonusCoins;
        [SerializeField] private RTLTextMeshPro _highscoreOld;
        [SerializeField] private SkeletonGraphic[] _roofs;
        [SerializeField] private Patty _patty;
        [SerializeField] private Benny _benny;

        private Presentor _presentor;
        [SerializeField] private AudioClip[] _starsFX;
        [SerializeField] private AudioClip _pop;
        [SerializeField] private AudioClip _counting;
        [SerializeField] private AudioClip _woosh;
        [SerializeField] private AudioClip _put;
        [SerializeField] private AudioClip _bonusOne;
        [SerializeField] private AudioClip _bonusTwo;
        [SerializeField] private AudioClip highscoreSound;

        [SerializeField] private Sprite _londonIcon;
        [SerializeField] private Image _gameTypeIcon;
        [SerializeField] private Button _acceptButton;

        [SerializeField] private Game_End_Summary_Animator _tweening;

        /// <summary>
        /// Stays null until the addressable load completes. If popup_in finishes first,
        /// PlayFeedback skips the voice and pops out at once.
        /// </summary>
        private AudioClip _feedback;

        /// <summary>
        /// Template path. Init replaces XXX with the presenter's name, and VoicePresentorFeedback
        /// replaces YYY with a tier number.
        /// </summary>
        private string SOUNDS_PATH = "Assets/Sounds/Trivia/Presentors/XXX/score_YYY.wav";

        #endregion

        private void Start()
        {
        }

        #region Init

        public void Init(End_Game_Data data)
        {
            // The animator is given this summary before any of the show calls below use it.
            _tweening.Init(this);

            _data = data;

            if (_data.IsHighScore)
            {
                _tweening.ShowHighScoreContainer();
            }

            if (_data.BonusCoins > 0)
            {
                _tweening.ExposeBonus();
            }

            if (_data.Mikcash > 0)
            {
                _tweening.ShowMikcash();
            }

            if (_data.Coins > 0)
            {
                _tweening.ShowCoins();
            }

            // The shared container appears if either currency is earned, even when the other is
            // zero.
            if (_data.Coins > 0 || _data.Mikcash > 0)
            {
                _tweening.ShowCoinsContainerGameObject();
            }


            if (_data.GameType == Assets.Code.Games._Common.Game_Type.London)
            {
                _presentor = _benny;
                // SOUNDS_PATH has to be filled in here, before VoicePresentorFeedback builds the
                // clip path from it.
                SOUNDS_PATH = SOUNDS_PATH.Replace("XXX", "benny");
                _gameTypeIcon.sprite = _londonIcon;
            }
            else
            {
                _presentor = _patty;
                SOUNDS_PATH = SOUNDS_PATH.Replace("XXX", "patty");
                // Only non-London games add the stars to the player's wheel spin progress.
                Globals.Player._myself._wheelSpinProgress += _data._starsTotal;
            }

            VoicePresentorFeedback();
            _presentor.gameObject.SetActive(true);
            _highscoreOld.text = _data.Highscore.ToString();

            _tweening.InitAnimation();

            foreach (SkeletonGraphic roof in _roofs)
            {
                // Loops "high_score" when StarsAverage is above 1. For example, 2 stars gives
                // "high_score" and 1 gives "regular".
                roof.AnimationState.SetAnimation(0, _data.StarsAverage > 1 ? "high_score" : "regular", true);
            }

            InitPresentor();
        }

        private void InitPresentor()
        {
            // Fires for every completed track entry on the presenter. Only popup_in is acted on,
            // and it leads to the voice and the pop-out.
            _presentor.Skeleton.AnimationState.Complete += delegate(TrackEntry trackEntry)
            {
                switch (trackEntry.Animation.Name)
                {
                    case Patty_Animations.POPUP_IN:
                        PlayFeedback();
                        break;
                }
            };
        }

        #endregion

        #region End Animation

        private void VoicePresentorFeedback()
        {
            string path = null;
            // Matches exact amounts only. For example, 0 coins gives score_1 and 5000 gives
            // score_3. An amount like 750 matches no case, so path stays null and no clip is
            // loaded.
            switch (_data.Coins)
            {
                case 0:
                    path = SOUNDS_PATH.Replace("YYY", "1");
                    break;

                case 500:
                case 1000:
                    path = SOUNDS_PATH.Replace("YYY", "2");
                    break;

                case 5000:
                case 10000:
                    path = SOUNDS_PATH.Replace("YYY", "3");
                    break;

                case 50000:
                case 100000:
                    path = SOUNDS_PATH.Replace("YYY", "4");
                    break;

                case 500000:
                    path = SOUNDS_PATH.Replace("YYY", "5");
                    break;

                case 1000000:
                    path = SOUNDS_PATH.Replace("YYY", "6");
                    break;
            }

            if (path == null)
                return;

            DownloadFeedback(path);
        }

        private void DownloadFeedback(string path)
        {
            // Asynchronous: the clip lands in _feedback whenever loading completes, which may be
            // after the presenter has already appeared.
            Addressables.LoadAssetAsync<AudioClip>(path).Completed += handle => { _feedback = handle.Result; };
        }

        private void PlayFeedback()
        {
            if (_feedback != null)
                _presentor.PlayVoiceTwo(_feedback);
            // Waits the clip's length, so the presenter leaves after speaking. With no clip the
            // delay is 0.
            StartCoroutine(PopOut(_feedback != null ? _feedback.length : 0f));
        }

        private void ShowPresentor()
        {
            // Resets the skeleton tint to white before popping in.
            _presentor.Skeleton.color = Color.white;
            _presentor.PlayAnimation(Patty_Animations.POPUP_IN, null, false);
            Sound_Manager.Instance.PlaySound(_woosh, 1, 0, 1, true);
        }

        public void DisplayStars()
        {
            StartCoroutine(AnimateStars());
        }

        private IEnumerator AnimateStars()
        {
            for (int i = 0; i < _data.StarsAverage; i++)
            {
                _stars[i].AnimationState.SetAnimation(0, "pop_star", false);
                // Queues the looping idle after a 20/30 s (about 0.67 s) delay, so it follows the
                // pop. Stars are spaced 0.25 s apart.
                _stars[i].AnimationState.AddAnimation(0, "idle_star", true, 20f / 30f);
                Sound_Manager.Instance.PlaySound(_starsFX[i], 1, 0, 1, true);
                yield return new WaitForSeconds(0.25f);
            }

            // The score sequence starts only after the last star has popped.
            StartCoroutine(AnimateScore());
        }

        private IEnumerator AnimateScore()
        {
            if (_data.IsHighScore)
            {
                yield return new WaitForSeconds(.5f);
                Sound_Manager.Instance.PlaySound(highscoreSound, 1, 0, 1, true);
                _tweening.NewHighscore();
            }

            //	Score
            yield return new WaitForSeconds(.5f);
            _tweening.ShowScore();
            yield return new WaitForSeconds(.8f);
            // The counting sound plays only when there are more than 4 stars to count.
            if (_data.StarsTotal > 4)
            {
                Sound_Manager.Instance.PlaySound(_counting, 1, 0, 1, true);
            }

            // The base score is StarsTotal divided by Multiplier, using integer division, so
            // Multiplier must be nonzero. For example, 30 stars with x3 gives a base of 10.
            _score.SetAmount(0, _data.StarsTotal / _data.Multiplier);
            yield return new WaitForSeconds(.5f);
            Sound_Manager.Instance.StopAllSoundsEffects();

            if (_data.Multiplier > 1)
            {
                //	Multiplier
                _multiplier.text = "x" + _data.Multiplier;
                _tweening.HighlightMultiplier();
                _tweening.ShockwaveEffect();
                Sound_Manager.Instance.PlaySound(_bonusOne, 1, 0, 1, true);
                yield return new WaitForSeconds(0.6f);

                //	Score
                int _totalScoreWithMultiply = _data.StarsTotal - _data.StarsTotal / _data.Multiplier;
                Sound_Manager.Instance.PlaySound(_counting, 1, 0, 1, true);
                _score.SetAmount(_data.StarsTotal / _data.Multiplier, _totalScoreWithMultiply);

                yield return new WaitForSeconds(.5f);
                Sound_Manager.Instance.StopAllSoundsEffects();
            }

            //	Highscore
            yield return new WaitForSeconds(.5f);
            _tweening.ShowHighscore();
            yield return new WaitForSeconds(.8f);
            // The counting sound plays only when the gain over the old highscore is more than 4.
            if (_data.StarsTotal - _data.Highscore > 4)
            {
                Sound_Manager.Instance.PlaySound(_counting, 1, 0, 1, true);
            }

            if (_data.IsHighScore)
            {
                // Starts from the old highscore and passes the difference. For example, old 12 and
                // new 20 passes 8.
                _highscore.SetAmount(_data.Highscore, _data.StarsTotal - _data.Highscore);
            }

            yield return new WaitForSeconds(.5f);
            Sound_Manager.Instance.StopAllSoundsEffects();

            if (_data.BonusCoins > 0)
            {
                //	Bonus
                _tweening.ShowBonus();
                yield return new WaitForSeconds(.5f);
                _bonus.SetAmount(0, _data.BonusCoins);
                Sound_Manager.Instance.PlaySound(_counting, 1, 0, 1, true);
                yield return new WaitForSeconds(.5f);
                Sound_Manager.Instance.StopAllSoundsEffects();
                // The "#,#" format with invariant culture turns 12500 into "+12,500". The guard
                // above keeps zero from reaching the format.
                _bonusCoins.text = "+" + _data.BonusCoins.ToString("#,#", CultureInfo.InvariantCulture);
                yield return new WaitForSeconds(.5f);
            }

            // The container also opens for bonus-only results, but the currency animation adds
            // only Coins.
            if (_data.Coins > 0 || _data.BonusCoins > 0)
            {
                _tweening.ShowCoinsContainer();
                yield return new WaitForSeconds(.4f);
                _coinsCurrency.IncreaseAnimation(new Fake_Currency(), Color.yellow, _data.Coins);
            }

            yield return new WaitForSeconds(1f);
            Sound_Manager.Instance.StopAllSoundsEffects();

            if (_data.Mikcash > 0)
            {
                // With no coins, the container is brought in here before the Mikcash panel.
                if (_data.Coins == 0)
                {
                    _tweening.ShowCoinsContainer();
                    yield return new WaitForSeconds(.5f);
                }

                //	Mikcash
                _tweening.ShowMikcashPanel();
                yield return new WaitForSeconds(.4f);
                _mikcashCurrency.IncreaseAnimation(new Fake_Currency(), Color.green, _data.Mikcash);
                yield return new WaitForSeconds(1f);
                Sound_Manager.Instance.StopAllSoundsEffects();
            }

            // Bringing the presenter in starts popup_in. Its completion triggers PlayFeedback
            // through the handler registered in InitPresentor.
            ShowPresentor();

            //	Coins
            if (_data.BonusCoins > 0)
            {
                _tweening.HighlightBonus();
                Sound_Manager.Instance.PlaySound(_bonusTwo, 1, 0, 1, true);
                yield return new WaitForSeconds(0.6f);
                // Coins cancel out, so this equals BonusCoins. For example, 1000 coins and 200
                // bonus gives 200, and the digits start from 1000.
                int _totalCoinsWithBonus = _data.Coins + _data.BonusCoins - _data.Coins;
                Sound_Manager.Instance.PlaySound(_counting, 1, 0, 1, true);
                _coins.SetAmount(_data.Coins, _totalCoinsWithBonus);
                _tweening.BackToCoinsColor();

                yield return new WaitForSeconds(.5f);
                Sound_Manager.Instance.StopAllSoundsEffects();
            }

            _tweening.ShowEndButton();

            //	Show button
            EnableButton();
        }

        /// <summary>
        /// Public, and also called as the last step of AnimateScore, so the button stays inactive
        /// until the whole sequence has played.
        /// </summary>
        public void EnableButton()
        {
            _acceptButton.interactable = true;
        }

        /// <summary>
        /// Uses the same exit call as Destroy, but does not stop sounds or destroy this object.
        /// </summary>
        public void ClosePopup()
        {
            Object_Mapper.FindObjectOfType<Game_Logic_Trivia>().ExitGame(true, "l");
        }

        /// <summary>
        /// Called from PlayFeedback with the voice clip's length, so the pop-out waits for the
        /// speech.
        /// </summary>
        private IEnumerator PopOut(float clipLength)
        {
            yield return new WaitForSeconds(clipLength);
            _presentor.PlayAnimation(Patty_Animations.POPUP_OUT, null, true);
            Sound_Manager.Instance.PlaySound(_woosh, 1, 0, 1, true);
        }

        #endregion

        #region Events

        /// <summary>
        /// Plays the placing sound when it is called from outside, for example by the animator.
        /// </summary>
        public void ShowDetailSound()
        {
            Sound_Manager.Instance.PlaySound(_put, 1, 0, 1, true);
        }

        public void Destroy()
        {
            // Sounds are stopped before leaving the game, and this object is removed last.
            Sound_Manager.Instance.StopAllSounds();
            Object_Mapper.FindObjectOfType<Game_Logic_Trivia>().ExitGame(true, "l");
            Destroy(gameObject);
        }

        #endregion
    }
}
