namespace Code.Games.Trivia
{
    /// <summary>
    /// The London presenter. Declares no members of its own, so all behavior comes from
    /// Presentor.
    /// </summary>
    public class Benny : Presentor
    {
    }
}
