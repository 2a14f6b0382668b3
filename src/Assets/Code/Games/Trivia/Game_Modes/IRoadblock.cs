namespace Assets.Code.Games.Trivia.Game_Modes
{
    /// <summary>
    /// A city's roadblock (bonus round) panel. The board picks one per game and the shared
    /// Roadblock_Manager hides it when the round ends.
    /// </summary>
    public interface IRoadblock
    {
        /// <summary>
        /// True while a roadblock round takes answers.
        /// </summary>
        bool Roadblock { get; }

        void InitManager(Roadblock_Manager manager);
        void SetupRoadblock(Roadblock_Data data);
        void SetData(Roadblock_Data data);
        void StartRoadblock();
        void StartRoadblockPictures();
        bool SendYorkRoadblockAnswer(Speech_Answer spokenAnswer);
        void RoadblockPassed(bool allPassed = false);
        void RoadBlockFailed(bool millionQuestion);
        void SuccessPictures();
        float FailedPictures(bool millionQuestion);
        void Retry();
        void Hide();
    }
}
