/*
 * Pairs a username with a game string; both are set once in the constructor and only read
 * afterwards.
 */
namespace Assets.Code.UI
{
    public class Invitee_User
    {
        private string _username;
        private string _game;
        
        public Invitee_User(string username, string game)
        {
            _username = username;
            _game = game;
        }
        
        public string Username => _username;
        
        public string Game => _game;
    }
}
