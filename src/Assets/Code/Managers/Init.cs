using System;
using System.IO;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using Assets.Code.UI.Prompts;
using UnityEngine;

namespace Assets.Code.Managers
{
    /// <summary>
    /// Loads the XML files shipped in StreamingAssets/XML: the server of the chosen connection
    /// source, then the settings, the colours and the game chat phrases. A file that can't be read
    /// opens a prompt whose button tries the same step again.
    /// </summary>
    public class Init : MonoBehaviour
    {
        public void LoadServersXML(Action onLoaded)
        {
            var path = XmlPath("servers_" + General.CONNECTION_SOURCE.ToString().ToLowerInvariant());
            var response = XML.LoadXmlExternal(path);
            if (response == null || !response.Success)
            {
                Failed(path, () => LoadServersXML(onLoaded));
                return;
            }
            onLoaded();
        }

        /// <summary>
        /// Settings are read on every call; colours and chat phrases only once, since XML adds them
        /// to maps that are never cleared.
        /// </summary>
        public void LoadSettings(Action onLoaded)
        {
            var path = XmlPath("settings");
            try
            {
                XML.ExtractSettingsXml(File.ReadAllText(path));
                if (XML.ColorMap.Count == 0)
                {
                    path = XmlPath("colors");
                    XML.ExtractColorsXml(File.ReadAllText(path));
                }
                if (XML.TrivaChatGame.Count == 0)
                {
                    path = XmlPath("chat_game");
                    XML.ExtractTriviaChatXml(File.ReadAllText(path), ChatType.Game);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Failed(path, () => LoadSettings(onLoaded));
                return;
            }
            onLoaded();
        }

        private static string XmlPath(string name)
        {
            return Path.Combine(Application.streamingAssetsPath, "XML", name + ".xml");
        }

        private void Failed(string path, Action retry)
        {
            Debug.LogError("XML not loaded: " + path);
            UI_Manager.Instance.GetPrompt<Prompt_Accept>((n) => n.Setup(Server_Errors.XML_DOWN, () => retry(), () => retry(), "נסו שוב", false, false));
        }
    }
}
