/*
 * Carries one game's end results: total and average stars, coins, _mikcash, stored highscore,
 * bonus coins, multiplier and game type. All values are set through the constructor and read
 * through properties, but the fields are also public and writable.
 */
using Assets.Code.Games._Common;

namespace Code.Games.Trivia
{
    public class End_Game_Data
    {
        public int _starsTotal;
        public int _starsAverage;
        public int _coins;
        public int _mikcash;
        public int _highscore;
        public int _bonusCoins; 
        public Game_Type _gameType;
        public Game_Type GameType => _gameType;
        /// <summary>
        /// The default of 1 is always replaced, because the constructor assigns _multiplier from
        /// its argument.
        /// </summary>
        public int _multiplier = 1;
        
        public End_Game_Data(int starsTotal, int starsAverage, int coins, int mikcash, 
            int highscore, int bonusCoins, int multiplier, Game_Type gameType)
        {
            _starsTotal = starsTotal;
            _starsAverage = starsAverage;
            _coins = coins;
            _mikcash = mikcash;
            _highscore = highscore;
            _bonusCoins = bonusCoins;
            _multiplier = multiplier;
            _gameType = gameType;
        }
        
        public int StarsTotal => _starsTotal;
        public int StarsAverage => _starsAverage;
        public int Coins => _coins;
        public int Mikcash => _mikcash;
        public int Multiplier => _multiplier;
        public int Highscore => _highscore;
        public int BonusCoins => _bonusCoins;
        /// <summary>
        /// Only a strictly greater total counts. With 12 stars against a highscore of 12, this is
        /// false.
        /// </summary>
        public bool IsHighScore => _starsTotal > _highscore;
    }
}
