/*
 * Keeps the avatar's equipped-item slots and forwards dress and clear requests to every assigned
 * item attacher. Clearing resets each slot's ItemId to 0 first, then strips the attachers, either
 * with a repack or, in the private variant, without one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Player
{
	public class Avatar_Body : MonoBehaviour
	{
		[SerializeField] private List<Items_Attacher_Manager> _itemsAttachers = new List<Items_Attacher_Manager>();

		/// <summary>
		/// Serialized with 28 slots by default. Both reset methods walk the array's actual length,
		/// so a different size set in the inspector is handled.
		/// </summary>
		[SerializeField] private Avatar_Equipped_Item[] _avatarEquippedItems = new Avatar_Equipped_Item[28];

		/// <summary>
		/// Null entries in the serialized attacher list are skipped, so an unassigned inspector
		/// slot does not stop the others from being dressed.
		/// </summary>
		public void DressAllSkeletons(Avatar_Item item)
		{
			foreach (var itemsAttacher in _itemsAttachers)
			{
				if (itemsAttacher != null)
				{
					itemsAttacher.AttachItem(new[] { item }, 0.005f, true, true);
				}
			}
		}

		public void RemoveAllItemsFromSkeletons()
		{
			foreach (var itemsAttacher in _itemsAttachers)
			{
				if (itemsAttacher != null)
				{
					itemsAttacher.RemoveAllItemsAndRepack();
				}
			}
		}

		public void RemoveAllItemsFromSkeletonsWithoutRepack()
		{
			foreach (var itemsAttacher in _itemsAttachers)
			{
				if (itemsAttacher != null)
				{
					itemsAttacher.RemoveAllItems(false, true);
				}
			}
		}

		public void RemoveAllItems()
		{
			// Starts at index 0, so every slot clears its ItemId, as RemoveAllItemsWithoutRepack does.
			for (var i = 0; i < _avatarEquippedItems.Length; i++)
			{
				_avatarEquippedItems[i].ItemId = 0;
			}
			RemoveAllItemsFromSkeletons();
		}

		/// <summary>
		/// Same reset as RemoveAllItems, clearing every slot, but it skips the repack on the
		/// skeletons.
		/// </summary>
		private void RemoveAllItemsWithoutRepack()
		{
			for (var i = 0; i < _avatarEquippedItems.Length; i++)
			{
				_avatarEquippedItems[i].ItemId = 0;
			}
			RemoveAllItemsFromSkeletonsWithoutRepack();
		}

		[Serializable]
		public class Avatar_Equipped_Item
		{
			public string MainSlot;
			public int ItemId;
		}
	}
}
