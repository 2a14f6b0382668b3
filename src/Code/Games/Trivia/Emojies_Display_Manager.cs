/*
 * Shows emojis that arrive from the server over players' avatars and handles muting emoji sounds.
 * While enabled, it rebuilds its handler map and subscribes to Extension_Responder. It
 * unsubscribes again on disable. A "msg_e" response is parsed for a sender and an id, and ids 1 to
 * 20 go to ShowEmoji. ShowEmoji finds the player with that username and plays the matching
 * animation, plus the sound unless muted. MuteEmoticons flips the mute flag, shows a short prompt
 * and swaps the icon through Addressables. PlaySound loads a named clip and plays it unless muted.
 */
using Assets.Code.Managers;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Auxiliary;
using Assets.Code.Games.Trivia;
using LitJson;
using Spine.Unity;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Code.Games.Trivia
{
    public class Emojies_Display_Manager : MonoBehaviour, IResponse_Handler
    {
        // Editor
        [SerializeField] private Player_Behaviour[] _players;
        [SerializeField] private SkeletonDataAsset[] emojiAssets;
        [SerializeField] private AudioClip[] _emojiSounds;
        [SerializeField] private float _pitch;
        [SerializeField] private Image _muteEmoticons;
        
        // Implementation
        private bool _muteEmo;
        private Dictionary<string, Action<object>> _responseHandlers;
        public Dictionary<string, Action<object>> ResponseHandlers
        {
            get => _responseHandlers;
            set => _responseHandlers = value;
        }
        
        /// <summary>
        /// The map is rebuilt each time OnEnable runs.
        /// </summary>
        public void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, Action<object>>
            {
                { "msg_e", ChatsListCommand },
            };
        }

        private void OnEnable()
        {
            // The map is filled before this handler is registered.
            InitializeHandlers();
            SubscribeToResponses();
        }
        
        private void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        public void SubscribeToResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this);
        }
        
        
        private void ChatsListCommand(object jsonDataObject)
        {
            if (jsonDataObject is JsonData jsonData)
            {
                // The null-conditional leaves sender null when the indexer returns null.
                var sender = jsonData["sender"]?.ToString();
                // int.Parse throws on text that is not an integer, and nothing here catches it.
                var id = int.Parse(jsonData["id"].ToString());
                // Ids map to array slots at id - 1, so id 3 uses index 2. The emoji and sound
                // arrays therefore need at least 20 entries.
                if (id >= 1 && id <= 20)
                {
                    ShowEmoji(id, sender);
                }
            }
        }

        public void MuteEmoticons()
        {
            // Each call flips the state, so two calls in a row restore it.
            _muteEmo = !_muteEmo;
            
            // Removes an existing prompt so only the new message is shown.
            if (Object_Mapper.FindObjectOfType<Speech_Error_Notification>() != null) 
                Object_Mapper.FindObjectOfType<Speech_Error_Notification>().DestroyMe();
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Speech_Error_Notification>(
                (n) => n.SetupMessage(_muteEmo ? "השתקת את האימוטיקונים" : "ביטלת השתקת אימוטיקונים", 2));

            // The icon address is built from the new state, giving emo_sound_off while muted and
            // emo_sound_on otherwise.
            var loc = _muteEmo ? "emo_sound_off" : "emo_sound_on";
            Addressables.LoadAssetAsync<Sprite>("Assets/Textures/NY/Addressables/Game/Emoticons/" + loc + ".png")
                .Completed += (handle) =>
            {
                // The sprite is set only when the asynchronous load completes.
                _muteEmoticons.sprite = handle.Result;
            };
        }
        
        public void ShowEmoji(int emojiId, string username)
        {
            // The first player whose username matches is used. With no match, nothing is shown or
            // played.
            var player = _players.FirstOrDefault(n => n.Username.Equals(username));
            
            if (player != null)
            {
                // When muted, or when the slot has no clip, only the sound is skipped and the
                // animation still plays.
                if (!_muteEmo && _emojiSounds[emojiId - 1] != null)
                {
                    Mono_Singleton<Sound_Manager>.Instance.PlaySound(_emojiSounds[emojiId - 1], pitch:_pitch, is2d:true);
                }
                player.ShowEmoji(emojiAssets[emojiId - 1]);
            }
        }

        public void PlaySound(string soundName)
        {
            // Mute is checked only before loading starts, so toggling mute while a load is pending
            // does not stop it.
            if(_muteEmo) return;
            var asyncHandle = Addressables.LoadAssetAsync<AudioClip>("Assets/Sounds/Trivia/Emojies/" + soundName + ".ogg");

            asyncHandle.Completed += (handle) =>
            {
                // Plays at a fixed pitch of 1 rather than _pitch.
                Mono_Singleton<Sound_Manager>.Instance.PlaySound(handle.Result, pitch:1f, is2d:true);
            };
        }
    }
}
