/*
 * Holds the app's shared settings and text tables as static members of one static class. They are
 * grouped into nested structs that act only as name scopes: none of them has instance fields, so
 * every member is reached as Globals.Group.Member. The mutable static fields carry runtime state
 * such as the login state, the current player object, mute and tutorial flags, and store links.
 * Any code can read or overwrite these fields at any time, with one copy per process and no
 * locking or required call order. The const members hold server command and response codes,
 * user-variable keys, and the Hebrew and English display text, and they are compiled into each
 * place that uses them.
 */
using System.Collections.Generic;


using Code.Managers.Login;

namespace Assets.Code.Auxiliary
{
    /// <summary>
    /// A static class cannot be instantiated. Its own field initializers (TIPS, the paths,
    /// LoginState) run when the class is first used. Each nested struct has its own static
    /// initialization, so Player._myself and General.LOG are created when that struct is first
    /// touched.
    /// </summary>
    public static class Globals
    {

        /// <summary>
        /// This is a static string with no initializer, so it is null until other code assigns it,
        /// and readers must allow for that.
        /// </summary>
        public static string CurrentExtension;

        /// <summary>
        /// Holds three Hebrew tips at indices 0 to 2. The array is public and not readonly, so
        /// callers can swap single entries or the whole array. A random pick should use TIPS.Length
        /// rather than a fixed count.
        /// </summary>
        public static string[] TIPS =
                { "נסו לדבר במבטא ניו-יורקי כדי לקבל את כל הנקודות ;)",
                  "איך תזמינו מונית בניו-יורק אם לא תדעו לדבר באנגלית? ;)",
                  "איך תזמינו פיצה בניו-יורק אם לא תדעו לדבר באנגלית? ;)"
                };

        /// <summary>
        /// This is a prefix with no extension, so the caller appends the rest of the key: appending
        /// "3" gives a key ending in "rank_3". Both paths are static rather than const, so they can
        /// be changed at runtime.
        /// </summary>
        public static string RANKS_PATH = "Assets/Textures/NY/Addressables/Stars/rank_";
        /// <summary>
        /// Ends with a slash, so a prize asset name is appended directly without adding another
        /// separator.
        /// </summary>
        public static string WHEEL_PRIZE_PATH = "Assets/Textures/NY/Addressables/Wheel/";

        /// <summary>
        /// These are user-facing Hebrew purchase messages. The two PURCHASE_FAILED strings begin
        /// with the same sentence, and the phone variant adds a customer-service line, so a wording
        /// change to the shared part has to be made in both.
        /// </summary>
        public static string PURCHASE_TIMEOUT = "המיקאש בדרך! הפעילו מחדש את האפליקציה כדי לראות אותם בחשבון שלכם.";
        public static string PURCHASE_FAILED_PHONE = "אויש, משהו לא עבד...  אנא פנו לשירות לקוחות בטלפון 03-0000000";
        public static string PURCHASE_FAILED_MAIL = "אויש, משהו לא עבד...";

        /// <summary>
        /// Starts at Fast_Login.None for every session. Any code may overwrite it, and the last
        /// write wins.
        /// </summary>
        public static Fast_Login LoginState = Fast_Login.None;

        public static bool ShowGameFeedback = false;

        /// <summary>
        /// An empty struct used only as a scope; Myself and _myself are two ways to reach the same
        /// stored reference.
        /// </summary>
        public struct Player
        {
            /// <summary>
            /// The property adds no checks. The setter stores whatever it is given, including null,
            /// and the getter returns that same reference. Code that cached an earlier Myself keeps
            /// the old object after a replacement.
            /// </summary>
            public static Code.Player.Me Myself
            {
                get
                {
                    return _myself;
                }
                set
                {
                    _myself = value;
                }
            }
            /// <summary>
            /// Public as well, so assigning it directly has the same effect as using the Myself
            /// setter. It receives a new instance when Player is first used, so Myself is non-null
            /// until something assigns null.
            /// </summary>
            public static Code.Player.Me _myself = new Code.Player.Me();
        }

        /// <summary>
        /// Mixes runtime flags and values that start at defaults with compile-time constants. The
        /// constants cannot be reassigned, but the static fields can be changed by any caller.
        /// </summary>
        public struct General
        {
            /// <summary>
            /// Both identifiers are null until set; nothing here gives them a value.
            /// </summary>
            public static string PLAYER_ID;
            public static string DEVICE_ID;

            /// <summary>
            /// A compile-time constant, unlike the three store link fields that follow, which stay
            /// null until code assigns them at runtime.
            /// </summary>
            public const string WEBSITE = "http://www.solmevik.example/";
            public static string GOOGLE_PLAY_URL;
            public static string APP_STORE_URL;
            public static string WINDOWS_URL;
            public static bool STORE_READY_MOBILE;

            /// <summary>
            /// These bools have no initializer and so start false. STORE_READY_MOBILE above does
            /// the same.
            /// </summary>
            public static bool OwnsIAP;
            public static bool admobOnly;
            public static bool AUTO_CONNECT_USER_ON_STARTUP;
            public static bool startAppInterstitialShown;

            /// <summary>
            /// These starting values apply to every session unless other code changes them:
            /// Development as the connection source, live mode and countdown on, and deny-join and
            /// guest sign-in off.
            /// </summary>
            public static Connection_Source CONNECTION_SOURCE = Connection_Source.Development;
            public static bool SHOW_COUNTDOWN = true;
            public static bool IS_LIVE_MODE = true;
            public static bool IS_DENY_JOIN = false;
            public static bool SIGN_AS_GUEST = false;

