using System;
using System.Collections.Generic;
using Project.Data;
using UnityEngine;

namespace Project.Inventory
{
    /// <summary>
    /// Strict Singleton controller for player inventory management.
    /// Features a slot inventory (4 slots by default) that blocks pickup/adding when capacity is met.
    /// </summary>
    [DisallowMultipleComponent]
    public class InventoryManager : MonoBehaviour
    {
        public static InventoryManager Instance { get; private set; }

        [Header("Capacity Settings")]
        [Tooltip("Maximum number of inventory slots available to the player.")]
        [Min(1)]
        [SerializeField] private int maxSlots = 4;

        [Header("Selection Settings")]
        [SerializeField] private int selectedSlotIndex = 0;

        /// <summary>
        /// Expands the active inventory slot capacity by the specified number of additional slots.
        /// Initializes and appends empty slots to the slot list.
        /// </summary>
        /// <param name="additionalSlots">The number of slots to add to current capacity.</param>
        public void ExpandMaxSlots(int additionalSlots)
        {
            // Zero or negative requests are ignored so maxSlots never shrinks and slots.Count
            // stays equal to maxSlots.
            if (additionalSlots <= 0)
            {
                return;
            }

            maxSlots += additionalSlots;
            for (int i = 0; i < additionalSlots; i++)
            {
                slots.Add(new InventorySlot());
            }
        }

        [Header("Runtime Slots")]
        [SerializeField] private List<InventorySlot> slots = new List<InventorySlot>();

        public event Action<int, ItemDataSO> OnSlotChanged;
        public event Action<int> OnSelectedSlotChanged;
        public event Action<ItemDataSO> OnItemAdded;
        public event Action<ItemDataSO> OnItemDropped;
        public event Action OnInventoryFull;

        public int MaxSlots => maxSlots;
        public int SelectedSlotIndex => selectedSlotIndex;
        public IReadOnlyList<InventorySlot> Slots => slots;
        public InventorySlot SelectedSlot => selectedSlotIndex >= 0 && selectedSlotIndex < slots.Count ? slots[selectedSlotIndex] : null;
        public ItemDataSO SelectedItem => SelectedSlot != null ? SelectedSlot.ItemData : null;

        private void Awake()
        {
            // A second manager destroys its whole GameObject, so it should not share one with
            // other components.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            // Slots are rebuilt from maxSlots on load, discarding any serialized slot contents.
            InitializeSlots();
        }

        private void Update()
        {
            HandleSlotSelectionInput();
        }

        private void InitializeSlots()
        {
            slots.Clear();
            for (int i = 0; i < maxSlots; i++)
            {
                slots.Add(new InventorySlot());
            }
        }

        private void HandleSlotSelectionInput()
        {
            // Numeric keys 1-9
            for (int i = 0; i < maxSlots && i < 9; i++)
            {
                // Alpha1 through Alpha9 are consecutive KeyCode values, so key 1 maps to index 0;
                // slots past the ninth need the wheel.
                if (Input.GetKeyDown(KeyCode.Alpha1 + i))
                {
                    SelectSlot(i);
                    // A number key wins over the wheel for the same frame.
                    return;
                }
            }

            // Mouse scroll cycling
            float scroll = Input.GetAxis("Mouse ScrollWheel");
            // The 0.05 dead zone ignores tiny wheel deltas; scrolling up moves to the previous
            // slot.
            if (scroll > 0.05f)
            {
                // Adding maxSlots keeps the result non-negative: with 4 slots, index 0 wraps to (0
                // - 1 + 4) % 4 = 3.
                int newIndex = (selectedSlotIndex - 1 + maxSlots) % maxSlots;
                SelectSlot(newIndex);
            }
            else if (scroll < -0.05f)
            {
                int newIndex = (selectedSlotIndex + 1) % maxSlots;
                SelectSlot(newIndex);
            }
        }

        public void SelectSlot(int index)
        {
            // Reselecting the current slot raises no event.
            if (index < 0 || index >= maxSlots || index == selectedSlotIndex)
            {
                return;
            }

            selectedSlotIndex = index;
            OnSelectedSlotChanged?.Invoke(selectedSlotIndex);
        }

        /// <summary>
        /// Evaluates if there is a free slot for adding an item.
        /// </summary>
        public bool CanAddItem()
        {
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].IsEmpty)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Attempts to pick up and add an item into the first available empty slot.
        /// Invokes OnInventoryFull event if no slot is free.
        /// </summary>
        /// <param name="itemData">Interactable item data to be added.</param>
        /// <returns>True if item was successfully stored, false if inventory is full.</returns>
        public bool TryAddItem(ItemDataSO itemData)
        {
            if (itemData == null) return false;

            // Fills the lowest free index first, so items pack from slot 0.
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].IsEmpty)
                {
                    slots[i].SetItem(itemData);
                    OnSlotChanged?.Invoke(i, itemData);
                    OnItemAdded?.Invoke(itemData);
                    return true;
                }
            }

            // No free slot. Invoke OnInventoryFull to show a warning.
            OnInventoryFull?.Invoke();
            return false;
        }

        /// <summary>
        /// Drops the item currently in the selected slot from the inventory.
        /// </summary>
        /// <returns>The dropped item data, or null if the slot was empty.</returns>
        public ItemDataSO DropSelectedItem()
        {
            if (SelectedSlot == null || SelectedSlot.IsEmpty)
            {
                return null;
            }

            // ClearSlot is called before the events so listeners already see the slot as empty.
            ItemDataSO dropped = SelectedSlot.ClearSlot();
            OnSlotChanged?.Invoke(selectedSlotIndex, null);
            OnItemDropped?.Invoke(dropped);
            return dropped;
        }

        public bool HasItem(ItemType type)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                if (!slots[i].IsEmpty && slots[i].ItemData.ItemType == type)
                {
                    return true;
                }
            }
            return false;
        }

        public bool RemoveItemByType(ItemType type)
        {
            return TryConsumeItem(type);
        }

        public bool TryConsumeItem(ItemType type)
        {
            // Clears only the first matching slot, one item per call.
            for (int i = 0; i < slots.Count; i++)
            {
                if (!slots[i].IsEmpty && slots[i].ItemData.ItemType == type)
                {
                    slots[i].ClearSlot();
                    OnSlotChanged?.Invoke(i, null);
                    return true;
                }
            }
            return false;
        }

        public void DebugSetCapacity(int newCapacity)
        {
            maxSlots = Mathf.Max(1, newCapacity);
            InitializeSlots();
            // Selection resets to 0 because the old index may be past the new capacity.
            selectedSlotIndex = 0;
            OnSelectedSlotChanged?.Invoke(selectedSlotIndex);
        }

        public void DebugClearInventory()
        {
            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].ClearSlot();
                OnSlotChanged?.Invoke(i, null);
            }
        }
    }
}
