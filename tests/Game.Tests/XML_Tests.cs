/*
 * Runs XML's parsers on the shipped StreamingAssets/XML files and on hand-edited variants,
 * checking where the parsed values end up. Tests that need the game running first boot a player
 * session and look up its Game_Manager. Parsed values land in shared static state (Comm's initial
 * host and port, XML's colour and chat dictionaries). Each test resets that state before asserting
 * on it.
 */
using System;
using System.IO;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.Network;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// XML's parsing of the files shipped in StreamingAssets/XML.
    /// </summary>
    public class XML_Tests
    {
        /// <summary>
        /// Reads the file from the test output folder, so the XML files must be copied there on
        /// build.
        /// </summary>
        private static string Shipped(string name) =>
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "XML", name + ".xml"));

        private static Game_Manager Boot()
        {
            // Each boot gets a new empty temp directory as its data folder.
            new Player_Session(new StringWriter()).Start(new[] { "--data", Directory.CreateTempSubdirectory().FullName });
            // One engine frame runs before the lookup, so objects created by Start have had a
            // frame.
            Engine_Loop.Frame();
            return UnityEngine.Object.FindObjectOfType<Game_Manager>();
        }

        [Fact]
        public void The_servers_file_sets_the_host_and_port_on_a_later_frame()
        {
            Boot();
            // Zeroing the port first means any later non-zero value comes from this parse, not
            // from earlier state.
            Comm.InitialPort = 0;
            var response = XML.ExtractServerXml(Shipped("servers_production"));
            Assert.True(response.Success);
            // The parse reports success, yet the port is still 0 right after it: the values are
            // applied later.
            Assert.Equal(0, Comm.InitialPort);
            // Running 0.2 seconds of frames lets the deferred assignment happen.
            Engine_Loop.Run(0.2f);
            Assert.Equal("127.0.0.1", Comm.InitialHost);
            Assert.Equal(9339, Comm.InitialPort);

            // A server with an ip but no port fails with XML_NOT_FOUND.
            var missing = XML.ExtractServerXml("<servers><server><ip>127.0.0.1</ip></server></servers>");
            Assert.False(missing.Success);
            Assert.Equal(Globals.General.XML_NOT_FOUND, missing.Error);
        }

        [Fact]
        public void Only_a_windows_force_update_to_a_newer_version_forces_the_update()
        {
            var gameManager = Boot();
            var settings = Shipped("settings");
            XML.ExtractSettingsXml(settings);
            Assert.False(gameManager.ForceUpdate);
            Assert.Equal(1.0f, gameManager.VersionXml);

            // Turning on the Windows flag alone does not force an update while the forced version
            // stays 1.0.
            XML.ExtractSettingsXml(settings.Replace("<forceupdateWIN>false", "<forceupdateWIN>true"));
            Assert.False(gameManager.ForceUpdate);

            // The general forceupdate flag and forceversion are ignored, even with a newer
            // version.
            XML.ExtractSettingsXml(settings.Replace("<forceupdate>false", "<forceupdate>true").Replace("<forceversion>1.0", "<forceversion>2.0"));
            Assert.False(gameManager.ForceUpdate);

            // Both Windows values are set, but the element holding them is renamed, so no update
            // is forced.
            XML.ExtractSettingsXml(settings.Replace("<forceupdateWIN>false", "<forceupdateWIN>true").Replace("<forceversionWIN>1.0", "<forceversionWIN>2.0").Replace("<windows>", "<windowz>").Replace("</windows>", "</windowz>"));
            Assert.False(gameManager.ForceUpdate);

            // Only the Windows flag and a newer Windows version inside the windows element force
            // the update and set ForceVersionXml.
            XML.ExtractSettingsXml(settings.Replace("<forceupdateWIN>false", "<forceupdateWIN>true").Replace("<forceversionWIN>1.0", "<forceversionWIN>2.0"));
            Assert.True(gameManager.ForceUpdate);
            Assert.Equal(2.0f, gameManager.ForceVersionXml);
        }

        [Fact]
        public void Colours_and_game_chat_phrases_are_read_by_id()
        {
            // These dictionaries are static and shared, so they are cleared before counting.
            XML.ColorMap.Clear();
            XML.TrivaChatGame.Clear();
            XML.GameshowChat.Clear();

            Assert.True(XML.ExtractColorsXml(Shipped("colors")).Success);
            Assert.Equal(6, XML.ColorMap.Count);
            // Colours are keyed by item id and stored as hex text without a '#'.
            Assert.Equal("F7BB96", XML.ColorMap["100"]);

            Assert.True(XML.ExtractTriviaChatXml(Shipped("chat_game"), ChatType.Game).Success);
            Assert.Equal("בהצלחה!", XML.TrivaChatGame["1"]);
            Assert.Equal(4, XML.TrivaChatGame.Count);

            // Reading the game chat file as GameShow fails, yet it still fills GameshowChat with
            // all four entries.
            Assert.False(XML.ExtractTriviaChatXml(Shipped("chat_game"), ChatType.GameShow).Success);
            Assert.Equal(4, XML.GameshowChat.Count);
            XML.ColorMap.Clear();
            // An item with no color element fails the parse.
            Assert.False(XML.ExtractColorsXml("<colors><version>1</version><item id=\"7\"/></colors>").Success);
            // A file with no version element still parses.
            Assert.True(XML.ExtractColorsXml("<colors><item id=\"8\"><color>ABCDEF</color></item></colors>").Success);
        }
    }
}