            public static bool HIGHLIGHT_PLAY = true; // Highlights "play" button
            public static bool START_TUTORIAL = false; // Defines if tutorial will show
            public static bool MUTE = false; // True when game/player mutes sounds     
            /// <summary>
            /// Both glow flags and the placeholder flag default to true. Nothing here resets them,
            /// so clearing one affects every later reader in the same process.
            /// </summary>
            public static bool SHOW_INPUTFIELD_PLACEHOLDER = true;
            public static bool SHOW_PROFILE_GLOW = true;
            public static bool SHOW_START_GAME_GLOW = true;
            /// <summary>
            /// An int starting at 0, unlike the surrounding bools, so it can hold values beyond on
            /// or off. SHOW_TEASER_SESSION is a separate bool that starts true.
            /// </summary>
            public static int SHOW_TEASER = 0;
            public static bool SHOW_TEASER_SESSION = true;



            /// <summary>
            /// These are Hebrew labels for the sound toggle. Because they are const, their text is
            /// inlined wherever they are used.
            /// </summary>
            public const string MUTE_SOUNDS = "השתק סאונד";
            public const string UNMUTE_SOUNDS = "נגן סאונד";
            public const string NEW_VERSION = "גרסה חדשה של המונית למיליון זמינה להורדה, לחצו כדי להוריד";
            public const string NEW_VERSION_FORCED = "בכדי להתחיל לשחק עליך להוריד את הגרסה העדכנית של המונית למיליון";
            /// <summary>
            /// These are ASCII marker strings rather than display text. Comparing them with == in
            /// C# is ordinal and case-sensitive, so "Force" would not match FORCE_NEW_VERSION.
            /// </summary>
            public const string XML_NOT_FOUND = "not_found";
            public const string FORCE_NEW_VERSION = "force";

            /// <summary>
            /// Wraps SPACE_INSTRUCTIONS_SHOWED without adding logic. That field is also public, so
            /// writing either the property or the field changes the same bool, which starts false.
            /// </summary>
            public static bool SpaceInstructionsShowed
            {
                get
                {
                    return SPACE_INSTRUCTIONS_SHOWED;
                }
                set
                {
                    SPACE_INSTRUCTIONS_SHOWED = value;
                }
            }

            public static bool SPACE_INSTRUCTIONS_SHOWED = false;
            public static bool SOUNDS_DOWNLOAD_DELAY = false;


            /// <summary>
            /// These are static strings whose text matches the SHOW_PROFILE_GLOW,
            /// SHOW_START_GAME_GLOW and SHOW_TEASER flags above. Because they are not const, they
            /// can be reassigned at runtime.
            /// </summary>
            public static string PROFILE_GLOW = "profile_glow";
            public static string START_GAME_GLOW = "start_game_glow";
            public static string TEASER = "teaser";

            /// <summary>
            /// One list shared by the whole process, created when General is first used.
            /// List&lt;T&gt; has no size limit, and nothing here trims it or checks ENABLE_LOG, so
            /// any limit or gating has to happen where entries are added.
            /// </summary>
            public static List<string> LOG = new List<string>();
            public static bool ENABLE_LOG = true;

        }

        public struct Platforms
        {
            /// <summary>
            /// Because this is const, an if on it is decided at compile time and the false branch
            /// is never taken in this build.
            /// </summary>
            public const bool APP_CAB_TRIVIA = true;

            /// <summary>
            /// These platform name strings are independent of User_Variables.IPHONE and ANDROID,
            /// which use different one-letter values.
            /// </summary>
            public const string WEB = "Web";
            public const string STANDALONE = "Standalone";
            public const string IPHONE = "iPhone";
            public const string ANDROID = "Android";

            /// <summary>
            /// Not cached: each read asks Unity's Application.isMobilePlatform again.
            /// </summary>
            public static bool IsMobile
            {
                get { return UnityEngine.Application.isMobilePlatform; }
            }
        }

        public struct Account_Variables
        {
            /// <summary>
            /// Starts false because it has no initializer, and any code may set it.
            /// </summary>
            public static bool SolmeVikDay;
        }

        public struct Game_Show_Messages
        {
            /// <summary>
            /// The text carries literal X and Y markers and \n line breaks. Nothing here fills the
            /// markers in. For example, COMPETITERS_LEFT.Replace("Y","3").Replace("X","10") yields
            /// the round-3, ten-players message, and because const strings are immutable, Replace
            /// returns a new copy.
            /// </summary>
            public const string WAITING_FOR_OTHER_PLAYERS = "מחכים לעוד X שחקנים \n כדי להתחיל";
            public const string INTRO_WELCOME = "ברוכים הבאים למשחק \n שבו תוכלו להרוויח \n פרסים נדירים";
            public const string INTRO_GAME_RULES = "תשובה נכונה תעביר \n אתכם לסיבוב הבא \n2 טעות אחת ואתם בחוץ";
            public const string INTRO_GAME_WINNER = "מי שישאר אחרון ינצח \n במשחק ויזכה ב... הפתעה! \n2 מוכנים?";

            public const string NO_WINNER = "המשחק הסתיים! \n אין לנו זוכה במשחק";
            public const string COMPETITERS_LEFT = "סיבוב Y הסתיים \n נשארתם X שחקנים במשחק";
            public const string ROUND_FOUR = "כל הכבוד סיבוב 3 הסתיים \n הרמה עולה וגם הפרסים";
            public const string ROUND_ELEVEN = "הצלחתם לשרוד עד עכשיו..  \n הפרסים נהיים שווים יותר";
            public const string STAY_AFTER_LOST = "טעית, המשחק הסתיים  \n כדאי לך להישאר ולראות מי ינצח";

