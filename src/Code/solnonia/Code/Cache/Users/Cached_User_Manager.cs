/*
 * Keeps a short list of remembered logins in the "/avatar.gd" save file through SaveLoad, with the
 * most recent login at index 0. Each method loads the whole list, changes it in memory and saves
 * it back, so nothing is held between calls. SaveUser adds or refreshes an entry and caps the
 * list. UpdateUserEquipped refreshes the current player's entry and moves it to the front.
 * RemoveUsersPassword blanks the current player's password, so a later SaveUser replaces that
 * entry.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Player;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using JsonData = LitJson.JsonData;
using UnityEngine;
using Assets.Code.Managers;
using Assets.Code.UI.Prompts;

namespace Code.solnonia.Code.Cache.Users
{
    public class Cached_User_Manager : MonoBehaviour
    {
        private Login_Details_List list;
        Dictionary<string, Action<object>> _responseHandlers;
        private bool _registering;

        public Login_Details GetLastLoggedUserIfExists()
        {
            var cachedUsers = GetCachedUsers();
            if(cachedUsers == null) { return null; }
            if(cachedUsers.Count == 0) { return null; }
            // Index 0 is the newest entry because every save inserts at the front.
            return cachedUsers[0];
        }
        public List<Login_Details> GetCachedUsers() 
        {
            object loadedDataObject = SaveLoad.Load("/avatar.gd");
            if(loadedDataObject == null) { return null; }
            Login_Details_List loadedData = (Login_Details_List) loadedDataObject;
            return loadedData._logins;
        }
        public void SaveUser(Login_Details newUser) 
        {
            object loadedDataObject = SaveLoad.Load("/avatar.gd");
            Login_Details_List loadedData = null;
            bool canSave = false;
            int maximumSavedUsers = 3;
            if (loadedDataObject != null)
            {
                loadedData = (Login_Details_List)loadedDataObject;
                // A list of 3 or more entries marks the third entry for removal to make room; the
                // duplicate check below can cancel that.
                if(loadedData._logins.Count >= maximumSavedUsers) { canSave = true; }
            }

            if (loadedData == null) 
            {
                loadedData = new Login_Details_List { _logins = new List<Login_Details>() };
            }
            foreach (Login_Details user in loadedData._logins)
            {
                // Names are compared in lower case.
                bool isUsers = Text.AreUsersTheSame(user._username.ToLower(), newUser._username.ToLower());
                if(isUsers)
                {
                    // The same name with a blank or different password, ignoring case, drops the
                    // old entry instead of trimming. The loop breaks at once, so the list is not
                    // enumerated after it changes. A matching password leaves the file untouched.
                    if(string.IsNullOrEmpty(user._password) || !user._password.ToLower().Equals(newUser._password.ToLower())) { 
                        loadedData._logins.Remove(user);
                        canSave = false;
                        break;
                    } 
                    else { return;}
                }
            }
            // Trace with [A, B, C]: saving a new D removes C and gives [D, A, B]; saving B with a
            // new password removes the old B and gives [B, A, C].
            if(canSave) { loadedData._logins.RemoveAt(maximumSavedUsers - 1); }
            loadedData._logins.Insert(0, newUser);
            SaveLoad.Save(loadedData, "/avatar.gd");
        }
        public void RemoveUsersPassword() 
        {
            object loadedDataObject = SaveLoad.LoadUsers();
            if (loadedDataObject == null) { return; }
            Login_Details_List loadedData = (Login_Details_List)loadedDataObject;
            if (loadedData._logins.Count == 0) { return; }
            for(int i = 0; i < loadedData._logins.Count; i++)
            {
                // The stored name is matched against either of the player's two name forms, and
                // only the first match is changed.
                if (Text.AreUsersTheSame(loadedData._logins[i]._username, Globals.Player.Myself.UserName) ||
                    Text.AreUsersTheSame(loadedData._logins[i]._username, Globals.Player.Myself.User.GetName()))
                {
                    loadedData._logins[i]._password = string.Empty;
                    break;
                }
            }
            SaveLoad.Save(loadedData);
        }
        public void DeleteAllUsers() 
        {
            SaveLoad.Delete("/avatar.gd");
        }
        public void DeleteUser(Login_Details user) 
        {
            Login_Details_List loadedData = (Login_Details_List)SaveLoad.Load("/avatar.gd");
            // When just one entry is stored, the whole store is deleted through DeleteUsers
            // without comparing names.
            if(loadedData._logins.Count == 1)
            {
                SaveLoad.DeleteUsers();
                loadedData._logins.Clear();
                return;
            }
            int userIndex = -1;
            for(int i = 0 ; i < loadedData._logins.Count; i++)
            {
                // Unlike the other methods, this match is an exact, case-sensitive comparison.
                bool isUsers = loadedData._logins[i]._username.Equals(user._username);
                if (isUsers)
                {
                    userIndex = i;
                    break;
                }
            }
            if(userIndex == -1) { return; }
            loadedData._logins.RemoveAt(userIndex);
            SaveLoad.Save(loadedData, "/avatar.gd");
        }
        public void UpdateUserEquipped() 
        {
            object loadedDataObject = SaveLoad.Load("/avatar.gd");
            if(loadedDataObject != null)
            { 
                Login_Details_List loadedData = (Login_Details_List)loadedDataObject;
                int moveToTopIndex = -1;
                for(int i = 0; i < loadedData._logins.Count; i++)
                {
                    bool isUsers = Text.AreUsersTheSame(loadedData._logins[i]._username, Globals.Player.Myself.UserName) ||
                        Text.AreUsersTheSame(loadedData._logins[i]._username, Globals.Player.Myself.User.GetName());
                    if (isUsers)
                    {
                        // Examples: color code 3 with nothing equipped stores "3"; with equipped
                        // 12 it stores "3,12".
                        loadedData._logins[i]._equipped = Globals.Player.Myself._colorCode.ToString() + 
                            (Globals.Player.Myself._equipped != 0 ? "," + Globals.Player.Myself._equipped.ToString() : string.Empty);
                        // The stored name is rewritten to the player's User.GetName() form.
                        loadedData._logins[i]._username = Globals.Player.Myself.User.GetName();
                        moveToTopIndex = i;
                        break;
                    }
                }
                // If no entry matches, nothing is saved.
                if(moveToTopIndex != -1) 
                {
                    Login_Details user = loadedData._logins[moveToTopIndex];
                    loadedData._logins.RemoveAt(moveToTopIndex);
                    loadedData._logins.Insert(0, user);
                    SaveLoad.Save(loadedData, "/avatar.gd");
                }
            }
            return; 
        }
    }
}
