/*
 * Each test starts a full Game_Run, mostly with --dev, and most sign in with the shared SignIn
 * commands. They then use the developer tools through commands and check the text dump that run.Do
 * returns, the server's output, globals or written files. Static flags that a test changes are set
 * back in finally blocks so that they do not carry into other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Code.Auxiliary;
using Assets.Code.Network;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The developer tools and helpers, each from the player's start against the server stand-in.</summary>
    public class Tools_Tests
    {
        /// <summary>
        /// Waits for the login scene, signs in as dana, then waits for the lobby. SignIn[1..] skips
        /// the first wait when the caller has already waited.
        /// </summary>
        private static readonly string[] SignIn =
        {
            "wait 3", "call Login_Manager_View.StartLogin", "type Canvas/Login_View/Username dana",
            "type Canvas/Login_View/Password taxi1234", "call Login_View.Connect", "wait 3",
        };

        [Fact]
        public void The_debug_panel_shows_the_connection_marks_every_request_denied_and_shows_the_log()
        {
            using var run = new Game_Run(null, "--dev");
            run.Do(SignIn);
            // Emptying the log first means the Log view later shows only the two messages written
            // here.
            Globals.General.LOG.Clear();
            try
            {
                var panel = run.Do("click toggle");
                // The port shown is the server's free port, found at start.
                Assert.Contains($"Level: l | Host: 127.0.0.1 | Port: {run.Server.Port} | SFS connected = True", panel);
                Assert.Contains("l (1) | Users = 1 | Game? False", panel);

                Assert.Contains("Denied Requests =True", run.Do("click Deny Requests"));
                run.Do("call Lobby_Room_Manager.RankUpTest 2", "wait 0.5");
                // With Deny Requests on, the rank request still reaches the server, but it carries
                // denyRequest.
                Assert.True(run.Server.WaitFor("'dana': ExtManager/multi_setRankTemp carries denyRequest"));

                Util.Text.DebugMessage("regular", "first");
                Util.Text.DebugMessage("warning", "second");
                // The log view lists the newest entry first.
                Assert.Contains("| warning: second | regular: first | [Stop] | [Clear]", run.Do("click Log"));
                run.Do("click Copy To Clipboard");
                // The copy keeps the view's order, newest first, and ends each entry with a
                // newline.
                Assert.Equal("warning: second\nregular: first\n", GUIUtility.systemCopyBuffer);
                var cleared = run.Do("click Clear", "click Stop");
                Assert.Contains("Denied Requests =True | [Start] | [Clear]", cleared);
                Util.Text.DebugMessage("regular", "third");
                // Stop turned logging off, so "third" is not recorded.
                Assert.Empty(Globals.General.LOG);
            }
            finally
            {
                // Both flags are static, so they are set back here even when an assertion fails.
                Comm.Get.DenyRequests = false;
                Globals.General.ENABLE_LOG = true;
            }
        }

        /// <summary>An object that the server's operator sends to the user shows its keys and values in the debug panel's log.</summary>
        [Fact]
        public void An_object_from_the_server_shows_in_the_debug_panels_log()
        {
            using var run = new Game_Run(null, "--dev");
            run.Do(SignIn);
            // A server console command that sends an object to dana. Its key and value appear in
            // the log as "score | 42".
            run.Server.Command("object dana score=42");
            Assert.True(run.Server.WaitFor("object sent"));
            Assert.Contains("regular: score | 42", run.Do("wait 0.5", "click Log"));
        }

        [Fact]
        public void Escape_leaves_the_full_screen_for_a_window_of_three_quarters_of_it()
        {
            using var run = new Game_Run(null, "--dev");
            run.Do(SignIn);
            Assert.Contains("Resolution: 1920x1080", run.Do("click toggle"));
            // 1440x810 is three quarters of 1920x1080 on each side.
            Assert.Contains("Resolution: 1440x810", run.Do("key Escape", "wait 1"));
        }

        [Fact]
        public void The_testing_panels_shortcuts_open_their_prompts_and_prizes_and_the_rank_up_test_sets_the_rank()
        {
            using var run = new Game_Run(null, "--dev");
            run.Do(SignIn);
            var prompts = run.Do("call Testing_Panel.ShowFreeGamesPanel", "call Testing_Panel.ShowGameFeedback", "call Testing_Panel.ShowGuestConnect",
                "call Testing_Panel.ShowGameUpdate", "call Testing_Panel.ShowMicExplantation", "wait 0.5");
            Assert.Contains("Prompt_Game_Feedback, Prompt_Connect, Prompt_Update_Version, Chat_Explanation_Popup", prompts);
            // The free-games shortcut is not listed among the prompts. It shows up instead as a
            // Present_Container holding a Free_Present_View.
            Assert.Contains("    Present_Container(Clone)  [Free_Present_View]\n", prompts);

            var prizes = run.Do("call Testing_Panel.ShowRankUpgrade", "wait 1", "call Testing_Panel.ShowMikboxUpgrade", "wait 1");
            Assert.Contains("_rank  [TextMeshProUGUI \"4\"]\n    _buttonText  [RTLTextMeshPro \"\"]\n    _title  [TextMeshProUGUI \"עלית דרגה!\"]", prizes);
            // The rank upgrade shows rank 4 and the mikbox prize shows 2, each with an empty
            // button text.
            Assert.Contains("_rank  [TextMeshProUGUI \"2\"]\n    _buttonText  [RTLTextMeshPro \"\"]\n    _title  [TextMeshProUGUI \"קיבלת מיקבוקס!\"]", prizes);

            run.Do("call Lobby_Room_Manager.RankUpTest 4", "wait 1.5");
            Assert.True(run.Server.WaitFor("'dana' rank set to 4"));
            Assert.Equal(4, Globals.Player.Myself._rank);
            // The rank is set both on the server and on the local player, and _rankChanged marks
            // the change.
            Assert.True(Globals.Player.Myself._rankChanged);
            Assert.DoesNotContain("[exception]", run.Output.ToString());
        }

        [Fact]
        public void The_free_games_present_closes_to_the_game_selection_and_the_guest_prompts_register_button_leads_to_sign_up()
        {
            using var run = new Game_Run(null, "--dev");
            run.Do(SignIn);
            var selection = run.Do("call Testing_Panel.ShowFreeGamesPanel", "wait 1", "click Present_Container(Clone)/Frame/Close", "wait 1");
            Assert.Contains("Game_Selection  [Game_Selection_Screen]", selection);
            Assert.DoesNotContain("Present_Container(Clone)", selection);

            // The guest popup's Register button leaves the lobby for the login scene, with
            // Register_View open.
            var login = run.Do("call Testing_Panel.ShowGuestConnect", "wait 1", "click Connect_Popup(Clone)/Frame/Register", "wait 5");
            Assert.Contains("scene: login ", login);
            Assert.Contains("Register_View  [Register_View]", login);
        }

        [Fact]
        public void Text_to_speech_saves_a_question_and_an_answer_as_wav_files_at_the_asked_rate()
        {
            using var run = new Game_Run(null, "--dev");
            run.Do(SignIn);
            // The last argument picks the file: -1 writes 7_q.wav and 2 writes 7_a2.wav.
            run.Do("call Text_To_Speech_Manager.SynthesizeFiles 7 hello -1", "wait 0.2", "call Text_To_Speech_Manager.SynthesizeFiles 7 world 2", "wait 0.2");

            Assert.True(File.Exists(Path.Combine(run.Data, "Questions", "7_a2.wav")));
            var wav = File.ReadAllBytes(Path.Combine(run.Data, "Questions", "7_q.wav"));
            // A second of mono 16-bit silence at 24000 Hz: 48000 bytes after the 44 of the header.
            Assert.Equal(44 + 48000, wav.Length);
            Assert.Equal("RIFF", Encoding.ASCII.GetString(wav, 0, 4));
            // The RIFF size counts everything after its own 8 bytes: 36 + 48000.
            Assert.Equal(36 + 48000, BitConverter.ToInt32(wav, 4));
            Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(wav, 8, 8));
            // fmt chunk size 16, format 1 (PCM), 1 channel.
            Assert.Equal(new[] { 16, 1, 1 }, new int[] { BitConverter.ToInt32(wav, 16), BitConverter.ToInt16(wav, 20), BitConverter.ToInt16(wav, 22) });
            // Byte rate = 24000 samples × 1 channel × 2 bytes = 48000.
            Assert.Equal(new[] { 24000, 48000 }, new[] { BitConverter.ToInt32(wav, 24), BitConverter.ToInt32(wav, 28) });
            // Block align 2 = 1 channel × 2 bytes, at 16 bits.
            Assert.Equal(new[] { 2, 16 }, new int[] { BitConverter.ToInt16(wav, 32), BitConverter.ToInt16(wav, 34) });
            Assert.Equal("data", Encoding.ASCII.GetString(wav, 36, 4));
            Assert.Equal(48000, BitConverter.ToInt32(wav, 40));
        }

        [Fact]
        public void SavWav_keeps_a_given_wav_extension_and_lays_out_a_stereo_clip()
        {
            Engine_Settings.DataFolder = Directory.CreateTempSubdirectory().FullName;
            // "take.WAV" is kept as it is, so no second extension is added.
            Assert.True(SavWav.Save("take.WAV", AudioClip.Create("take", 10, 2, 44100, false)));

            var wav = File.ReadAllBytes(Path.Combine(Engine_Settings.DataFolder, "take.WAV"));
            // 10 samples × 2 channels × 2 bytes = 40 bytes of data after the 44-byte header.
            Assert.Equal(44 + 40, wav.Length);
            Assert.Equal(36 + 40, BitConverter.ToInt32(wav, 4));
            Assert.Equal(2, BitConverter.ToInt16(wav, 22));
            // Byte rate 44100 × 4, since each stereo 16-bit frame takes 4 bytes, which is also the
            // block align checked next.
            Assert.Equal(new[] { 44100, 44100 * 4 }, new[] { BitConverter.ToInt32(wav, 24), BitConverter.ToInt32(wav, 28) });
            Assert.Equal(4, BitConverter.ToInt16(wav, 32));
            Assert.Equal(40, BitConverter.ToInt32(wav, 40));
        }

        [Fact]
        public void The_sandbox_places_its_question_marks_fetches_its_audio_from_the_web_host_and_the_push_test_ends_in_its_catch()
        {
            using var run = new Game_Run(null, "--dev");
            var lobby = run.Do(SignIn);
            Assert.Contains("_q1  [RTLTextMeshPro \"?להתנתק מ Zorbix3945\"]", lobby);
            Assert.Contains("_q6  [RTLTextMeshPro \"disconnect from Zorb?\"]", lobby);
            Assert.Contains("_q7  [RTLTextMeshPro \"?לאיזה מילה שייכת הקבוצה every day\"]", lobby);

            // Two calls fetch 0_q.ogg and then 1_q.ogg from the server's web host. The source ends
            // up playing the second clip.
            run.Do("call Sandbox_Test.PlayAudio", "wait 0.5", "call Sandbox_Test.PlayAudio", "wait 0.5");
            Assert.True(run.Server.WaitFor("http GET /apps/taxiyork/questions/Roadblock/1_q.ogg"));
            Assert.Contains("http GET /apps/taxiyork/questions/Roadblock/0_q.ogg", run.Server.Output);
            var source = Player_Session.Find("Development/Sandbox/_source").GetComponent<AudioSource>();
            Assert.True(source.isPlaying);
            // The clip is named after its path on the web host.
            Assert.Equal("apps/taxiyork/questions/Roadblock/1_q.ogg", source.clip.name);

            run.Do("call Push_Notifications_Test.Test");
            Assert.DoesNotContain("[exception]", run.Output.ToString());
            // Besides no exception, no line starting with "! " may appear in the output.
            Assert.DoesNotContain("! ", run.Output.ToString());
        }

        [Fact]
        public void The_school_form_says_what_is_missing_and_cleans_the_names_and_signing_in_beside_it_still_works()
        {
            using var run = new Game_Run();
            // All fields are empty, and the message shown is the last name's: the last missing
            // check wins.
            var empty = run.Do("wait 3", "call Pilot_Register.Register");
            Assert.Contains("Error  [Error_Message]\n        _message  [RTLTextMeshPro \"שכחת למלא שם משפחה\"]", empty);

            var names = run.Do("type Canvas/Pilot_Register/_firstNameInput Dana 2", "call Pilot_Register.VerifyFirstName",
                "type Canvas/Pilot_Register/_lastNameInput Ben-David 3", "call Pilot_Register.VerifyLastName", "call Pilot_Register.Register");
            Assert.Contains("_firstNameInput  [TMP_InputField \"Dana\"]", names);
            // The digits are removed from both names. "Ben-David 3" keeps its trailing space,
            // while "Dana 2" loses it.
            Assert.Contains("_lastNameInput  [TMP_InputField \"Ben-David \"]", names);
            Assert.Contains("_message  [RTLTextMeshPro \"שכחת לבחור את מס' הכיתה שלך\"]", names);

            // The form stays open beside the login flow, and signing in still reaches the lobby.
            Assert.Contains("scene: l ", run.Do(SignIn[1..]));
        }

        /// <summary>Each check in turn, with the other fields filled; the last missing field's message is the one shown.</summary>
        [Theory]
        [InlineData("School", "שכחת לבחור את בית הספר שלך")]
        [InlineData("Grade", "שכחת לבחור את הכיתה שלך")]
        [InlineData("Number", "שכחת לבחור את מס' הכיתה שלך")]
        [InlineData("First", "שכחת למלא שם פרטי")]
        [InlineData("Last", "שכחת למלא שם משפחה")]
        [InlineData("", null)]
        public void The_school_form_names_the_field_left_empty_and_starts_its_button_once_all_are_filled(string empty, string message)
        {
            using var run = new Game_Run();
            var commands = new List<string> { "wait 1.5" };
            // Fills every field except the one named by the case; an empty name fills them all.
            foreach (var (field, command) in new[]
            {
                ("School", "call Canvas/Pilot_Register/_schoolDropdown TMP_Dropdown.set_value 2"),
                ("Grade", "call Canvas/Pilot_Register/_gradeDropdown TMP_Dropdown.set_value 1"),
                ("Number", "call Canvas/Pilot_Register/_gradeNumberDropdown TMP_Dropdown.set_value 3"),
                ("First", "type Canvas/Pilot_Register/_firstNameInput Dana"),
                ("Last", "type Canvas/Pilot_Register/_lastNameInput Levi"),
            })
                if (field != empty) commands.Add(command);
            var form = run.Do(commands.Concat(new[] { "call Pilot_Register.Register", "call Pilot_Register.CheckIfFormCompleted", "call Pilot_Register.ChangeColorSchool" }).ToArray());

            // The button only starts its animation, through the "start" trigger, when the form is
            // complete.
            var started = Player_Session.Find("Canvas/Pilot_Register/_buttonAnimator").GetComponent<Animator>().Triggers.Contains("start");
            var label = Player_Session.Find("Canvas/Pilot_Register/_schoolLabel").GetComponent<RTLTMPro.RTLTextMeshPro>().color;
            // After ChangeColorSchool, the school label is a half-transparent grey when no school
            // was chosen, and near-black otherwise.
            Assert.Equal(empty == "School" ? new Color(.2f, .2f, .2f, .5f) : new Color(0, 0, 0, .88f), label);
            if (message == null)
            {
                Assert.DoesNotContain("Error  [Error_Message]", form);
                Assert.True(started);
            }
            else
            {
                Assert.Contains($"_message  [RTLTextMeshPro \"{message}\"]", form);
                Assert.False(started);
            }
        }

        [Fact]
        public void Outside_a_development_build_the_tools_stay_hidden_and_the_store_on_a_computer_records_its_analytics_event()
        {
            // No --dev here. With --verbose, [log] lines appear in the output, where the analytics
            // event is looked for.
            using var run = new Game_Run(null, "--platform", "WindowsPlayer", "--verbose");
            var lobby = run.Do(SignIn);
            Assert.Contains("scene: l ", lobby);
            // Neither the debug UI nor any immediate-mode GUI is drawn outside a development
            // build.
            Assert.DoesNotContain("Debug_UI", lobby);
            Assert.DoesNotContain("gui:", lobby);

            run.Do("call Lobby_Room_Manager.NoSubItem", "wait 1");
            Assert.Contains("[log] analytics: Store Opened upgraded item", run.Output.ToString());
        }

        /// <summary>The question preview lists the server's questions of a city, or its roadblocks, from questions.txt.</summary>
        [Fact]
        public void The_question_preview_lists_a_citys_questions_and_its_roadblocks()
        {
            using var run = new Game_Run(null, "--dev");
            run.Do(SignIn);
            var york = run.Do("call Audio_Question_Loader.LoadNewYorkQuestions false", "wait 1");
            Assert.Contains("_title  [RTLTextMeshPro \"New York questions\"]", york);
            // A New York question shows its number and text followed by its answers, one per line.
            Assert.Contains("RTLTextMeshPro \"101. מה רואים בתמונה?\ntaxi\nbus\ntrain\nbicycle\"", york);

            var london = run.Do("call Audio_Question_Loader.LoadLondonQuestions true", "wait 1");
            Assert.Contains("RTLTextMeshPro \"911. כתבו באנגלית: אוטובוס אדום\nred bus\na London bus\"", london);
            // With true, London lists its roadblocks, which do not include New York's question
            // 101.
            Assert.DoesNotContain("101.", london);
        }
    }
}
