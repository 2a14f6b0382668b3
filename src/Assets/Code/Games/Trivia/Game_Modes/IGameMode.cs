using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Games._Common;
using LitJson;
using UnityEngine;

namespace Assets.Code.Games.Trivia.Game_Modes
{
    /// <summary>
    /// A quiz game mode as the board, the timer and the game logic drive it. Trivia_Manager
    /// implements it for every mode.
    /// </summary>
    public interface IGameMode
    {
        void SetupMode();
        Game_Type GetGameType();
        Game_Name GetGameName();
        void SetGameName(Game_Name gameName);
        void SetPlayers(Hashtable playersList);
        Recording_Button GetMicrophone();

        void BeginRound(JsonData jsonData);
        Round_Result EndRound(JsonData jsonData);
        void QuestionAnswered(Speech_Answer answer);
        void SendAnswer(int index);
        void NoAnswerFound();
        void HighlightAnswer(int answer, int stars);
        void SetCorrectAnswer(int index, bool right);
        void Halve(int[] indexes);

        string GetQuestion();
        List<string> GetAnswers();
        void AnimateQuestion(bool animateIn);
        void PlayQuestionVoice(Action<AudioClip> action);
        void SpeakWord(int index, Action<AudioClip> action);
        void Hide();

        /// <summary>
        /// Called with the question alone to show a tutorial text; the mode then leaves the
        /// answers as they are.
        /// </summary>
        void SetTutorialQuestion(string question, string[] answers = null, float delayTime = 0);

        void SetPicturesRoadblock(Roadblock_Data data);
        void ShowPicturesRoadblock();
        void PicturesRoadblockCorrect();
        void PicturesRoadblockIncorrect(float delay, string spokenAnswer);
        void PicturesSetRelevantAnswer(string relaventAnswer);
    }
}
