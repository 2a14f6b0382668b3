namespace Code.Prizes
{
    /// <summary>
    /// The way a rank-up reward is claimed from the server.
    /// </summary>
    public interface IClaim
    {
        void Claim();
    }
}