            public const string WINNER = "X הזוכה במשחק!  \n מזל טוב!";
            public const string WINNER_YOU = "X ניצחת במשחק!  מזל טוב!";
            public const string END_GAME = "המשחק הסתיים \n נתראה במשחק הבא";

            /// <summary>
            /// LOSER_SPECTATOR has three entries and EVERYONE_CORRECT has five, and each entry
            /// starts with the same round-X line. UnityEngine.Random.Range(0,
            /// EVERYONE_CORRECT.Length) excludes its upper bound, so it returns 0 to 4 and always
            /// stays in range.
            /// </summary>
            public static string[] LOSER_SPECTATOR = { "סיבוב X הסתיים \n כדאי לך להישאר ולראות מי ינצח",
                                                           "סיבוב X הסתיים \n משחק צמוד, יש לך ניחוש מי ינצח?", "סיבוב X הסתיים \n זאת ההזדמנות שלך לעזור \n לשאר המשתתפים במשחק" };
            public static string[] EVERYONE_CORRECT = { "סיבוב X הסתיים \n כולכם צדקתם.. \n איזה משחק צמוד!",
                                                            "סיבוב X הסתיים \n נהדר, כולכם ממשיכים לסיבוב הבא",
                                                            "סיבוב X הסתיים \n אתם ממש טובים! ממשיכים...", 
                                                            "סיבוב X הסתיים \n אתם ממש חכמים!... \n נראה אתכם בסיבוב הבא",
                                                            "סיבוב X הסתיים \n שיחקתם אותה! המשחק הזה \n הופך למותח ומעניין יותר" };

        }

        /// <summary>
        /// These are short ASCII codes compared as exact strings. Casing counts, so "membersOnly"
        /// and "alreadyLogin" must match character for character.
        /// </summary>
        public struct Connection_Errors
        {
            public const string BANNED = "banned";
            public const string MEMBERS_ONLY = "membersOnly";
            public const string BANNED_FOREVER = "banned_for_ever";
            public const string GENERAL_ERROR = "general";
            public const string INCORRECT_PARAMS = "incorrect";
            public const string SERVER_FULL = "full";
            public const string ALREADY_LOGGED_IN = "alreadyLogin";
        }

        /// <summary>
        /// These chars work directly with string.Split: "a,b_c".Split(CSV) gives "a" and "b_c", and
        /// splitting "b_c" on UNDERSCORE then gives "b" and "c".
        /// </summary>
        public struct Delimiters
        {
            public const char CSV = ',';
            public const char UNDERSCORE = '_';
        }

        /// <summary>
        /// Inside Globals and its nested types, a bare Encoding refers to this struct and not to
        /// System.Text.Encoding, so code written here must fully qualify the framework type.
        /// "utf-8" is a name that System.Text.Encoding.GetEncoding accepts.
        /// </summary>
        public struct Encoding
        {
            public const string UTF8 = "utf-8";
        }

        /// <summary>
        /// Network.NO_INTERNET_CONNECTION has the same member name as
        /// Server_Errors.NO_INTERNET_CONNECTION but different text, so the full path decides which
        /// message is used.
        /// </summary>
        public struct Error_Messages
        {
            public struct Messenger
            {
                public const string GENERAL = "אופס קרתה תקלה. \n הצוות של מיקמק בודק את התקלה..";
            }

            public struct Network
            {
                public const string NO_INTERNET_CONNECTION = "או או.. \n נראה לי שאנחנו באזור בלי קליטה.. ";
                public const string SERVER_ERROR = "קרתה תקלה, מנסה להתחבר מחדש";
                public const string SERVER_TRYING = "מנסה להתחבר מחדש";
                public const string SERVER_RETRY = "קרתה תקלה , האם תרצה לנסות שוב?";
                public const string INACTIVITY = "נותקת מהשרת בשל חוסר פעילות, לנסות להתחבר מחדש?";
            }
        }

        /// <summary>
        /// Several commands have a response constant that is the command plus "_res": "multi_spin"
        /// and "multi_spin_res", "multi_buySpin" and "multi_buySpin_res", "multi_rank" and
        /// "multi_rank_res". Renaming one side without the other breaks that pairing.
        /// </summary>
        public struct Extension_Commands
        {
            public const string SPIN_REWARDS_LIST = "multi_spinInit";
            public const string SPIN_WHEEL = "multi_spin";
            public const string BUY_SPIN_WHEEL = "multi_buySpin";
            public const string PING = "ping";
            public const string TUTORIAL_REWARD = "multi_endTutorial";
            public const string ERROR_REPORT = "multi_error";
            public const string EMAIL_SERVICE = "us_sendEmail";
            public const string SET_ROOM_VARIABLE = "avt_rvr";

            public const string EXIT = "exit";
            public const string EXIT_MID_GAME = "exitGame";
            public const string TOPIC = "setTopic";
            public const string LEVEL = "setLevel";
            public const string REVIVE = "revive";
            /// <summary>
            /// CHAT_BUILTIN ("msg_e") and EXTRA_TIME ("answerWait") hold the same strings as
            /// Extension_Responses.CHAT_MESSAGE_BUILTIN and Extension_Responses.EXTRA_TIME, so the
            /// same code name travels in both directions.
            /// </summary>
            public const string CHAT_BUILTIN = "msg_e";
            public const string SET_READY = "ready";
            public const string JOIN_ROOM = "avt_joinRoom";

            public const string JOIN_LOBBY_MULTI = "multi_joinLobby";
            public const string COLLECT_PRIZE = "multi_collectPrize";
            public const string RANK = "multi_rank";
            public const string EXTRA_TIME = "answerWait";
            public const string ROADBLOCK_TRANSMIT = "qul";

