/*
 * Holds at most one item reference per slot; a null reference means the slot is empty.
 */
using Project.Data;
using System;
using UnityEngine;

namespace Project.Inventory
{
    /// <summary>
    /// Serializable data class representing a single inventory slot.
    /// </summary>
    [Serializable]
    public class InventorySlot
    {
        [SerializeField] private ItemDataSO itemData;

        public ItemDataSO ItemData => itemData;
        public bool IsEmpty => itemData == null;

        public InventorySlot()
        {
            itemData = null;
        }

        public InventorySlot(ItemDataSO initialItem)
        {
            itemData = initialItem;
        }

        public void SetItem(ItemDataSO newItem)
        {
            itemData = newItem;
        }

        /// <summary>
        /// Returns what the slot held, or null if it was already empty, so callers can report the
        /// removed item.
        /// </summary>
        public ItemDataSO ClearSlot()
        {
            ItemDataSO oldItem = itemData;
            itemData = null;
            return oldItem;
        }
    }
}
