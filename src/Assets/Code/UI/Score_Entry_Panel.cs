/*
 * Shows one leaderboard row with a name, a formatted score and a position. SetInfo fills the row,
 * keeps the raw name and score in TempName and TempScore, and reports whether the row belongs to
 * the local registered player. SetInfo resets the background to alpha 0.06 on every call, so
 * SetMyColor takes effect only when called after it.
 */
using static Assets.Code.Auxiliary.Util;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using RTLTMPro;
using TMPro;
using Assets.Code.Auxiliary;

namespace Assets.Code.UI
{
    public class Score_Entry_Panel : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] private RTLTextMeshPro _name;
        [SerializeField] private RTLTextMeshPro _score;
        [FormerlySerializedAs("_rank")][SerializeField] private TextMeshProUGUI _position;

        [SerializeField] private Image _bg;

        private int _tempScore;
        public int TempScore { get { return _tempScore; } set { _tempScore = value; } }
        private string _tempName;
        public string TempName { get { return _tempName; } set { _tempName = value; } }

        public void SetMyColor() {
            _bg.color = new Color(1f, 1f, 1f, 0f);
        }

        /// <summary>
        /// "N0" groups thousands, so 1234567 shows as 1,234,567 under an English culture. Positions
        /// 1 to 100 show as numbers, and anything else, including 0 or 101, shows as "100+".
        /// </summary>
        public bool SetInfo(string username, int score, int position) {
            
            TempName = username;
            TempScore = score;
            _name.text = username;
            _score.text = score.ToString("N0");
            _position.text = position <= 100 && position >= 1 ? position.ToString() : "100+";
            bool isMine = IsThisMe(username);

            _bg.color = new Color(1f, 1f, 1f, 0.06f);
            
            return isMine;
        }

        /// <summary>
        /// Matches the name through Util.Text.IsThisMe, but a guest never counts as this user.
        /// </summary>
        public bool IsThisMe(string username) {
            if (Assets.Code.Auxiliary.Util.Text.IsThisMe(username) && !Globals.Player.Myself._guest) {
                return true;
            }
            return false;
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