            /// <summary>
            /// IN_APP_PURCHASE and TAXI_BUY below both hold "multi_purchase", so they send the
            /// identical command. Anything that matches on the string cannot tell the two apart,
            /// and a switch cannot list both as case labels.
            /// </summary>
            public const string IN_APP_PURCHASE = "multi_purchase";
            public const string MULTI = "multi_join";
            public const string SET_RANK_TEMP = "multi_setRankTemp";
            public const string LOG_OFF = "multi_logoff";
            public const string MULTI_REQUEST = "multi_sendRequest";

            public const string TAXI_RENT = "inv_rentItem";
            public const string TAXI_BUY = "multi_purchase";

            public const string AD_PRIZE = "multi_action";

            /// <summary>
            /// "appt" is a prefix of "apptg", so a StartsWith check against GAME_ROOM_INITIALS also
            /// matches game-show room names. The order of such checks decides which branch wins.
            /// </summary>
            public const string GAME_ROOM_INITIALS = "appt";
            public const string GAME_SHOW_ROOM_INITIALS = "apptg";
            public const string HIGH_SCORES_REQUEST = "scr_getTop";

            public const string MUTE_REQUESTS = "multi_setRequest";
            public const string PRESENT_PICK = "pickPresent";
            public const string COLOR_CHANGE = "multi_setSkin";

            /// <summary>
            /// Each of these four has a counterpart in Extension_Responses.Register with "_res"
            /// appended; for example, "rg_details" pairs with "rg_details_res".
            /// </summary>
            public struct Register
            {
                public const string CHECK_REGISTERED_NAME = "rg_chkName";
                public const string REGISTER_USER = "rg_details";
                public const string NAME_GENERATOR = "rg_gNames";
                public const string PASSWORD_GENERATOR = "rg_gPwd";
            }
        }

        public struct Extension_Responses
        {
            public const string FREE_SPIN_NY = "fspin";
            public const string BUY_SPIN = "multi_buySpin_res";
            public const string SPIN_WHEEL_PRIZE = "multi_spin_res";
            public const string SPIN_REWARDS_LIST_RES = "multi_spinInit_res";

            public const string EXTRA_TIME = "answerWait";
            public const string DOLLARS_TIMER = "timer";
            public const string INVITATION_ERROR = "multi_requestReply_res";
            public const string SERVER_RESTART = "restart";
            /// <summary>
            /// USER_LOGGED_OUT and Logouts.LOGGING_FROM_OTHER_DEVICE are both "logout". A C# switch
            /// cannot use both as case labels because duplicate constant cases do not compile, so
            /// only one branch can handle that string.
            /// </summary>
            public const string USER_LOGGED_OUT = "logout";
            public const string COINS_UPDATE = "avt_update_coins";

            public const string HIGH_SCORES_RESULTS = "getTop_res";
            public const string RANK_RESULTS = "multi_rank_res";
            public const string IN_APP_PURCHASE_RESUTLS = "multi_purchase_res";
            public const string HIGH_SCORES_UPDATE_YORK = "chart_york";
            public const string HIGH_SCORES_UPDATE_LONDON = "chart_london";
            public const string TAXI_RENT = "inv_rentItem_res";
            /// <summary>
            /// TAXI_BUY_INAPP is "purchase", which is not the same as IN_APP_PURCHASE_RESUTLS
            /// ("multi_purchase_res"), so purchase results arrive under two different codes.
            /// </summary>
            public const string TAXI_BUY_INAPP = "purchase";

            public const string TEMP_OK = "temp_ok";
            public const string MIKBOX = "mikbox";
            public const string POPUP = "popup";
            public const string INVITATION_REPLY = "multi_requestReply";
            public const string ROOM_UPDATE = "ru";
            public const string ROOM_LIST_INITIAL = "roomList";

            public const string INVITATION = "multi_request";
            public const string START = "start";
            public const string CHAT_MESSAGE = "msg";
            public const string CHAT_MESSAGE_BUILTIN = "msg_e";

            public struct Logouts
            {
                public const string LOGGING_FROM_OTHER_DEVICE = "logout";
            }

            public const string LOGIN_RES = "login_res";
            public const string FORGOT_PASSWORD_METHODS_RES = "us_rcv_qualified_res";
            public const string BLOCKED_RES = "temp_res";

            /// <summary>
            /// "logOK" is a prefix of "logOKAlready", so StartsWith or Contains checks confuse
            /// LOG_OK with LOG_UNECASERY. Exact equality keeps them apart.
            /// </summary>
            public const string LOG_OK = "logOK";
            public const string LOG_DENIED = "logKO";
            public const string LOG_UNECASERY = "logOKAlready";
            public const string LOG_FAILED = "joinKO";
            public const string SERVER_LIST = "server_list";
           
            /// <summary>
            /// CHAT_MIN_CHARACTERS here and CHAT_MIN_CHARS further down hold the same
            /// "chat_min_chars" value. CHAR_MIN_CHARS differs from them by a single letter.
            /// </summary>
            public const string CHAT_CENSOR = "chat_censor";
            public const string CHAT_FLOOD = "chat_flooding";
            public const string CHAT_BLOCKED_TEMP = "chat_blocked_session";
            public const string CHAT_BLOCKED_WARNING = "chat_floating_warning";
            public const string CHAT_BLOCKED_TOMORROW = "chatBlockedTomorrow";
            public const string CENSOR_BAN = "censor_ban";
            public const string CENSOR_BAN_ALERT = "censor_ban_alert";
            public const string CHAT_BLOCKED = "chat_blocked";
            public const string CHAT_MIN_CHARACTERS = "chat_min_chars";
            public const string JOIN_GAME_FAILED = "joinGameFailed";
            public const string AD_PRIZE_RESPONSE = "action";
            public const string PRIZE_RECIEVED = "multi_collectPrize_res";

