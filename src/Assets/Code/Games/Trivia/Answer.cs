namespace Assets.Code.Games.Trivia
{
    /// <summary>
    /// Represents answer consisting of status and user id.
    /// </summary>
    public class Answer
    {
        #region Private Fields
        /// <summary>
        /// All fields are readonly, so an Answer cannot change after construction.
        /// </summary>
        private readonly int _status;
        private readonly int _userId;
        private readonly int _stars;
        #endregion

        #region Construction
        /// <summary>
        /// Initialize a new instance of Answer class.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="userId"></param>
        public Answer(int status, int userId, int stars)
        {
            _status = status;
            _userId = userId;
            _stars = stars;
        }

        /// <summary>
        /// This overload leaves Stars at the int default of 0.
        /// </summary>
        public Answer(int status, int userId)
        {
            _status = status;
            _userId = userId;
        }
        #endregion

        #region Properties

        public int Status
        {
            get { return _status; }
        }

        public int Stars
        {
            get { return _stars; }
        }

        public int UserId
        {
            get { return _userId; }
        }
        #endregion
    }
}
