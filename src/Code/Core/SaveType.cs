namespace Code.Core
{
    /// <summary>
    /// What the speech files of a question set are made for: the questions alone, or their
    /// answers too.
    /// </summary>
    public enum SaveType
    {
        QuestionsOnly = 0,
        QuestionsAndAnswers = 1,
    }
}
