/*
 * Scores how alike two strings are, from 1.0 for identical to 0.0, using a dynamic-programming
 * edit distance. CalculateSimilarity handles null, empty and equal input itself, so it calls
 * ComputeLevenshteinDistance only for two different non-empty strings.
 */
using System;
using UnityEngine;

namespace Assets.Code.Games.Trivia {
    public class Word_Similarity : MonoBehaviour {
        /// <summary>
        /// Null or empty input returns 0 and equal strings return their length before any table is
        /// built.
        /// </summary>
        private int ComputeLevenshteinDistance(string source, string target) {
            if ((source == null) || (target == null)) {
                return 0;
            }

            if ((source.Length == 0) || (target.Length == 0)) {
                return 0;
            }

            if (source == target) {
                return source.Length;
            }
            int sourceWordCount = source.Length;
            int targetWordCount = target.Length;

            // Step 1
            if (sourceWordCount == 0)
            {
                return targetWordCount;
            }

            if (targetWordCount == 0)
            {
                return sourceWordCount;
            }

            // distance[i, j] holds the edits needed to turn the first i characters of source into
            // the first j of target. Row 0 and column 0 are filled with 0..n, the cost of
            // inserting or deleting everything.
            int[,] distance = new int[sourceWordCount + 1, targetWordCount + 1];

            // Step 2
            for (int i = 0; i <= sourceWordCount; distance[i, 0] = i++)
            {
            }

            for (int j = 0; j <= targetWordCount; distance[0, j] = j++)
            {
            }

            for (int i = 1; i <= sourceWordCount; i++)
            {
                for (int j = 1; j <= targetWordCount; j++)
                {
                    // Step 3
                    int cost = (target[j - 1] == source[i - 1]) ? 0 : 1;

                    // Step 4

                    distance[i, j] = Math.Min(Math.Min(distance[i - 1, j] + 1, distance[i, j - 1] + 1), distance[i - 1, j - 1] + cost);
                }
            }

            return distance[sourceWordCount, targetWordCount];
        }

        // Returns one minus the Levenshtein distance of the two strings divided by the
        // length of the longer string: 1 means the strings are identical and 0 means
        // they have nothing in common.
        private double CalculateSimilarity(string source, string target)
        {
            if ((source == null) || (target == null))
            {
                return 0.0;
            }            

            if ((source.Length == 0) || (target.Length == 0))
            {
                return 0.0;
            }

            if (source == target)
            {
                return 1.0;
            }

            int stepsToSame = ComputeLevenshteinDistance(source, target);
            // For "kitten" and "sitting" the distance is 3 and the longer length is 7, so the
            // result is 1 - 3/7 ≈ 0.571.
            return (1.0 - ((double)stepsToSame / (double)Math.Max(source.Length, target.Length)));
        }
    }
}