            /// <summary>
            /// These mirror Extension_Commands.Register member for member, each being the command
            /// string plus "_res".
            /// </summary>
            public struct Register
            {
                public const string CHECK_REGISTERED_NAME_RESPONSE = "rg_chkName_res";
                public const string NAME_GENERATOR_RESULTS = "rg_gNames_res";
                public const string PASSWORD_GENERATOR_RESULTS = "rg_gPwd_res";
                public const string REGISTER_USER_RESPONSE = "rg_details_res";
            }

            public const string CHAR_MIN_CHARS = "char_min_chars";
            public const string CHAT_MIN_CHARS = "chat_min_chars";
            public const string CHART = "chart";


            public const string REGIESTER_RESPONSE = "school";

            /// <summary>
            /// This has the same member name as Extension_Commands.COLOR_CHANGE, but here the value
            /// carries the "_res" suffix, so the enclosing struct decides which one is meant.
            /// </summary>
            public const string COLOR_CHANGE = "multi_setSkin_res";
        }

        public struct File_Names
        {
            /// <summary>
            /// Starts with a slash so it can be concatenated onto a directory path. Passing it to
            /// Path.Combine instead returns just "/avatar.gd", because a rooted second argument
            /// discards the first.
            /// </summary>
            public const string AVATAR = "/avatar.gd";
        }

        public struct Game_Variables
        {
            /// <summary>
            /// These consts are inlined at every use, so code compiled against them picks up a new
            /// value only when rebuilt.
            /// </summary>
            public const int NumberOfQuestions = 4;
            public const int NumberOfQuestionsGameShow = 2;
        }

        public struct Input_Errors
        {
            /// <summary>
            /// Same text as Server_Errors.USERNAME_PASSWORD_WRONG; the two are separate constants,
            /// so editing one does not change the other.
            /// </summary>
            public const string USERNAME_ILLEGAL = "שם מיקמק ו/או סיסמה לא נכונים. בדוק ונסה שנית";
            public const string SHORT_USERNAME_PASSWORD = "שם מיקמק או סיסמה לא נכונים";
            public const string ALREADY_LOGGED = "אתה כבר מחובר עם מיקמק זה";
            public const string CHANGE_PARAMETERS = "הזן שם מיקמק/סיסמה חדשים לפני נסיון נוסף";
        }

        public struct Lobby_Messages
        {
            public const string USERS_ONLY = "אופציה זו זמינה רק למיקמקים רשומים";
            public const string CONNECT_TO_USER = "התחבר למיקמק כדי להשתמש באפשרות זו";
            /// <summary>
            /// INVITATION_RECIEVED ends with a space and INVITATION_RECIEVED_SUFFIX has spaces on
            /// both sides, so joining either with a player name needs no added spacing. KM_LEFT
            /// uses the same X marker and text as Trivia_Messages.KM_LEFT.
            /// </summary>
            public const string INVITATION_RECIEVED = "מזמין אותך למשחק ";
            public const string INVITATION_RECIEVED_SUFFIX = " רוצה לשחק איתך במונית ";
            public const string NO_CAB = "בכדי לעבור למונית ספיישל, עליכם לרכוש מונית";
            public const string NO_TAXI = "כדי להזמין חברים למשחק פרטי עליך להיות בעל מונית";
            public const string NO_TAXI_INVITES = "כדי למנוע הזמנות עלייך להיות מיקמק רשום למיקמק";
            public const string KM_LEFT = "X ק\"מ לתחנה הבאה";
            public const string HIGHSCORE_ERROR = "ישנה בעיה בהצגת טבלת המובילים, אנא נסו שוב מאוחר יותר";
            public const string LOGIN_ERROR = "ישנה בעיה בהתחברות, אנא נסו שוב מאוחר יותר";
            public const string CRAETE_ACCOUNT = "אופציה זו זמינה רק למיקמקים רשומים. לחץ כאן להרשמה";
        }

        public struct Lobby_Prompts
        {
            public const string REQUESTS_SENT_SINGULAR = "נשלחה בקשה לשחקן. \n ממתין לאישור שלו";
            public const string REQUESTS_SENT_PLURAL = "נשלחו בקשות לשחקנים. \n ממתין לאישור שלהם";
            public const string NOT_ENOUGH_PLAYERS = "בחרו לפחות שחקן אחד \n שיצטרף למשחק שלך";
            public const string NOT_ENOUGH_PLAYERS_ENGLISH = "choose players to play with";
            /// <summary>
            /// The digit 3 sits inside the Hebrew text and is not linked to any constant here, so a
            /// different invitation limit means editing this string too.
            /// </summary>
            public const string REQUESTS_LIMIT_REACHED = "ניתן להזמין עד 3 משתתפים בכל משחק";

        }

