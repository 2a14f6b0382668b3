/*
 * Lobby panel for starting a New York ("york") or London game. Show decides whether the panel
 * opens at all. Guests get a member-required message. Normal players with no free games left in
 * either city get an out-of-games message. Non-Normal players who haven't yet seen the free
 * present get that instead. Otherwise Show fills the games-left labels, enables the buttons and
 * shows the background. Each start method checks eligibility, locks both buttons, sends an
 * analytics event and asks Lobby_Room_Manager to enter a multiplayer room. New York first sends
 * players who haven't done the tutorial into it.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class Game_Selection_Screen : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] private GameObject _bg;
        [SerializeField] private Button _york;
        [SerializeField] private Button _london;
        [SerializeField] private RTLTextMeshPro _londonGamesLeft;
        [SerializeField] private RTLTextMeshPro _yorkGamesLeft;


        public void StartYorkGame()
        {
            // Outside debug builds, New York requires Microphone_Manager to report a connected
            // microphone; otherwise the method returns here.
            if(!(Debug.isDebugBuild || Object_Mapper.FindObjectOfType<Microphone_Manager>().MicrophoneConnected(null)))
                return;

            // The tutorial counts as done if either the global key or the per-user key exists.
            if (!PlayerPrefs.HasKey("tutorial") && !PlayerPrefs.HasKey("tutorial" + Globals.Player.Myself.UserName)) {
                Globals.General.START_TUTORIAL = true;
                Object_Mapper.FindObjectOfType<Scene_Traversal>().GoTo("Trivia_Intro", true, true, true, "york");
            }
            else {
                // A game is allowed when the cab status grants New York access or free New York
                // games remain. For example, NY_For_A_Day passes, and London_For_A_Day with zero
                // free New York games is refused.
                if (!EligbleToCreateNYGames() && Globals.Player.Myself._freeGamesNewYork == 0) {
                    Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().NoMoreFreeGamesLeft("new york");
                    return;
                }
                // Locking both buttons stops a second click from starting another room; Show and
                // Hide unlock them again.
                _york.interactable = false;
                _london.interactable = false;
                Mono_Singleton<global::Code.Auxiliary.Analytics_Manager>.Instance.SendCustomEvent("game created: new york");
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().EnterRoomMulti("york");
            }
        }

        public void StartLondonGame()
        {
            if (!EligbleToCreateLondonGames() && Globals.Player.Myself._freeGamesLondon == 0) {
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().NoMoreFreeGamesLeft("london");
                return;
            }
            _london.interactable = false;
            _york.interactable = false;
            Mono_Singleton<global::Code.Auxiliary.Analytics_Manager>.Instance.SendCustomEvent("game created: london");
            Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().EnterRoomMulti("london");
        }

        /// <summary>
        /// Returns false for NY_For_A_Day and any status not listed, and only then does the caller
        /// check the free London count.
        /// </summary>
        private bool EligbleToCreateLondonGames() {
            if (Globals.Player.Myself._cabStatus == Player.Me.CabType.Normal ||
                Globals.Player.Myself._cabStatus == Player.Me.CabType.London_For_A_Day ||
                Globals.Player.Myself._cabStatus == Player.Me.CabType.Both_For_A_Day)
                return true;
            return false;
        }
        
        private bool EligbleToCreateNYGames() {
            if (Globals.Player.Myself._cabStatus == Player.Me.CabType.Normal ||
                Globals.Player.Myself._cabStatus == Player.Me.CabType.NY_For_A_Day ||
                Globals.Player.Myself._cabStatus == Player.Me.CabType.Both_For_A_Day)
                return true;
            return false;
        }

        public void Show() {
            if (Globals.Player.Myself._guest) {
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().MemberRequired("כדי לפתוח משחק עליך להתחבר למיקמק");
            }
            else if (Globals.Player.Myself._cabStatus == Player.Me.CabType.Normal && Globals.Player.Myself._freeGamesNewYork == 0 && Globals.Player.Myself._freeGamesLondon == 0) {
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().NoMoreFreeGamesLeft("both");
            }
            else {
                // Normal players see no counters.
                if (Globals.Player.Myself._cabStatus == Player.Me.CabType.Normal) {
                    _londonGamesLeft.gameObject.SetActive(false);
                    _yorkGamesLeft.gameObject.SetActive(false);
                }
                else {
                    // As with the tutorial flag, either the global key or the per-user key marks
                    // the present as seen; until then the panel stays closed.
                    if (!PlayerPrefs.HasKey("free_present") && !PlayerPrefs.HasKey("free_present" + Globals.Player.Myself.UserName)) { 
                        Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().ShowFreePresent();
                        return;
                    }
                    if (Util.IsGameHebrewLanguage()) {
                        // A count of 3 is shown in the highlight color; 0 shows the no-games text.
                        _londonGamesLeft.text = Globals.Player.Myself._freeGamesLondon != 0 ? "משחקים שנותרו : <color=#F3C120>" + Globals.Player.Myself._freeGamesLondon + "</color>" : "לא נותרו נסיעות";
                        _yorkGamesLeft.text = Globals.Player.Myself._freeGamesNewYork != 0 ? "משחקים שנותרו : <color=#F3C120>" + Globals.Player.Myself._freeGamesNewYork + "</color>" : "לא נותרו נסיעות";
                    }
                    else {
                        _londonGamesLeft.text = Globals.Player.Myself._freeGamesLondon != 0 ? "<color=#F3C120>" + Globals.Player.Myself._freeGamesLondon + "</color>Games Left: " : "No Games Left";
                        _yorkGamesLeft.text = Globals.Player.Myself._freeGamesNewYork != 0 ? "<color=#F3C120>" + Globals.Player.Myself._freeGamesNewYork + "</color>Games Left: " : "No Games Left";
                    }
                    // A day pass replaces the counter with a fixed pass label. This runs after the
                    // language branch, so it wins in both languages.
                    if (Globals.Player.Myself._cabStatus == Player.Me.CabType.Both_For_A_Day ||
                        Globals.Player.Myself._cabStatus == Player.Me.CabType.London_For_A_Day) {
                        _londonGamesLeft.text = "<color=#F3C120>מנוי ליום</color>";
                    }
                    if (Globals.Player.Myself._cabStatus == Player.Me.CabType.Both_For_A_Day ||
                        Globals.Player.Myself._cabStatus == Player.Me.CabType.NY_For_A_Day) {
                        _yorkGamesLeft.text = "<color=#F3C120>מנוי ליום</color>";
                    }
                }
                _york.interactable = true;
                _london.interactable = true;
                _bg.SetActive(true);
            }
        }

        /// <summary>
        /// Unlocks the buttons so the panel is usable the next time it is shown.
        /// </summary>
        public void Hide() {
            _london.interactable = true;
            _york.interactable = true;
            _bg.SetActive(false);
        }
    }
}
