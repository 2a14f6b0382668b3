using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Code.Auxiliary;
using Code.Managers;
using Code.UI.Wheels;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The lobby's coin and prize jobs (the mikcash store, the wheel, the free mikcash timer, rank-up
    /// prizes), each from the player's start (signed in) against the server stand-in.
    /// </summary>
    public class Lobby_Coins_Tests
    {
        private const string Prize = "Prize_Manager(Clone)/Content/";


        /// <summary>Replaces the line of the server's coins.txt (read at each use) that starts with the word.</summary>
        private static void Coins(Game_Run run, string line)
        {
            var file = Path.Combine(run.Server.Data, "coins.txt");
            var word = line.Split(' ')[0] + " ";
            File.WriteAllLines(file, File.ReadAllLines(file).Select(l => l.StartsWith(word) ? line : l));
        }

        private static int Seconds(string shown) =>
            int.Parse(Regex.Match(shown, "Time  \\[TextMeshProUGUI \"00:(\\d\\d)\"\\]").Groups[1].Value);

        /// <summary>On a computer the store opens; a package is bought on the shop's page, and nothing is paid here.</summary>
        [Fact]
        public void The_mikcash_store_shows_its_packages_and_a_package_is_bought_on_the_shop_page()
        {
            using var run = new Game_Run();
            Engine_Settings.Platform = RuntimePlatform.WindowsPlayer;
            var store = run.Do(Game_Run.Then(Game_Run.SignIn("dana", "taxi1234"), "click Lobby/Toolbar/Mikcash_Store", "wait 1"));
            Assert.Contains("_price  [TextMeshProUGUI \"₪ 9.90\"]", store);
            Assert.Contains("_mikcashAmount  [TextMeshProUGUI \"15,000\"]", store);
            Assert.Matches("Premium\\s+Text  \\[RTLTextMeshPro \"2500 מיקאש מתנת הצטרפות חד פעמית\"\\]\\s+Owns_Taxi", store);

            run.Do("call MikCash_Store.BuyCashPackage 668", "wait 2");
            Assert.Contains("[open url] https://www.shop.example/product?id=668&src=pc_newyork_mikcash&userId=101", run.Output.ToString());
            Assert.Equal(40, Globals.Player.Myself._mikcash);
            Assert.False(Globals.General.STORE_READY_MOBILE);
        }

        /// <summary>
        /// galit's wheel progress (1200) made a spin at login: its prompt opens the wheel, the spin wins
        /// what the server drew and uses the spin; then, with no spin left, one is bought for 1000 mikcash.
        /// </summary>
        [Fact]
        public void A_spin_wins_what_the_server_drew_and_a_spin_is_bought_when_none_is_left()
        {
            using var run = new Game_Run();
            Coins(run, "wheel 23 24");
            Assert.Contains("prompts: Spin_Wheel_Prompt", run.Do(Game_Run.Then(Game_Run.SignIn("galit", "galit123"), "wait 2")));
            var wheel = run.Do("click Spin_Wheel_Prompt(Clone)/Frame/Button", "wait 2");
            Assert.Contains("_desc  [RTLTextMeshPro \"750 מיקאש\"]", wheel);
            Assert.Contains("_desc  [RTLTextMeshPro \"1,500 מיקאש\"]", wheel);
            Assert.Contains("<color=green>200</color> / 1000", wheel);
            Assert.Matches("Spins  \\[[^\\]]*\\]\\s+Count  \\[TextMeshProUGUI \"1\"\\]", wheel);

            run.Do("click Lobby/Wheel/Spin", "wait 25");
            Assert.True(run.Server.WaitFor("'galit' spun the wheel and won"));
            var mikcash = 1500 + (Regex.IsMatch(run.Server.Output, "won 23") ? 750 : 1500);
            Assert.Equal(0, Globals.Player.Myself._spins);
            Assert.Equal(mikcash, Globals.Player.Myself._mikcash);

            Assert.Contains("prompts: Spin_Wheel_Prompt", run.Do("click Lobby/Wheel/Spin", "wait 1"));
            var bought = run.Do("click Spin_Wheel_Prompt(Clone)/Frame/Button", "wait 1", "call Buy_Wheel_Spin_Prompt.SpinWheel", "wait 2");
            Assert.Matches("Spins  \\[[^\\]]*\\]\\s+Count  \\[TextMeshProUGUI \"1\"\\]", bought);
            Assert.Equal(mikcash - 1000, Globals.Player.Myself._mikcash);
            Assert.Contains("'galit' bought a spin for 1000 mikcash", run.Server.Output);
        }

        /// <summary>shira ran out of mikcash: the lobby says so, the timer counts down in game time, and its end (the server's, in real time) gives 100 mikcash.</summary>
        [Fact]
        public void Out_of_mikcash_the_free_mikcash_timer_counts_down_and_its_end_gives_mikcash()
        {
            using var run = new Game_Run();
            Coins(run, "timer 8 100");
            var lobby = run.Do(Game_Run.SignIn("shira", "shira123"));
            Assert.Contains("prompts: Out_Of_Mikcash_Prompt", lobby);
            Assert.Equal(Seconds(lobby) - 2, Seconds(run.Do("wait 2")));

            Assert.True(run.Server.WaitFor("'shira': free mikcash timer ended, 100 mikcash"));
            var ended = run.Do("wait 1");
            Assert.Contains("prompts: Out_Of_Mikcash_Prompt, Mikcash_Timer_Ended_Prompt", ended);
            Assert.Contains("_mikcash  [TextMeshProUGUI \"100\"]", ended);
            Assert.DoesNotContain("Time  [TextMeshProUGUI", ended);
        }

        /// <summary>lior (rank 4, a cab owner) chooses the first free look, then the second upgraded one: both are collected.</summary>
        [Fact]
        public void A_waiting_rank_up_prize_opens_in_the_lobby_and_the_chosen_looks_are_collected()
        {
            using var run = new Game_Run();
            var popup = run.Do(Game_Run.Then(Game_Run.SignIn("lior", "lior1234"), "wait 4"));
            Assert.Contains("Title  [RTLTextMeshPro \"עלית דרגה!\"]", popup);
            Assert.Contains("Rank  [TextMeshProUGUI \"4\"]", popup);

            run.Do("click " + Prize + "Stage_One/Items/Select_First", "wait 4");
            Assert.Contains("Title  [RTLTextMeshPro \"לוק משודרג\"]", run.Do("click " + Prize + "Stage_Two/Proceed", "wait 4"));
            run.Do("click " + Prize + "Stage_One/Items/Select_Second", "wait 4");
            Assert.True(run.Server.WaitFor("'lior' collected the prize of rank 4: 15 and 6"));
            Assert.Contains(15, Globals.Player.Myself._skinsList);
            Assert.Contains(6, Globals.Player.Myself._skinsList);
            Assert.DoesNotContain("Prize_Manager(Clone)", run.Do("click " + Prize + "Stage_Two/Proceed", "wait 4"));
        }

        [Fact]
        public void The_rewards_list_is_read_entry_by_entry_with_its_texts_and_rare_marks()
        {
            var rewards = new Wheel_Manager().ParseRewardsList("17,,3-22086,26,4-99999,");
            Assert.Equal(new[] { 17, 3, 26, 4 }, rewards.Select(r => r.SlotId));
            Assert.Equal(new int?[] { null, 22086, null, 99999 }, rewards.Select(r => r.ItemId));
            Assert.Equal(new[] { "200,000 מטבעות qualeria", "כובע מלאכים", null, null }, rewards.Select(r => r.Description));
            Assert.Equal(new[] { false, true, true, false }, rewards.Select(r => r.RareItem));
            Assert.Equal(new[] { "הכנסו ל- solmevik.co.il\n כדי ליהנות מהפרס", "תוכלו ליהנות מהפריט גם במיקמק. היכנסו ל- solmevik.co.il", "", "תוכלו ליהנות מהפריט גם במיקמק. היכנסו ל- solmevik.co.il" },
                rewards.Select(r => r.Subtitle));
        }

        [Theory]
        [InlineData("17,x", typeof(FormatException))]
        [InlineData("17,--", typeof(IndexOutOfRangeException))]
        public void A_rewards_list_entry_that_is_no_slot_stops_the_reading(string list, Type error)
        {
            Assert.Throws(error, () => new Wheel_Manager().ParseRewardsList(list));
        }

        /// <summary>An increase lands at the icon's peak (0.3 s) and the digits count up to it; a decrease is at once.</summary>
        [Fact]
        public void A_toolbar_counter_adds_at_the_icons_peak_and_counts_up_while_a_decrease_is_at_once()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.Then(Game_Run.SignIn("dana", "taxi1234"), "click Lobby/Toolbar/Spin_Wheel", "wait 1"));
            var counters = UnityEngine.Object.FindObjectsOfType<Toolbar_Currency_Manipulator>();
            var mikcash = new Fake_Currency { Currency = 1000 };
            counters.Single(c => c.gameObject.name == "Mikcash").IncreaseAnimation(mikcash, Color.green, 750);
            run.Do("wait 0.25");
            Assert.Equal(1000, mikcash.Currency);
            var counting = int.Parse(Regex.Match(run.Do("wait 0.25"), "Mikcash  \\[[^\\]]*\\]\\s+Count  \\[TextMeshProUGUI \"([\\d,]+)\"\\]").Groups[1].Value.Replace(",", ""));
            Assert.Equal(1750, mikcash.Currency);
            Assert.InRange(counting, 1001, 1749);
            Assert.Matches("Mikcash  \\[[^\\]]*\\]\\s+Count  \\[TextMeshProUGUI \"1,750\"\\]", run.Do("wait 1"));

            var spins = new Fake_Currency { Currency = 1 };
            counters.Single(c => c.gameObject.name == "Spins").DecreaseAnimation(spins, 1);
            Assert.Equal(0, spins.Currency);
            Assert.Matches("Spins  \\[[^\\]]*\\]\\s+Count  \\[TextMeshProUGUI \"0\"\\]", run.Do("wait 1"));
        }

        /// <summary>
        /// The client's countdown stops at 00:00 by itself (Inactive) and waits for the server's end; a
        /// later login, while the server's timer runs, hears the time left (Left): no out-of-mikcash prompt then.
        /// </summary>
        [Fact]
        public void The_timer_stops_at_zero_by_itself_and_a_later_login_hears_the_time_left()
        {
            using var run = new Game_Run();
            Coins(run, "timer 60 100");
            run.Do(Game_Run.SignIn("shira", "shira123"));
            Assert.Equal(Dollars_Timer_State.Started, UnityEngine.Object.FindObjectOfType<Free_Dollars_Manager>().State);
            var stopped = run.Do("wait 70");
            Assert.Equal(Dollars_Timer_State.Inactive, UnityEngine.Object.FindObjectOfType<Free_Dollars_Manager>().State);
            Assert.Contains("Time  [TextMeshProUGUI \"00:00\"]", stopped);
            Assert.DoesNotContain("Mikcash_Timer_Ended_Prompt", stopped);

            run.Restart();
            var again = run.Do(Game_Run.SignIn("shira", "shira123"));
            Assert.Equal(Dollars_Timer_State.Left, UnityEngine.Object.FindObjectOfType<Free_Dollars_Manager>().State);
            Assert.DoesNotContain("Out_Of_Mikcash_Prompt", again);
            Assert.InRange(Seconds(again), 1, 59);
        }

        /// <summary>The rank-up test raises dana's rank (3) to 5: back in the lobby, that rank's prize waits and is collected.</summary>
        [Fact]
        public void A_rank_raised_by_the_rank_up_test_has_its_prize_waiting()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.Then(Game_Run.SignIn("dana", "taxi1234"), "call Lobby_Room_Manager.RankUpTest 5", "wait 2",
                "call Lobby_Room_Manager.EnterRoomMulti york", "wait 3", "call Trivia_Intro_Logic.BackToLobby", "wait 6",
                "click " + Prize + "Stage_One/Items/Select_First", "wait 4", "click " + Prize + "Stage_Two/Proceed", "wait 4",
                "click " + Prize + "Stage_One/Items/Select_Second", "wait 4"));
            Assert.True(run.Server.WaitFor("'dana' collected the prize of rank 5: 17 and 8"));
        }

        /// <summary>ronit (rank 2) has no cab: the free look (11) is collected alone, and the upgraded one opens the subscription offer in the popup's place.</summary>
        [Fact]
        public void Without_a_cab_only_the_free_look_is_collected_and_the_upgrade_opens_the_subscription_offer()
        {
            using var run = new Game_Run();
            Engine_Settings.Platform = RuntimePlatform.WindowsPlayer;
            run.Do(Game_Run.Then(Game_Run.SignIn("ronit", "ronit123"), "wait 4", "click " + Prize + "Stage_One/Items/Select_First", "wait 4",
                "click " + Prize + "Stage_Two/Proceed", "wait 4"));
            var offer = run.Do("click " + Prize + "Stage_One/Items/Select_Second", "wait 2");
            Assert.True(run.Server.WaitFor("'ronit' collected the prize of rank 2: 11"));
            Assert.DoesNotContain("'ronit' collected the prize of rank 2: 11 and", run.Server.Output);
            Assert.Contains("_titleText  [RTLTextMeshPro \"רוצים לוקים משודרגים?\"]", offer);
            Assert.DoesNotContain("Prize_Manager(Clone)", offer);
        }

        /// <summary>tamar's mikboxes open in the lobby: the wooden box, then the upgraded one, which without a cab opens the subscription offer.</summary>
        [Fact]
        public void A_waiting_mikbox_opens_and_its_upgrade_without_a_cab_opens_the_subscription_offer()
        {
            using var run = new Game_Run();
            Engine_Settings.Platform = RuntimePlatform.WindowsPlayer;
            var box = run.Do(Game_Run.Then(Game_Run.SignIn("tamar", "tamar123"), "wait 4"));
            Assert.Contains("Title  [RTLTextMeshPro \"קיבלת מיקבוקס!\"]", box);
            Assert.Contains("Wood_Mikbox  [SkeletonGraphic]", box);

            Assert.Contains("כדי לגלות מה יש בפנים", run.Do("click " + Prize + "Stage_One/Items/Select_First", "wait 4"));
            Assert.Contains("Yellow_Mikbox  [SkeletonGraphic]", run.Do("click " + Prize + "Stage_Two/Proceed", "wait 4"));
            var offer = run.Do("click " + Prize + "Stage_One/Items/Select_First", "wait 2");
            Assert.Contains("_titleText  [RTLTextMeshPro \"רוצים מיקבוקסים משודרגים?\"]", offer);
            Assert.DoesNotContain("Prize_Manager(Clone)", offer);
        }

        /// <summary>dana has 40 mikcash and no spin: buying one asks for the 960 missing; on a phone the store it leads to stays closed, as the app store (unpaid) never gets ready.</summary>
        [Fact]
        public void Without_the_mikcash_for_a_spin_the_missing_amount_is_asked_and_a_phones_store_stays_closed()
        {
            using var run = new Game_Run();
            var missing = run.Do(Game_Run.Then(Game_Run.SignIn("dana", "taxi1234"), "click Lobby/Toolbar/Spin_Wheel", "wait 1", "click Lobby/Wheel/Spin", "wait 1",
                "click Spin_Wheel_Prompt(Clone)/Frame/Button", "wait 1", "call Buy_Wheel_Spin_Prompt.SpinWheel", "wait 1"));
            Assert.Contains("Buy_Missing_Mikcash_Prompt(Clone)", missing);
            Assert.Contains("חסרים לך <color=#F5C928>960 מיקאש</color>", missing);

            var closed = run.Do("call Wheel_UI.BuyMikcash", "wait 1");
            Assert.Contains("החנות תיפתח בקרוב", closed);
            Assert.DoesNotContain("MikCash_Store(Clone)", closed);
            Assert.False(Globals.General.STORE_READY_MOBILE);
            Assert.DoesNotContain("bought a spin", run.Server.Output);
        }

        [Fact]
        public void A_guest_is_asked_to_sign_in_for_the_wheel_and_for_a_package()
        {
            using var run = new Game_Run();
            Engine_Settings.Platform = RuntimePlatform.WindowsPlayer;
            var wheel = run.Do("wait 3", "call Login_Manager_View.SignAsGuest", "wait 4", "click Lobby/Toolbar/Spin_Wheel", "wait 1");
            Assert.Contains("כדי לסובב את הגלגל עליך להתחבר לקליקו", wheel);
            Assert.DoesNotContain("Wheel  [Wheel_UI]", wheel);

            var package = run.Do("click Lobby/Toolbar/Mikcash_Store", "wait 1", "call MikCash_Store.BuyCashPackage 668", "wait 1");
            Assert.Contains("כדי לרכוש מיקאש עליך להתחבר למיקמק", package);
            Assert.DoesNotContain("[open url]", run.Output.ToString());
        }
    }
}
