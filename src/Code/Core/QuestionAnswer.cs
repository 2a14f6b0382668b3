namespace Code.Core
{
    /// <summary>
    /// A question as the server keeps it: id, text, up to four answers, the correct answer's
    /// index, level and map, and whether it is a question or a quiz item.
    /// </summary>
    public class QuestionAnswer
    {
        public int Id { get; }
        public string Question { get; }
        public string[] Answers { get; }
        public int CorrectAnswerIndex { get; }
        public int Level { get; }
        public string Map { get; }
        public bool IsQuestion { get; }
        public bool IsQuiz { get; }

        public QuestionAnswer(int id, string question, string answer1, string answer2, string answer3, string answer4,
            int correctAnswerIndex, int level, string map, bool isQuestion, bool isQuiz)
        {
            Id = id;
            Question = question;
            Answers = new[] { answer1, answer2, answer3, answer4 };
            CorrectAnswerIndex = correctAnswerIndex;
            Level = level;
            Map = map;
            IsQuestion = isQuestion;
            IsQuiz = isQuiz;
        }
    }
}