        public struct Server_Errors
        {
            public const string INACTIVITY = "נותקת מהשרת בשל חוסר פעילות";
            public const string LOGGED_OUT = "נותקת מהמשחק עקב חיבור ממכשיר אחר";
            public const string GENERAL_ERROR = "משהו השתבש כאן.. אולי ננסה שוב?";
            public const string USERNAME_PASSWORD_WRONG = "שם מיקמק ו/או סיסמה לא נכונים. בדוק ונסה שנית";
            public const string USERNAME_PASSWORD_CHANGED = "שם מיקמק ו/או סיסמה השתנו, אנא התחבר מחדש";
            public const string ALREADY_LOGGED_IN = "מיקמק זה כבר מחובר";
            public const string JOIN_ERROR = "ישנה תקלה בהצטרפות לחדר, אנא נסה שנית מאוחר יותר";
            /// <summary>
            /// SERVER_DOWN and XML_DOWN carry identical text but are separate constants.
            /// </summary>
            public const string SERVER_DOWN = "ישנה בעיה בשרת, נסו שנית מאוחר יותר";
            public const string BLOCKED_LOGIN = "נחסם החיבור למיקמק זה, נסה להתחבר שוב במועד מאוחר יותר";
            public const string CONNECTION_RECOVERED = "החיבור לשרת חזר!";
            public const string IDLE = "הלו, מישהו שם?";
            public const string KICKED = "נותקת מהשרת עקב התנהגות בלתי הולמת";
            public const string XML_DOWN = "ישנה בעיה בשרת, נסו שנית מאוחר יותר";
            public const string NO_INTERNET_CONNECTION = "או או.. לא קולטים אתכם \n בדקו את החיבור שלכם ל- WIFI ";

        }

        public struct Share_Messages
        {
            /// <summary>
            /// Each share text ends with the literal word link. HIGHSCORE_SHARE_TOP and
            /// MILLION_SHARE also carry an X marker, and none of these is filled in here.
            /// </summary>
            public const string HIGHSCORE_SHARE_TOP = "הגעתי למקום X באפליקציית המונית למיליון! הורידו את האפליקציה ונראה אם תצליחו לעקוף אותי...  link";
            public const string HIGHSCORE_SHARE_REGULAR = "חושבים שתצליחו להיות אלופי המונית למיליון? הורידו את האפליקציה והתחילו לשחק!  link";
            public const string MILLION_SHARE = "זכיתי בX מטבעות מיקמק! הורידו את האפליקציה ותוכלו לזכות במלאאאאא מטבעות link";
            public const string SCREENSHOT_ADD = "הורידו את אפליקציית המונית למיליון \n והתחילו לשחק";
        }

        public struct Static_Events
        {
            /// <summary>
            /// A plain ASCII code, unlike the neighboring structs that hold Hebrew display text.
            /// </summary>
            public const string LIMBO_GAME = "game_lobby";
        }

        public struct Store_Messages
        {
            public const string IAP_ERROR = "קניית השדרוג נכשלה, אנא נסו שוב מאוחר יותר";
            public const string IAP_ERROR_PRE = "קרתה תקלה בנסיון קניית שדרוג, אנא נסו שוב מאוחר יותר";
            public const string BILLING_DISABLED = "קניית מוצרים למכשיר זה אינה זמינה, בדוק את ההגדרות";
            public const string AD_FAILED = "שגיאה בהצגת הפרסומת, נסו שנית מאוחר יותר";
            public const string ALREADY_OWN = "כבר יש לך מונית";
            public const string NOT_ENOUGH_COINS = "אין לך מספיק מטבעות בכדי להשלים את הרכישה";
            public const string GENERAL_ERROR = "אירעה בעיה בעת קניית מונית, נסה שוב מאוחר יותר";
            public const string BOUGHT_TAXI = "מזל טוב! קנית מונית";
            /// <summary>
            /// Begins with a space, unlike the other store messages, so concatenating it after
            /// other text keeps a gap.
            /// </summary>
            public const string RENTED_TAXI_FOR_A_DAY = " תתחדש! שכרת מונית ליום";
            public const string RENTED_TAXI_FOR_A_MATCH = "מזל טוב! קיבלת מונית למשחק";
        }

