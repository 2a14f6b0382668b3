using System.Text;
using Assets.Code.Auxiliary;
using LitJson;
using RTLTMPro;
using UnityEngine;

namespace Assets.Code.Games._Common
{
    /// <summary>
    /// The question preview canvas: lists the questions (or quiz items) that Audio_Question_Loader
    /// asked the server for, each with its answers.
    /// </summary>
    public class Questions_Answers_Preview : MonoBehaviour
    {
        [SerializeField] private RTLTextMeshPro _title;
        [SerializeField] private Transform _content;
        [SerializeField] private RTLTextMeshPro _entryPrefab;

        public void NewYorkSetup(bool roadblock)
        {
            Setup("New York", roadblock);
        }

        public void LondonSetup(bool roadblock)
        {
            Setup("London", roadblock);
        }

        private void Setup(string city, bool roadblock)
        {
            _title.text = city + (roadblock ? " quiz" : " questions");
            _content.DestroyChildren();
        }

        /// <summary>
        /// One entry an item: its id and question ("i", "q"), then its answers "a1" to "a4", one a
        /// line.
        /// </summary>
        public void Show(JsonData data)
        {
            foreach (JsonData item in data)
            {
                var text = new StringBuilder(item["i"] + ". " + item["q"]);
                foreach (var key in new[] { "a1", "a2", "a3", "a4" })
                {
                    if (item[key] != null)
                    {
                        text.Append("\n" + item[key]);
                    }
                }
                Instantiate(_entryPrefab, _content).text = text.ToString();
            }
        }
    }
}
