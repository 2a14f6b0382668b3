/*
 * Holds one trivia participant's seat data: display name, position, server user id, SmartFox User,
 * and owner and playing flags. The two constructors cover two cases: a bare name with an owner
 * flag, or a SmartFox User whose name is copied in.
 */
using SmartFoxClientAPI.Data;
using UnityEngine.UI;

namespace Assets.Code.Games.trivia
{
    public class Player
    {
        private string name;
        private int position;
        private int userId;
        private User user;
        private bool owner;
        private bool playing;
        public bool Playing { get => playing; set => playing = value; }
        public int UserId { get => userId; set => userId = value; }
        public User User { get => user; set => user = value; }


        /// <summary>
        /// Builds a player with no User attached, so UserId stays 0 and User stays null.
        /// </summary>
        public Player(string name, int position, bool owner)
        {
            this.name = name;
            this.position = position;
            this.owner = owner;
        }

        /// <summary>
        /// The name is read from the User once here and not refreshed later; Owner stays false.
        /// </summary>
        public Player(User user, int position, int userId)
        {
            this.name = user.GetName();
            this.position = position;
            this.userId = userId;
            this.user = user;
        }

        public string Name { get => name; set => name = value; }
        public int Position { get => position; set => position = value; }
        public bool Owner { get => owner; set => owner = value; }

        public override string ToString()
        {
            return
                "Name: " + this.name + ", Position: " + this.position + ", UserId: " + this.userId + ", User: " + this.user + ", Owner: " +
                this.owner;
        }
    }
}
