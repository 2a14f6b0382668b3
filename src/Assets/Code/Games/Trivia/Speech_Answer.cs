/*
 * Holds one recognised speech result: the main answer, a word list that starts with that answer,
 * alternative answers that callers fill through AlternativeAnswers, and the recording time given
 * at construction. Star_Calculator_Manager reads Answer and AlternativeAnswers to grade it.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Auxiliary;
using UnityEngine;

namespace Assets.Code.Games.Trivia
{
    public class Speech_Answer 
    {
        private string _answer;
        private int _time;
        private List<string> _words = new List<string>();
        private List<string> _alternativeAnswers = new List<string>();

        public Speech_Answer(int recordingTime)
        {
            _time = recordingTime;
        }

        public void AddMainAnswer(string answer)
        {
            // Sets the main answer and also appends it to the word list so GetAnswers includes it;
            // calling twice appends both values, but Answer keeps only the last.
            _answer = answer;
            _words.Add(answer);
        }

        public void AddWord(string word)
        {
            _words.Add(word);
        }
        public void AddAlternative(string alternative)
        {
            _words.Add(alternative);
        }

        public string Answer
        {
            get { return _answer; }
            set { _answer = value; }
        }
        
        public string GetAnswers()
        {
            // Deduplicates _words in place, keeping first occurrences in order, then joins with
            // commas: main "cat" plus words "cat" and "dog" gives "cat,dog". Because the field is
            // replaced, Words returns the deduplicated list afterwards.
            _words = _words.Distinct().ToList();
            return string.Join(",", _words);
        } 

        public List<string> Words
        {
            get { return _words ; }
        }

        public List<string> AlternativeAnswers
        {
            // Returns the live list, so items callers add are exactly what the star calculation
            // sees.
            get { return _alternativeAnswers; }
        }

        public int Time
        {
            get { return _time; }
            set { _time = value; }
        }
  
    }
}
