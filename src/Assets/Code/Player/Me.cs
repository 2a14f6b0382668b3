/*
 * Holds the local player's account state and fills it from two sources. SetUsersInfo reads a
 * LitJson object with short keys for currencies, progress, inventory, chat and subscription flags.
 * SetDetails stores a SmartFox User and derives cab status, equipped color and item, rank and
 * database id from that user's variables. Inventory ids are sorted by numeric range into emoji,
 * animation, color and skin lists; some skin ids are merged into one id and others are dropped
 * through an ignore list built in the constructor. User_Equipped is a small read-only pair of
 * optional color and equipped codes.
 */
using LitJson;
using SmartFoxClientAPI.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using static Assets.Code.Auxiliary.Globals;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.Player
{
    /// <summary>
    /// Serializable credential holder; the constructor fills only name and password, so _equipped
    /// stays null until something else sets it.
    /// </summary>
    [Serializable]
    public class Login_Details
    {
        public string _username;
        public string _password;
        public string _equipped;
        
        public Login_Details(string username, string password)
        {
            _username = username;
            _password = password;
        }
    }
    public class Me
    {
        public double _coins;

        public int _mikcash;
        public int _spins;
        public int _wheelSpinProgress;

        public int _databaseId;
        public int _rank;
        public double _dailyBonus;
        public bool _guest;
        public bool _blockInvites;
        public int _starsAccumilated;
        public int _competitionKmAccumilated;
        public double _coinsAccumilated;
        public int _chartPosition;
        public CabType _cabStatus;
        public Color _color;
        public int _colorCode;
        public string _userName;
        public string _tempUserName;
        public int _freeGamesLondon;
        public int _freeGamesNewYork;
        public bool _purchasedSubscription;
        public int _equipped;
        public bool _rankChanged;
        /// <summary>
        /// These lists are created lazily in AddToInventory, whereas _colorsList and _ignoreList
        /// are built in the constructor.
        /// </summary>
        public List<int> _skinsList;
        public List<int> _gameAnimationsList;
        public List<int> _emojiesList;
        public List<int> _colorsList;
        public List<int> _ignoreList;
        public Chat_Status _chatStatus;
        public User User;

        public string UserName
        {
            get => _userName;
            set => _userName = value;
        }

        public string TempUsername
        {
            get => _tempUserName;
            set => _tempUserName = value;
        }

        /// <summary>
        /// Copies server values into fields. Keys c, sC and sK are read without a null check, while
        /// the others are optional. An absent optional key leaves its field unchanged, except gll,
        /// gln and ub, which reset their fields to 0 or false.
        /// </summary>
        public void SetUsersInfo(JsonData jsonDataObject)
        {
            _coins = Convert.ToDouble(jsonDataObject["c"].ToString());
            _coinsAccumilated = Convert.ToDouble(jsonDataObject["sC"].ToString());
            _starsAccumilated = Convert.ToInt32(jsonDataObject["sK"].ToString());

            if (jsonDataObject["d"] != null)
                _mikcash = int.Parse(jsonDataObject["d"].ToString());

            if (jsonDataObject["spin"] != null)
                _spins = int.Parse(jsonDataObject["spin"].ToString());

            if (jsonDataObject["wsp"] != null)
                _wheelSpinProgress = int.Parse(jsonDataObject["wsp"].ToString());

            if (jsonDataObject["dailyb"] != null)
                _dailyBonus = Convert.ToDouble(jsonDataObject["dailyb"].ToString());

            if (jsonDataObject["inv"] != null)
            {
                // inv is a comma-separated id list such as "14268,38001": 14268 ends up as skin
                // 17091 and 38001 as an emoji. Each entry goes through int.Parse, so a blank or
                // non-numeric entry throws FormatException and the rest of the method does not
                // run.
                string inventory = (string)jsonDataObject["inv"];
                if (!string.IsNullOrEmpty(inventory))
                {
                    List<int> invItems = inventory.Split(',').Select(int.Parse).ToList();

                    foreach (var item in invItems)
                    {
                        // Ids in _ignoreList are dropped here before routing, so they never reach
                        // any list.
                        if(!PartOfSkinItem(item))
                            AddToInventory(item);
                    }
                }
            }

            //Set the chat status
            if (jsonDataObject["cs"] != null)
            {
                // Only -1, -2 and 1 are mapped. Any other code, including 0, leaves _chatStatus as
                // it was, which is Free on a new object because Free is the enum's zero value.
                var cs = (int)jsonDataObject["cs"];
                if (cs == -1)
                    _chatStatus = Chat_Status.Blocked_Forever;
                else if (cs == -2)
                {
                    _chatStatus = Chat_Status.Blocked_Tomorrow;
                }
                else if (cs == 1)
                {
                    _chatStatus = Chat_Status.Secured;

                }
            }

            if (jsonDataObject["gll"] != null)
                _freeGamesLondon = (int)jsonDataObject["gll"];
            else
                _freeGamesLondon = 0;

            if (jsonDataObject["gln"] != null)
                _freeGamesNewYork = (int)jsonDataObject["gln"];
            else
                _freeGamesNewYork = 0;
        

            // Only the key's presence matters; its value is never read.
            if (jsonDataObject["ub"] != null)
                _purchasedSubscription = true;
            else
                _purchasedSubscription = false;

            int num;
            var sKW = jsonDataObject["sKW"];
            if (sKW != null)
            {
                // When parsing fails, TryParse sets num to 0, so a malformed sKW resets the
                // competition distance to 0 rather than keeping the old value.
                int.TryParse(sKW.ToString(), out num);
                _competitionKmAccumilated = num;
            }
        }

        /// <summary>
        /// Maps user variable o to a CabType, stores it and returns it. Numbers arrive as double,
        /// hence the double cast before the int cast, and a missing o counts as 0 (NoCab). A value
        /// outside 0 to 4 matches no case, so the previous _cabStatus is returned unchanged.
        /// </summary>
        public CabType SetCabStatus()
        {
            int cType = 0;
            if (User.GetVariable("o") != null)
                cType = (int) (double) User.GetVariable("o");

            switch (cType)
            {
                case 0://Event is over No boosters/cabs
                    _cabStatus = CabType.NoCab;
                    break;
                case 1: //Normal
                    _cabStatus = CabType.Normal;
                    break;
                case 2://NewYork For A Day
                    _cabStatus = CabType.NY_For_A_Day;
                    break;
                case 3://London For A Day
                    _cabStatus = CabType.London_For_A_Day;
                    break;
                case 4://London and NY For A DAy
                    _cabStatus = CabType.Both_For_A_Day;
                    break;
            }
            return _cabStatus;
        }

        /// <summary>
        /// Reads user variable e. With a comma, as in "100,14214", the first part becomes
        /// _colorCode (100) and the second becomes _equipped (14214). Without a comma the whole
        /// value is the color code and _equipped keeps its previous value. With no e at all, the
        /// color code falls back to 100, the first entry of the default colors list.
        /// </summary>
        public void SetEquipped()
        {
            _color = Colors.GetSolmevikColor(User);

            //Set the equipped things that you have on
            if (User.GetVariable("e") != null)
            {
                string sEquipped = User.GetVariable("e").ToString();
                
                // Data has the form ColorCode,Equipped when an equipped animation code exists, e.g. "100,14214"
                if (sEquipped.Contains(","))
                {
                    string[] equippedData = sEquipped.Split(',');
                    _colorCode = int.Parse(equippedData[0]);
                    _equipped = int.Parse(equippedData[1]);
                }
                else
                    _colorCode = int.Parse(sEquipped);
            }
            else
                _colorCode = 100;
        }


        /// <summary>
        /// Routes an id by range: 38001-38012 emoji, 38501-38506 game animation, 238-241 color,
        /// anything else skin. Only skins merged through IsItemFromSkins are checked for
        /// duplicates, so adding any other id twice stores it twice.
        /// </summary>
        public void AddToInventory(int item)
        {
            //Is Emoji
            if (item >= 38001 && item <= 38012)
            {
                if (_emojiesList == null)
                    _emojiesList = new List<int>();

                _emojiesList.Add(item);
            }
            //Is Special animation:
            else if (item >= 38501 && item <= 38506)
            {
                if (_gameAnimationsList == null)
                    _gameAnimationsList = new List<int>();

                _gameAnimationsList.Add(item);
            }
            //Animation/Color
            else if (item >= 238 && item <= 241)
            {
                // No null check is needed here because the constructor creates _colorsList.
                _colorsList.Add(item);
            }
            else //Cabs/Skins
            {
                if (_skinsList == null)
                    _skinsList = new List<int>();

                // IsItemFromSkins both tests and adds: for a mapped id it inserts the target skin
                // and returns true, so the raw id itself is not stored.
                if (!IsItemFromSkins(item))
                    _skinsList.Add(item);
            }
        }

        //Just a shortener for assigning skins  
        bool IsItemFromSkins(int itemId)
        {
            // Several source ids share one skin. For example, 19263 and 14268 both yield 17091,
            // which is added only if absent, so owning both still leaves one entry. This relies on
            // _skinsList being non-null, which AddToInventory ensures before calling.
            if (itemId == 19263 || itemId == 14268)
            {
                if (!_skinsList.Contains(17091))
                    _skinsList.Add(17091);
                return true;
            }
            if (itemId == 19269 || itemId == 14272)
            {
                if (!_skinsList.Contains(17090))//Big blue
                    _skinsList.Add(17090);
                return true;
            }
            if (itemId == 19264 || itemId == 14273 || itemId == 19262)
            {
                if (!_skinsList.Contains(17092))//Small Pink
                    _skinsList.Add(17092);
                return true;
            }
            if (itemId == 19265 || itemId == 14274)
            {
                if (!_skinsList.Contains(17093))//Small white
                    _skinsList.Add(17093);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// True for ids in the constructor's ignore list; SetUsersInfo uses it to skip those ids.
        /// </summary>
        bool PartOfSkinItem(int itemId)
        {
            return _ignoreList.Contains(itemId);
        }

        /// <summary>
        /// If variable r is absent, _rank keeps its current value, which is 1 on a new object.
        /// </summary>
        public void SetRank()
        {
            if (User.GetVariable("r") != null)
            {
                object rank = User.GetVariable("r");
                ExtractRank(rank);
            }
        }

        /// <summary>
        /// Accepts the rank as a double, a string or an int; any other type is ignored and _rank is
        /// unchanged. A non-numeric string makes int.Parse throw.
        /// </summary>
        private void ExtractRank(object rankObject)
        {
            if (rankObject is double)
            {
                _rank = (int) (double) rankObject;
            }
            else if (rankObject is string)
            {
                _rank = int.Parse((string) rankObject);
            }
            else if (rankObject is int)
            {
                _rank = (int)rankObject;
            }
        }
        
        /// <summary>
        /// Unlike SetRank, this also raises _rankChanged; nothing in this class resets the flag.
        /// </summary>
        public void SetNewRank(object rankObject)
        {
            ExtractRank(rankObject);
            _rankChanged = true;
        }

        //If user is a guest
        public void GuestLogin()
        {
            // Zeroes both free-game counters alongside the guest flag.
            _guest = true;
            
            _freeGamesNewYork = 0;
            _freeGamesLondon = 0;
        }

        /// <summary>
        /// User must be stored first because each following Set call reads it. The guest check
        /// reads the global Player.Myself instance, not this object, so skipping UpdateEquipped
        /// depends on _guest already being set on that instance.
        /// </summary>
        public void SetDetails(User user)
        {
            User = user;

            SetCabStatus();
            SetEquipped();

            SetRank();
            var dbIdObject = User.GetVariable("i");
            if (dbIdObject != null)
            {
                // Like other numeric variables, i arrives as a double; when it is missing,
                // _databaseId keeps its previous value.
                _databaseId = (int) (double) dbIdObject;
            }
            
            if (!Assets.Code.Auxiliary.Globals.Player.Myself._guest)
            {
                // Run on the main Unity thread, so that we can run Unity stuff.
                Executor.QueueExecution(UpdateEquipped);
            }
        }

        /// <summary>
        /// Runs through Executor on the main thread; it finds the cached user manager in the scene
        /// and asks it to refresh equipped items.
        /// </summary>
        private void UpdateEquipped()
        {
            Assets.Code.Auxiliary.Object_Mapper.FindObjectOfType<global::Code.solnonia.Code.Cache.Users.Cached_User_Manager>().UpdateUserEquipped();
        }


        //All the available chat statues
        public enum Chat_Status
        {
            Free,
            Blocked_Forever,
            Blocked_Tomorrow,
            Secured
        }

        //Cab Types
        public enum CabType
        {
            NoCab,
            Normal,
            NY_For_A_Day,
            London_For_A_Day,
            Both_For_A_Day
        };

        public Me()
        {
            // Default rank before any server value arrives.
            _rank = 1;

            // Base colors 100 to 111 are owned from the start; 100 is also SetEquipped's fallback
            // color code.
            _colorsList = new List<int>()
            {
                100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111
            };

            // Ids listed here are skipped when the inventory string is read.
            _ignoreList = new List<int>()
            {
                14210,
                19188,
                19189,
                14211,
                19190,
                19191,
                19192,
                14212,
                19193,
                19194,
                14213,
                19195,
                19196,
                19197,
                14214,
                19214,
                14215,
                19198,
                22015,
                14216,
                19199,
                19200,
                22017,
                14217,
                19201,
                19202,
                19203,
                22003,
                14218,
                19204,
                22004,
                14219,
                19205,
                19206,
                19207,
                19208,
                22005,
                22006,
                19209,
                19210,
                22007,
                22008,
                14220,
                19213,
                14221
            };
        }
    }

    /// <summary>
    /// The nullable fields distinguish a missing value from 0: the one-argument constructor leaves
    /// Equipped null, and the parameterless one leaves both values null.
    /// </summary>
    public class User_Equipped
    {
        private readonly int? _color;
        private readonly int? _equipped;

        public User_Equipped(int color, int equipped)
        {
            _equipped = equipped;
            _color = color;
        }

        public User_Equipped(int color)
        {
            _color = color;
        }
        
        public User_Equipped()
        {
            
        }

        public int? Color => _color;

        public int? Equipped => _equipped;
    }
}
