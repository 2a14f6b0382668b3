/*
 * Boots a player session on an empty data folder, then uses reflection to replace
 * Scene_Traversal's three private loading-bar references with the keys "bar", "london_bar" and
 * "york_bar". Each GoTo test then reads from Addressables.Loaded which bar was loaded, and reads
 * the active scene's name.
 */
using System.IO;
using System.Reflection;
using Assets.Code.Managers;
using Player;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class Scene_Traversal_Tests
    {
        private static Scene_Traversal Boot()
        {
            new Player_Session(new StringWriter()).Start(new[] { "--data", Directory.CreateTempSubdirectory().FullName });
            var traversal = Object.FindObjectOfType<Scene_Traversal>();
            // Reflection is needed because the fields are not public. Each name must match a field
            // exactly, or GetField returns null and SetValue throws.
            foreach (var (field, key) in new[] { ("_progressBarReference", "bar"), ("_londonProgressBarReference", "london_bar"), ("_yorkProgressBarReference", "york_bar") })
                typeof(Scene_Traversal).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(traversal, new AssetReference(key));
            Engine_Loop.Run(1);
            // Clearing after the first frame leaves only the loads that GoTo itself causes.
            Addressables.Loaded.Clear();
            return traversal;
        }

        [Theory]
        [InlineData("l", null, "bar", "l")]
        [InlineData("Trivia_Intro", "york", "york_bar", "Trivia_Intro")]
        [InlineData("Trivia_Intro", "london", "london_bar", "Trivia_Intro")]
        public void GoTo_picks_the_loading_bar_by_game_and_the_scene_by_name(string scene, string game, string bar, string loaded)
        {
            var traversal = Boot();
            traversal.GoTo(scene, gameName: game);
            Engine_Loop.Run(2);
            Assert.Equal(bar, Addressables.Loaded[0]);
            Assert.Equal(loaded, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void GoTo_an_unknown_scene_shows_the_loading_screen_but_loads_nothing()
        {
            var traversal = Boot();
            traversal.GoTo("nowhere");
            Engine_Loop.Run(2);
            Assert.Equal(new[] { "bar" }, Addressables.Loaded);
            // With no scene of that name, only the default bar loads and the scene stays splash.
            Assert.Equal("splash", SceneManager.GetActiveScene().name);
        }
    }
}