        public struct Trivia_Messages
        {
            /// <summary>
            /// Most messages come in pairs split by suffix (SINGULAR/PLURAL, SOLO/TEAM), so
            /// one-player and team wording are stored separately and a wording change usually needs
            /// both. The _ENGLISH variants repeat three exit prompts in English.
            /// </summary>
            public const string ALMOST_START = "רק הנהג יכול לענות על השאלה הבאה \n תתכוננו לעזור, כבר מתחילים...";
            public const string ROADBLOCK_START_OWNER_SINGAL = "מחסום לפניך! \n כדי להמשיך במשחק ענה על השאלה הבאה";
            public const string ROADBLOCK_START_OWNER_PLURAL = "מחסום לפניכם! \n כדי להמשיך במשחק ענה על השאלה הבאה";
            public const string EMPTY_ROADBLOCK = "הזן תשובה לשאלת המחסום";
            public const string LOST_ERROR = "עקב תקלה נגמר המשחק, אנא נסו שנית מאוחר יותר";
            public const string DRIVER_LEFT = "המשחק נגמר מכיוון שהנהג \n עזב את המשחק";
            /// <summary>
            /// These UPGRADE_RECEIVED pieces carry their own spaces and commas, so they join into a
            /// sentence by plain concatenation, for example UPGRADE_RECEIVED_INITIAL +
            /// UPGRADE_RECEIVED_TYPE_FUEL + UPGRADE_RECEIVED_END.
            /// </summary>
            public const string UPGRADE_RECEIVED_INITIAL = "קיבלתם שדרוג ";
            public const string UPGRADE_RECEIVED_TYPE_FIFTY = ",50/50 ";
            public const string UPGRADE_RECEIVED_TYPE_QUESTION = "החלפת שאלה, ";
            public const string UPGRADE_RECEIVED_TYPE_FUEL = "תוספת דלק, ";
            public const string UPGRADE_RECEIVED_END = "בקשו מהנהג להפעיל אותו";
            public const string UPGRADE_RECEIVED_END_DRIVER = "בחרו מתי להפעיל אותו";
            public const string EXIT_GAME_SINGLE = "יש עוד מלא מטבעות לצבור!\nאולי תישארו עוד קצת?";
            public const string EXIT_GAME_TEAM_NO_COINS = "הכיף רק התחיל, שווה להישאר\nחלק מהקבוצה ולהרוויח בגדול!";
            public const string EXIT_GAME_TEAM_WITH_COINS = "חכו רגע, שווה להישאר! אתם יכולים להוביל את הקבוצה ולהרוויח עוד מלא מטבעות!";
            public const string EXIT_GAME_SINGLE_ENGLISH = "There's more coins to earn\nMaybe stay longer?";
            public const string EXIT_GAME_TEAM_NO_COINS_ENGLISH = "The fun just began\nStay and earn more coins!";
            public const string EXIT_GAME_TEAM_WITH_COINS_ENGLISH = "Before you leave, There's still more coins to earn!";
            public const string ROADBLOCK_INTRO = "כדי להמשיך להתקדם עליכם לענות על השאלה הבאה. שימו לב! אתם יכולים להתייעץ בינכם דרך הדיבורית אבל הנהג הוא זה שצריך/ רק הנהג יכול לכתוב את התשובה, בהצלחה!";
            public const string UPGRADE_ACTIVE = "השדרוג פעיל";
            public const string ROADBLOCK_PASSED_PLURAL = "כל הכבוד, עברתם את שאלת המחסום! \n המשיכו להתקדם אל היעד!";
            public const string ROADBLOCK_PASSED_SINGULAR = "כל הכבוד, עברת את שאלת המחסום! \n המשך להתקדם אל היעד!";
            public const string ROADBLOCK_OUT_OF_TIME_PLURAL = "נגמר הזמן.. \n לא הצלחתם לעבור את המחסום";
            public const string ROADBLOCK_OUT_OF_TIME_SINGULAR = "נגמר הזמן.. \n לא הצלחת לעבור את המחסום";
            public const string ROADBLOCK_WRONG_ANSWER_PLURAL = "תשובה לא נכונה... לא הצלחתם לעבור את המחסום";
            public const string ROADBLOCK_WRONG_ANSWER_SINGULAR = "תשובה לא נכונה... לא הצלחת לעבור את המחסום";
            public const string WON_MILLION_PLURAL = "וואוו! תהיו גאים בעצמכם, כי...הגעתם ליעד!";
            public const string WON_MILLION_SINGULAR = "וואוו! תהיה גאה בעצמך, כי...הגעת ליעד!";
            public const string WON_COINS_TEAM = "הייתם קבוצה טובה, וכל אחד מכם זוכה ב מטבעות!";
            public const string WON_COINS_SOLO = "שיחקת יפה מאוד וזכית ב מטבעות";
            public const string CHECKPOINT_EASY_PLURAL = "כל הכבוד! צברתם X מטבעות!";
            public const string CHECKPOINT_EASY_SINGULAR = "כל הכבוד! צברת X מטבעות!";
            public const string CHECKPOINT_MEDIUM_PLURAL = "פשש.. אתם ממש מקצוענים! \n המשיכו כך ואולי תגיעו לפרס הגדול!";
            public const string CHECKPOINT_MEDIUM_SINGULAR = "פשש.. אתה ממש מקצוען! \n המשך כך ואולי תגיע לפרס הגדול!";
            public const string CHECKPOINT_HARD_PLURAL = "גדולים! צברתם X מטבעות! עכשיו השאלות כבר נהיות ממש קשות.. כדאי לחשוב טוב טוב לפני שעונים...";
            public const string CHECKPOINT_HARD_SINGULAR = "גדול! צברת X מטבעות! עכשיו השאלות כבר נהיות ממש קשות.. כדאי לחשוב טוב טוב לפני שעונים...";
            public const string LOST_NO_FUEL_BABY = "אופס, נגמר לכם הדלק! \n נסו שוב בנסיעה הבאה.. ";
            public const string LOST_NO_FUEL_BABY_SINGULAR = "אופס, נגמר לך הדלק! \n נסה שוב בנסיעה הבאה.. ";
            public const string LOST_NO_FUEL_EASY = "אופס, נגמר לכם הדלק.. ";
            public const string LOST_NO_FUEL_EASY_SINGULAR = "אופס, נגמר לך הדלק.. ";
            public const string LOST_NO_FUEL_MEDIUM = "הייתם טובים, אבל נגמר לכם הדלק... תמשיכו לנסות ותגיעו רחוק יותר! ";
            public const string LOST_NO_FUEL_MEDIUM_SINGULAR = "היית טוב, אבל נגמר לך הדלק... \n תמשיך לנסות ותגיע רחוק יותר! ";
            public const string LOST_NO_FUEL_HARD = " אייייי! זה היה קרוב...  הייתם מצויינים וכמעט והגעתם ליעד! ";
            public const string LOST_NO_FUEL_HARD_SINGULAR = " אייייי! זה היה קרוב...  היית מצויין וכמעט והגעת ליעד! ";
            public const string LOST_THREE_ANSWERS = "לא ענית על 3 שאלות \n ולכן נגמר המשחק";
            public const string LOST_THREE_ANSWERS_OTHER_PLAYER = ", לא ענית על 3 שאלות - המשחק שלך הסתיים";
            public const string ROADBLOCK_AUTH = "רק נהג המונית יכול לענות על השאלה";
            public const string ROADBLOCK_WRITE_HERE = "הקלד תשובתך כאן...";
            public const string REACHED_CHECKPOINT_SOLO = "יפה מאוד, הגעת לתחנה!";
            public const string REACHED_CHECKPOINT_TEAM = "יפה מאוד, הגעתם לתחנה!";
            public const string ROADBLOCK_MESSAGE_SOLO = "עליך לענות נכון באנגלית כדי להמשיך במשחק";
            public const string ROADBLOCK_MESSAGE_TEAM = "עזרו לנהג לענות נכון כדי להמשיך במשחק";
            public const string ROADBLOCK_MILLION_MESSAGE_SOLO = "ענו נכונה בשביל לזכות במיליון!";
            public const string ROADBLOCK_MILLION_MESSAGE_TEAM = "עזרו לנהג לענות נכון כדי לזכות במיליון!";
            public const string REACHED_ROADBLOCK_SOLO = "הגעת למחסום";
            public const string REACHED_ROADBLOCK_TEAM = "הגעתם למחסום";
            public const string ROADBLOCK_PASSED_SOLO = "כל הכבוד! עברת את המחסום";
            public const string ROADBLOCK_PASSED_TEAM = "כל הכבוד! עברתם את המחסום";
            public const string REACHED_MILLION_SOLO = "כל הכבוד! הגעת ליעד!";
            public const string REACHED_MILLION_TEAM = "כל הכבוד! הגעתם ליעד!";
            public const string END_GAME_SOLO = "שיחקת יפה מאוד, \n זכית ב X מטבעות ";
            public const string END_GAME_TEAM = "שיחקתם יפה מאוד, \n זכיתם ב X מטבעות ";
            /// <summary>
            /// These km texts rely on the literal X marker and an escaped \" inside the Hebrew
            /// abbreviation; removing the backslash would end the string literal early.
            /// </summary>
            public const string KM_LEFT = "X ק\"מ לתחנה הבאה";
            public const string KM_LEFT_MILLION = "X ק\"מ למיליון";
            public const string KM_DROVE_SINGULAR = " ונסעת X ק\"מ ";
            public const string KM_DROVE_TEAM = "נסעתם X ק\"מ ";
            public const string FIFTY_FIFTY_TOOLTIP = "שדרוג 50/50 פעיל \n בעוד X ק\"מ ";
            public const string NEXT_QUESTION_TOOLTIP = "החלפת שאלה פעיל \n בעוד X ק\"מ ";
            public const string EXTRA_FUEL_TOOLTIP = "תוספת דלק פעיל \n בעוד X ק\"מ ";
        }

