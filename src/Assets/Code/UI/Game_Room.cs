/*
 * Holds one lobby room's listing data, set once in the constructor and exposed through get-only
 * properties; Room_Entry_Panel reads it to fill its labels, price and join request.
 */
using Assets.Code.Games._Common;


namespace Assets.Code.UI
{
    public class Game_Room
    {
        private readonly int _roomId;
        private readonly string _username; //name dispoayed at the top, scalable
        /// <summary>
        /// Sent as nameExtended in the join request that Room_Entry_Panel builds.
        /// </summary>
        private readonly string _databaseId;
        private readonly bool _isPrivate;
        private readonly int _rank; // -zero to not show and add game
        private readonly Game_Type _gameType; //london or york
        /// <summary>
        /// Not readonly, yet nothing here changes it after construction; live counts go to
        /// Room_Entry_Panel.ChangeUserCount instead.
        /// </summary>
        private int _usersCount; //0-4
        private string _destination;

        public Game_Room(int roomId, string username, string databaseId, bool privateGameInvited, int rank, Game_Type gameType, int usersCount, string destination)
        {
            _roomId = roomId;
            _username = username;
            _databaseId = databaseId;
            // A true value makes the room's entry panel run its looping highlight.
            _isPrivate = privateGameInvited;
            _rank = rank;
            _gameType = gameType;
            _usersCount = usersCount;
            _destination = destination;
        }

        public string Username => _username;

        public string DatabaseId => _databaseId;

        public bool IsPrivate => _isPrivate;

        public int Rank => _rank;

        public int RoomId => _roomId;

        public Game_Type GameType => _gameType;

        public int UsersCount => _usersCount;

        public string Destination => _destination;
    }
}
