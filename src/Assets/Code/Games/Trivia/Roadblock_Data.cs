/*
 * Holds one roadblock question's data. The answer arrives Base64-encoded and is decoded as UTF-8
 * in the constructor; a null answer leaves Answer null. Keyboard details are optional: Spaces and
 * AnswerLength stay null until KeyboardRoadblock is called.
 */
using System;
using System.Collections.Generic;

using static Assets.Code.Auxiliary.Util;

namespace Assets.Code.Games.Trivia
{
    public class Roadblock_Data
    {
        private readonly int _id;
        private readonly string _question, _answer, _upgrade;

        private readonly bool _lastQuestion;

        private int? _answerLength;
        private List<int> _spaces;

        public Roadblock_Data(int id, string question, string answer, string upgrade, bool lastQuestion)
        {
            _id = id;
            _question = question;
            _upgrade = upgrade;
            _lastQuestion = lastQuestion;
            if (answer != null)
                _answer = Crypto.Base64Decode(answer, "utf-8");
        }

        /// <summary>
        /// Parses a comma-separated list of integers; for example, "3,7" gives Spaces [3, 7]. An
        /// empty string leaves Spaces null rather than an empty list. int.Parse throws on any entry
        /// that is not a number, and a null spaceArray throws at Equals.
        /// </summary>
        public void KeyboardRoadblock(string spaceArray, int roadblockAnswerLength)
        {
            _answerLength = roadblockAnswerLength;

            if (spaceArray.Equals(string.Empty) == false)
            {
                _spaces = new List<int>();
                foreach (var space in spaceArray.Split(','))
                {
                    _spaces.Add(int.Parse(space));
                }
            }
        }

        public List<int> Spaces
        {
            get { return _spaces; }
        }

        public string Question
        {
            get { return _question; }
        }

        public string Answer
        {
            get { return _answer; }
        }

        public string Upgrade
        {
            get { return _upgrade; }
        }

        public int Id
        {
            get { return _id; }
        }

        public int? AnswerLength
        {
            get { return _answerLength; }
        }

        public bool LastQuestion
        {
            get { return _lastQuestion; }
        }
    }
}
