/*
 * Immutable pair of a user id and user name, set once in the constructor and exposed read-only.
 */
namespace Assets.Code.Games.Trivia {
    public class User_Left {
        private readonly int _userId;
        private readonly string _username;

        public User_Left(int userId, string username) {
            _userId = userId;
            _username = username;
        }

        public int UserId {
            get { return _userId; }
        }

        public string Username {
            get { return _username; }
        }
    }
}
