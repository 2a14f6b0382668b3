/*
 * Parses XML strings into the app's static configuration. The colour and chat parsers fill static
 * dictionaries keyed by each element's integer id and return an XML_Response saying whether
 * anything was found. These dictionaries are never cleared here, so entries from earlier calls
 * count too. The settings parser copies store URLs and version numbers into General and
 * Game_Manager. LoadXmlExternal reads a document from a URL into a shared XmlDocument and passes
 * its text to ExtractServerXml, which hands the server host and port to Executor so they are set
 * on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using Assets.Code.Network;
using UnityEngine;
using UnityEngine.UI;
using static Assets.Code.Network.Comm;

namespace Assets.Code.Managers
{
    public static class XML
    {
        /// <summary>
        /// Colour value for each element id, filled by ExtractColorsXml.
        /// </summary>
        public static Dictionary<string, string> ColorMap = new Dictionary<string, string>();

        public static Dictionary<string, string> TrivaChatLobby = new Dictionary<string, string>();

        public static Dictionary<string, string> TrivaChatGame = new Dictionary<string, string>();

        public static Dictionary<string, string> GameshowChat = new Dictionary<string, string>();

        /// <summary>
        /// Shared by every LoadXmlExternal call; each Load replaces its contents.
        /// </summary>
        static XmlDocument result = new XmlDocument();

        public static XML_Response ExtractColorsXml(string xmlContent)
        {
            using (StringReader xmlStringReader = new StringReader(xmlContent))
            {
                XPathDocument xpathDocument = new XPathDocument(xmlStringReader);
                XPathNavigator xpathNavigator = xpathDocument.CreateNavigator();
                // The moves go to the root element and then its first element child, which the
                // loop handles before MoveToNext steps to the following ones.
                xpathNavigator.MoveToFirstChild();
                bool onFirst = xpathNavigator.MoveToChild(XPathNodeType.Element);
                while (onFirst || xpathNavigator.MoveToNext(XPathNodeType.Element))
                {
                    onFirst = false;
                    // When parsing fails, the error is logged but id is left at 0, so the element
                    // is still stored under "0".
                    if (!int.TryParse(xpathNavigator.GetAttribute("id", string.Empty), out int id))
                    {
                        Debug.LogError("Element without ID: " + xpathNavigator.OuterXml + "\n\n" + xpathNavigator.InnerXml);
                    }
                    // Add throws on an id already in ColorMap, including one from an earlier call.
                    // The catch logs it and the loop continues with the next element.
                    try
                    {
                        // Relative path: the color child of the current element. Elements without
                        // one add nothing.
                        var colorNode = xpathNavigator.SelectSingleNode("color");
                        if (colorNode != null)
                        {
                            ColorMap.Add(id.ToString(), colorNode.Value);
                        }
                    }
                    catch (Exception)
                    {
                        Debug.Log("error!");
                    }
                }
                if (ColorMap.Count == 0)
                {
                    return new XML_Response(false, "not_found");
                }
                return new XML_Response(true, null);
            }
        }

        /// <summary>
        /// Works on the first child of the root element, whose children hold the settings. Nothing
        /// changes unless all twelve nodes below are present, although only the URL, version and
        /// WIN entries are read.
        /// </summary>
        public static void ExtractSettingsXml(string xmlContent)
        {
            using (StringReader xmlStringReader = new StringReader(xmlContent))
            {
                XPathDocument xpathDocument = new XPathDocument(xmlStringReader);
                XPathNavigator xpathNavigator = xpathDocument.CreateNavigator();
                xpathNavigator.MoveToFirstChild();
                xpathNavigator.MoveToFirstChild();

                var forceUpdateNode = xpathNavigator.SelectSingleNode("forceupdate");
                var forceVersionNode = xpathNavigator.SelectSingleNode("forceversion");
                var forceUpdateIOSNode = xpathNavigator.SelectSingleNode("forceupdateIOS");
                var forceVersionIOSNode = xpathNavigator.SelectSingleNode("forceversionIOS");
                var forceUpdateWINNode = xpathNavigator.SelectSingleNode("forceupdateWIN");
                var forceVersionWINNode = xpathNavigator.SelectSingleNode("forceversionWIN");
                var versionNode = xpathNavigator.SelectSingleNode("version");
                var googlePlayNode = xpathNavigator.SelectSingleNode("googleplay");
                var appStoreNode = xpathNavigator.SelectSingleNode("appstore");
                var windowsNode = xpathNavigator.SelectSingleNode("windows");
                var storeReadyNode = xpathNavigator.SelectSingleNode("storeReady");
                var storeReadyIOSNode = xpathNavigator.SelectSingleNode("storeReadyIOS");

                if (storeReadyIOSNode != null && storeReadyNode != null && forceUpdateNode != null && forceVersionIOSNode != null
                     && forceUpdateIOSNode != null && versionNode != null && forceVersionNode != null && forceVersionWINNode != null
                      && forceUpdateWINNode != null && googlePlayNode != null && appStoreNode != null && windowsNode != null)
                {
                    General.GOOGLE_PLAY_URL = googlePlayNode.InnerXml;
                    General.APP_STORE_URL = appStoreNode.InnerXml;
                    General.WINDOWS_URL = windowsNode.InnerXml;

                    // A missing or unparsable version gives 0, which leaves VersionXml unchanged.
                    _ = float.TryParse(versionNode.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out float version);
                    try
                    {
                        if (version != 0)
                        {
                            Object_Mapper.FindObjectOfType<Game_Manager>().VersionXml = version;
                        }
                        _ = float.TryParse(forceVersionWINNode.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out float forceVersionXML);
                        if (forceVersionXML != 0)
                        {
                            Object_Mapper.FindObjectOfType<Game_Manager>().ForceVersionXml = forceVersionXML;
                        }
                        // For example, with AppVersion 1.2, forceversionWIN "1.5" and
                        // forceupdateWIN "true", ForceUpdate is set. The comparison is
                        // case-sensitive, so "True" does nothing.
                        if (forceUpdateWINNode.InnerXml.Equals("true"))
                        {
                            if (Object_Mapper.FindObjectOfType<Game_Manager>().AppVersion < forceVersionXML)
                            {
                                Object_Mapper.FindObjectOfType<Game_Manager>().ForceUpdate = true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception, such as no Game_Manager being found, ends parsing
                        // silently; the URLs already set stay.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// DTDs are ignored while reading from the URL. Any failure is logged and yields null
        /// rather than an XML_Response.
        /// </summary>
        public static XML_Response LoadXmlExternal(string url)
        {
            Func<string, XML_Response> extract = ExtractServerXml;
            try
            {
                using (XmlReader reader = XmlReader.Create(url, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                {
                    result.Load(reader);
                }
                // The loaded document is turned back into text and parsed again by
                // ExtractServerXml.
                return extract.Invoke(result.InnerXml);
            }
            catch (Exception e)
            {
                Debug.LogError("e" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Expects ip and port as children of the first child of the root element.
        /// </summary>
        public static XML_Response ExtractServerXml(string xmlContent)
        {
            using (StringReader xmlStringReader = new StringReader(xmlContent))
            {
                XPathDocument xpathDocument = new XPathDocument(xmlStringReader);
                XPathNavigator xpathNavigator = xpathDocument.CreateNavigator();
                xpathNavigator.MoveToFirstChild();
                xpathNavigator.MoveToFirstChild();

                var ip = xpathNavigator.SelectSingleNode("ip");
                var port = xpathNavigator.SelectSingleNode("port");

                if (ip != null && port != null)
                {
                    // Success is returned before SetServerDetails runs in a later Update, so
                    // InitialHost and InitialPort are still unset when this method returns.
                    Executor.QueueExecution(SetServerDetails, new object[] { ip, port });
                    return new XML_Response(true, null);
                }
            }

            return new XML_Response(false, "not_found");
        }

        /// <summary>
        /// Expects the two-navigator array built in ExtractServerXml. int.Parse throws when the
        /// port text is not an integer: "9339" works, but "9339a" throws.
        /// </summary>
        private static void SetServerDetails(object parameters)
        {
            var parametersArray = parameters as object[];
            XPathNavigator ipNavigator = (XPathNavigator)parametersArray[0];
            XPathNavigator portNavigator = (XPathNavigator)parametersArray[1];
            InitialHost = ipNavigator.InnerXml;
            InitialPort = int.Parse(portNavigator.InnerXml);
        }

        public static XML_Response ExtractTriviaChatXml(string xmlContent, ChatType type)
        {
            using (StringReader xmlStringReader = new StringReader(xmlContent))
            {
                XPathDocument xpathDocument = new XPathDocument(xmlStringReader);
                XPathNavigator xpathNavigator = xpathDocument.CreateNavigator();
                var node = xpathNavigator.SelectSingleNode("//menu");
                // Collects every item element at any depth below the document node, wherever menu
                // sits.
                var nodes = xpathNavigator.SelectDescendants("item", "", false);
                foreach (XPathNavigator w in nodes)
                {
                    // Items without an integer id are logged and skipped.
                    if (!int.TryParse(w.GetAttribute("id", string.Empty), out int id))
                    {
                        Debug.LogError("Element without ID: " + w.OuterXml + "\n\n" + w.InnerXml);
                    }
                    else
                    {
                        var itemElement = w.CreateNavigator();
                        // Add throws on an id already in the chosen dictionary, including one from
                        // an earlier call, and nothing here catches it.
                        if (type == ChatType.Game)
                        {
                            TrivaChatGame.Add(id.ToString(), itemElement.GetAttribute("lbl", string.Empty));
                        }
                        else if (type == ChatType.Lobby)
                        {
                            TrivaChatLobby.Add(id.ToString(), itemElement.GetAttribute("lbl", string.Empty));
                        }
                        else if (type == ChatType.GameShow)
                        {
                            GameshowChat.Add(id.ToString(), itemElement.GetAttribute("lbl", string.Empty));
                        }
                    }
                }
                // GameShow and any other type fall through to a false result with no message, even
                // when entries were added.
                if (type == ChatType.Game)
                {
                    if (TrivaChatGame.Count == 0)
                    {
                        return new XML_Response(false, "not_found");
                    }

                    return new XML_Response(true, null);
                }
                else if (type == ChatType.Lobby)
                {
                    if (TrivaChatLobby.Count == 0)
                    {
                        return new XML_Response(false, "not_found");
                    }

                    return new XML_Response(true, null);
                }

                return new XML_Response(false, null);
            }
        }
    }
}
