/*
 * Holds one round's outcome as built by Picture_Mode_Manager.EndRound: each player's personal
 * status, the overall status and the local player's star count.
 */
using System.Collections.Generic;

namespace Assets.Code.Games.Trivia.Game_Modes
{
    public class Round_Result
    {
        private Dictionary<Player_Behaviour, Round_Status_Personal> _playersStatus;
        private Round_Status_All _roundResult;
        private int _stars;

        /// <summary>
        /// Read-only after construction, unlike the two settable properties below; it is 0 when the
        /// local player had no answer entry.
        /// </summary>
        public int Stars { get => _stars;}

        public Round_Result(Dictionary<Player_Behaviour, Round_Status_Personal> playersStatus, Round_Status_All roundResult, int stars)
        {
            _stars = stars;
            _playersStatus = playersStatus;
            _roundResult = roundResult;
        }

        public Dictionary<Player_Behaviour, Round_Status_Personal> PlayersStatus { get => _playersStatus; set => _playersStatus = value; }
        public Round_Status_All RoundResult { get => _roundResult; set => _roundResult = value; }
    }
}
