/*
 * Immutable result of grading a spoken answer: the star count, the 1-based index of the matched
 * answer with 0 meaning none, and the spoken text as it was compared.
 */
using Assets.Code.Auxiliary;

namespace Assets.Code.Games.Trivia
{
    public class Star_Data
    {
        private readonly int _stars;
        private readonly int _index;
        private readonly string _spokenWord;

        public Star_Data(int stars, int index, string spokenWord)
        {
            _stars = stars;
            _index = index;
            _spokenWord = spokenWord;
        }

        public int Stars
        {
            get
            {
                return _stars;
            }
        }
        
        public int Index
        {
            get
            {
                return _index;
            }
        }
        
        public string SpokenWord
        {
            get
            {
                return _spokenWord;
            }
        }


    }
}
