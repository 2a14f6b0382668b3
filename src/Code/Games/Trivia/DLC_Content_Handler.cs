/*
 * Works out which content ids the local player owns, checks each DLC item against them, and routes
 * locked-item notices and send requests. On Awake it reads either the emoji list or the
 * game-animation list, then passes it to each item's IsAvailable check. Any item that passes is
 * moved to the end of its sibling order. ShowLockedMediaMessage replaces an existing notification
 * with a new one under _content. SendMediaToPlayers hands the id to the scene's
 * Emoji_Send_Manager.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.UI;

namespace Code.Games.Trivia
{
    public class DLC_Content_Handler : MonoBehaviour
    {
        private IEnumerable<int> _contentList;

        // Editor
        [SerializeField] private Content_Type _contentType;
        [SerializeField] private List<DLC_Content> _dlcContents;
        [SerializeField] private Wheel_Notification _notificationPrefab;
        [SerializeField] private Transform _content;

        private void Awake()
        {
            // Any content type other than emojies selects the game-animations list.
            _contentList = _contentType == Content_Type.emojies ? 
                Globals.Player._myself._emojiesList : 
                Globals.Player._myself._gameAnimationsList;

            foreach (var content in _dlcContents)
            {
                if (content.IsAvailable(_contentList, this))
                {
                    // Items are visited in list order, so available items that share a parent end
                    // up after the others, in the same relative order as in _dlcContents.
                    content.transform.SetAsLastSibling();
                }
            }
        }

        public void ShowLockedMediaMessage()
        {
            // An existing notification is destroyed first, so the new prompt does not stack on top
            // of it.
            if(Object_Mapper.FindObjectOfType<Wheel_Notification>() != null)
            {
                Destroy(Object_Mapper.FindObjectOfType<Wheel_Notification>().gameObject);
            }
            
            // Passing false for worldPositionStays keeps the prefab's local layout under _content.
            Instantiate(_notificationPrefab, _content, false).Setup(_contentType);
        }

        public void SendMediaToPlayers(int id)
        {
            Object_Mapper.FindObjectOfType<Emoji_Send_Manager>().SendAnswerToPlayers(id);
        }
    }
}