        public struct Trivia_Variables
        {
            /// <summary>
            /// All three share the "up_" prefix. Exact string comparison is needed to tell them
            /// apart.
            /// </summary>
            public const string FUEL_UPGRADE = "up_fuel";
            public const string HALVE_UPGRADE = "up_5050";
            public const string NEXT_QUESTION_UPGRADE = "up_nextQ";
        }

        public struct Urls
        {
            /// <summary>
            /// SUBSCRIBE, BIRTHDAY_UPDATE and CUSTOMER_SUPPORT_PASSWORD_RECOVERY end in an open
            /// query parameter, so a value is appended directly. A user name containing spaces or
            /// Hebrew letters needs Uri.EscapeDataString before it is appended.
            /// </summary>
            public const string SUBSCRIBE = "https://www.solmevik.example/servlet/productList?ctg=2&src=appmiktok_";
            public const string SAFE_CHAT = "https://www.solmevik.example/jsp/parents/login.jsp?menu=parents&src=app_vw_safechat";
            public const string BIRTHDAY_UPDATE = "http://www.solmevik.example/jsp/help/contact_techincal.jsp?tem=birthdaydate&userName=";
            public const string CUSTOMER_SUPPORT_PASSWORD_RECOVERY = "https://www.solmevik.example/jsp/help/contact_techincal.jsp?tem=pwd&userName=";
            public const string PASSWORD_RESET = "https://www.solmevik.example/jsp/users/recoverPWD.jsp?source=app_york_pwd";
        }

        public struct User_Variables
        {
            /// <summary>
            /// Most keys are one to three letters and case-sensitive, so "sK" and "sKW" are
            /// different keys. IPHONE and ANDROID here hold single letters unrelated to the
            /// Platforms names. TAXI is the only int member here.
            /// </summary>
            public const string SPINS = "spin";
            public const string WHEEL_SPIN_PROGRESS = "wsp";
            public const string IPHONE = "o";
            public const string ANDROID = "v";
            public const string DATABASE_ID = "i";
            public const string KEY = "k";
            public const string MEMBER = "m";
            public const int TAXI = 73;
            public const string COINS = "c";
            public const string DOLLARS = "d";
            public const string DAILY_BONUS = "dailyb";
            public const string COINS_ACCUMILATED = "sC";
            public const string STARS_ACCUMILATED = "sK";
            public const string INVENTORY = "inv";
            public const string CHAT_STATUS = "cs";
            /// <summary>
            /// Holds the same "chart" text as Extension_Responses.CHART.
            /// </summary>
            public const string CHART = "chart";
            public const string FREE_LONDON = "gll";
            public const string FREE_YORK = "gln";
            public const string SUBSCRIPTION_BOUGHT = "ub";
            public const string MAGIC = "mg";
            public const string TOPIC = "topic";
            public const string LEVEL = "num";
            public const string PLAYERS_COUNT = "playeramount";
            public const string COMPETITION_COMING = "WKComing";
            public const string COMPETITION_ACCUMILATED_KM = "sKW";
            public const string COMPETITION_START_DATE = "WKstart";
            public const string COMPETITION_END_DATE = "WKend";
            public const string COMPETITION_ACTIVE = "WKActive";
            public const string COMPETITION_ENDED = "DFCO";

            public const string DENY_REQUESTS = "denyRequest";
        }

        public struct XML
        {
            /// <summary>
            /// A bare int with no unit attached here.
            /// </summary>
            public const int XML_TIMEOUT = 12;
        }




    }


}
