/*
 * Grades a spoken answer against the possible answers and returns a Star_Data with 0 to 3 stars
 * and a 1-based index of the matched answer, where index 0 means no match. Both sides are
 * lowercased and passed through RemoveSpecialCharacters before comparing. An exact match wins at
 * once; failing that, a match with one of the alternatives; failing that, the best similarity
 * score above 0.5.
 */
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using UnityEngine;
namespace Assets.Code.Games.Trivia
{
    public class Star_Calculator_Manager 
    {
        public Star_Data GetStarsAmount(Speech_Answer spokenAnswer , List<string> answers)
        {
            // A purely numeric answer is replaced by Util.Text.ConvertWholeNumber's result before
            // comparing, and the returned SpokenWord carries the replaced text.
            bool isNumber = int.TryParse(spokenAnswer.Answer, out var num);
            if (isNumber)
            {
                spokenAnswer.Answer = Util.Text.ConvertWholeNumber(num.ToString());
            }
                
            // max holds the best accepted similarity across both star bands, so a later weaker
            // score never replaces an earlier stronger one.
            double max = 0;
            int indexOfMax = -1;
            int stars = 0;
            // Index of the first answer equal to any alternative; once set, later matches do not
            // overwrite it.
            int indexOfAlternative = -1;

            for (var index = 0; index < answers.Count; index++)
            {
                var answer = answers[index];

                var spoken = spokenAnswer.Answer.ToLower()
                    .RemoveSpecialCharacters();
                var original = answer.ToLower()
                    .RemoveSpecialCharacters();

                // An exact match returns 3 stars immediately, even if an earlier answer already
                // matched an alternative or scored well.
                if (original == spoken)   
                { 
                    return new Star_Data(3, index + 1, spokenAnswer.Answer);
                }
                
                //First if state checks if the spoken answer is actually an alternative of the 
                // correct answer, and if so awards 2 stars
                if (spokenAnswer.AlternativeAnswers.Count > 0)
                {
                    for (int i = 0; i < spokenAnswer.AlternativeAnswers.Count; i++)
                    {
                        var alternative = spokenAnswer.AlternativeAnswers[i]
                            .ToLower()
                            .RemoveSpecialCharacters();
                    
                        if (original == alternative && indexOfAlternative == -1)   
                        { 
                            indexOfAlternative = index;
                        }
                    }
                }

                // If answer 1 scores 0.8 and answer 2 scores 0.6, answer 1 sets max to 0.8 with 2
                // stars, and answer 2 fails max < accuracy, so the result is 2 stars at index 1.
                double accuracy = Util.Text.CalculateSimilarity(spoken, original);
                
                //Second if state awards 2 stars if the spoken answer is similar enough to 
                // the answer
                if (accuracy >= 0.75f) 
                {
                    // A score of exactly 0.75 counts for two stars, while exactly 0.5 earns
                    // nothing because the lower test is strict.
                    if (max < accuracy)
                    {
                        max = accuracy;
                        indexOfMax = index;
                        stars = 2;
                    }
                }
                //Last if state awards 1 star if the spoken answer is similar enough to the answer 
                //but not enough to get 2 stars
                else if (accuracy > 0.5f)
                {
                    if (max < accuracy)
                    {
                        max = accuracy;
                        indexOfMax = index;
                        stars = 1;
                    }
                }
                
            }


            // An alternative match outranks similarity and returns 2 stars even when similarity
            // favoured a different answer.
            if (indexOfAlternative != -1)
                return new Star_Data(2, indexOfAlternative + 1, spokenAnswer.Answer);

            if (indexOfMax != -1)
                return new Star_Data(stars, indexOfMax + 1, spokenAnswer.Answer);
            
            return new Star_Data(0, 0, spokenAnswer.Answer);
        }

        private int SetStarsAmount(double accuracy)
        {
            if (accuracy == 1)
            {
               return 3;
            }
            if (accuracy < 1 && accuracy >= .75)
            {
                return 2;
            }
            if (accuracy > .4f && accuracy < .75)
            {
                return 1;
            }

            return 0;
        }
    }
}
