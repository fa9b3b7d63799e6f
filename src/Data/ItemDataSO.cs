/*
 * Inspector-configured item definition exposing an id, display name, gameplay type, drop prefab,
 * tint color and description. The fields are set on the asset and only read back through the
 * properties.
 */
using UnityEngine;

namespace Project.Data
{
    /// <summary>
    /// Data-driven item definition. Designed as a ScriptableObject to allow reuse and SerializeField configurations.
    /// </summary>
    [CreateAssetMenu(fileName = "Item_New", menuName = "Project/Data/Item Data")]
    public class ItemDataSO : ScriptableObject
    {
        [Header("Identification")]
        [Tooltip("Unique string identifier for this item.")]
        [SerializeField] private string itemId = "item_id";
        [Tooltip("Display name shown on HUD and prompts.")]
        [SerializeField] private string itemName = "Item Name";
        [Tooltip("Core gameplay type of the item.")]
        [SerializeField] private ItemType itemType;

        [Header("Visual & Prefab References")]
        [Tooltip("3D world prefab spawned when this item is dropped onto the floor.")]
        [SerializeField] private GameObject worldPrefab;
        /// <summary>
        /// WorldItem writes this color to its renderer's material when it awakes or is initialized
        /// with this item.
        /// </summary>
        [Tooltip("Optional color tint for placeholder visual representation.")]
        [SerializeField] private Color debugColor = Color.white;

        [TextArea(2, 4)]
        [SerializeField] private string description = string.Empty;

        /// <summary>
        /// The properties have no setters, so the values change only on the asset itself.
        /// </summary>
        public string ItemId => itemId;
        public string ItemName => itemName;
        public ItemType ItemType => itemType;
        public GameObject WorldPrefab => worldPrefab;
        public Color DebugColor => debugColor;
        public string Description => description;
    }
}
