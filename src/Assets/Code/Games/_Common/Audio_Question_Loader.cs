/*
 * Requests trivia question lists from a server extension and passes the unwrapped reply to the
 * preview canvas. On enable it builds a one-entry handler table and subscribes to
 * Extension_Responder, and it unsubscribes on disable. The New York and London loaders send the
 * same multi_getQuestions call; they differ only by the london flag and the canvas setup they run.
 * The getQuestions_res reply is parsed in LoadQuestionsResults and handed to Show. A coroutine
 * walks a question list and requests speech synthesis for each question and answer, pausing one
 * second between requests.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using Assets.Code.Network;
using Code.Games.Trivia;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Assets.Code.Games._Common
{
    public class Audio_Question_Loader : MonoBehaviour, IResponse_Handler
    {
        /// <summary>
        /// Maps a response command name to its handler and is exposed through ResponseHandlers; it
        /// stays null until InitializeHandlers runs.
        /// </summary>
        private Dictionary<string, Action<object>> _responseHandlers;
        const string LOAD_QUESTIONS = "multi_getQuestions";
        const string LOAD_QUESTIONS_RES = "getQuestions_res";
        [SerializeField]
        private Questions_Answers_Preview _gameCanvas;

        public Dictionary<string, Action<object>> ResponseHandlers { get => _responseHandlers; set => _responseHandlers = value; }

        private void OnEnable()
        {
            // The table is built before subscribing, so it already exists by the time this object
            // is registered with the responder.
            InitializeHandlers();
            SubscribeToResponses();
        }

        private void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        public void SubscribeToResponses()
        {
            Extension_Responder.Instance.Subscribe(this);
        }
        public void UnsubscribeFromResponses()
        {
            Extension_Responder.Instance.Unsubscribe(this);
        }

        public void LoadNewYorkQuestions(bool roadblock)
        {
            Hashtable paramObj = new Hashtable();
            paramObj.Add("embed", false);
            // The questions and quiz flags are always opposite: with roadblock true the request
            // asks for the quiz list, and with false it asks for the question list.
            paramObj.Add("questions", !roadblock);
            paramObj.Add("quiz", roadblock);
            Comm.Get.SendExtension(LOAD_QUESTIONS, paramObj, "ExtManager", "json");
            // The canvas is prepared for the mode right after sending; the question data reaches
            // it through Show when getQuestions_res is handled.
            _gameCanvas.NewYorkSetup(roadblock);
        }

        public void LoadLondonQuestions(bool roadblock)
        {
            Hashtable paramObj = new Hashtable();
            paramObj.Add("embed", false);
            paramObj.Add("questions", !roadblock);
            paramObj.Add("quiz", roadblock);
            // This is the only difference from the New York request besides the setup call below.
            paramObj.Add("london", true);
            Comm.Get.SendExtension(LOAD_QUESTIONS, paramObj, "ExtManager", "json");
            _gameCanvas.LondonSetup(roadblock);
        }

        public void InitializeHandlers()
        {
            _responseHandlers = new Dictionary<string, Action<object>>
            {
                {LOAD_QUESTIONS_RES, LoadQuestionsResults },
            };
        }

        private void LoadQuestionsResults(object jsonDataObject)
        {
            var jsonData = jsonDataObject as JsonData;

            if (jsonData == null)
            {
                Debug.LogError("JsonData not found");
                return;
            }

            string jsonString = null;
            // The reply carries either questionList or quizList, and this takes questionList when
            // it is present.
            if (jsonData["questionList"] != null)
            {
                jsonString = Regex.Unescape(jsonData["questionList"].ToJson());
            }
            else 
            {
                jsonString = Regex.Unescape(jsonData["quizList"].ToJson());
            }

            // Regex.Unescape turns the escaped quotes back into plain quotes, and this line then
            // strips every remaining backslash, including any inside question text.
            jsonString = jsonString.Replace("\\", "");
            // This drops the first character, which for a string-valued list is the opening quote
            // that ToJson put around it.
            jsonString = jsonString.Remove(0, 1);
            JsonData data = JsonMapper.ToObject(new JsonReader(jsonString));
            _gameCanvas.Show(data);
        }

        /// <summary>
        /// For each item, it asks for the question text with slot -1, for a1 with slot 1, and for
        /// a2 to a4 with slots 2 to 4 when they are present. It waits one second after each
        /// request, so an item with only a1 takes two requests and two seconds. Unlike the other
        /// texts, a1 is not passed through FixSpeech.
        /// </summary>
        IEnumerator SaveSoundFields(JsonData data)
        {
            var waitShort = new WaitForSeconds(1.0f);
            int count = 0;
            foreach (JsonData item in data)
            {
                int id = int.Parse(item["i"].ToString());
                string speech = item["q"].ToString();
                speech = Text.FixSpeech(speech);
                // The manager is looked up again on every request instead of being cached.
                Object_Mapper.FindObjectOfType<Text_To_Speech_Manager>().SynthesizeFiles(id, speech, -1);
                ++count;
                yield return waitShort;
                string answer = item["a1"].ToString();

                Object_Mapper.FindObjectOfType<Text_To_Speech_Manager>().SynthesizeFiles(id, answer, 1);
                ++count;
                yield return waitShort;
                if (item["a2"] != null)
                {
                    answer = item["a2"].ToString();
                    answer = Text.FixSpeech(answer);
                    Object_Mapper.FindObjectOfType<Text_To_Speech_Manager>().SynthesizeFiles(id, answer, 2);
                    ++count;
                    yield return waitShort;
                }
                if (item["a3"] != null)
                {
                    answer = item["a3"].ToString();
                    answer = Text.FixSpeech(answer);
                    Object_Mapper.FindObjectOfType<Text_To_Speech_Manager>().SynthesizeFiles(id, answer, 3);
                    ++count;
                    yield return waitShort;
                }
                if (item["a4"] != null)
                {
                    answer = item["a4"].ToString();
                    answer = Text.FixSpeech(answer);
                    Object_Mapper.FindObjectOfType<Text_To_Speech_Manager>().SynthesizeFiles(id, answer, 4);
                    ++count;
                    yield return waitShort;
                }
            }
            // count is the total number of synthesis requests made across all items.
            Debug.LogError("count" + count);
        }
    }
}
