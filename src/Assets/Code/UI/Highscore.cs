/*
 * Immutable highscore record holding a name, user id, score and an equipped string, each exposed
 * by a read-only property.
 */
namespace Assets.Code.UI
{
    /// <summary>
    /// Represents a user highscore.
    /// </summary>
    public class Highscore
    {
        #region Private Fields
        private readonly string _name;
        /// <summary>
        /// Stored as given and returned unchanged by Equipped; no format is checked here.
        /// </summary>
        private readonly string _equipped;
        private readonly int _userId;
        /// <summary>
        /// Score is stored as passed; no range is enforced.
        /// </summary>
        private readonly int _score;
        #endregion

        #region Construction
        /// <summary>
        /// Initialize a new instance of Highscore class.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="userId"></param>
        /// <param name="score"></param>
        public Highscore(string name, int userId, int score, string equipped)
        {
            // Constructor arguments arrive as name, userId, score, equipped, which differs from
            // the field order; callers must follow the parameter order.
            _name = name;
            _userId = userId;
            _score = score;
            _equipped = equipped;
        }
        #endregion

        #region Properties
        public string Name
        {
            get { return _name; }
        }

        public string Equipped
        {
            get { return _equipped; }
        }

        public int Score
        {
            get { return _score; }
        }

        public int UserId
        {
            get { return _userId; }
        }
        #endregion
    }
}
