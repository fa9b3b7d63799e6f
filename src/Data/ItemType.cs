/*
 * Lists item kinds, with None meaning no item.
 */
namespace Project.Data
{
    public enum ItemType
    {
        None,
        Shotgun,
        Ammo,
        Food,
        GeneratorTool,
        UVDetector
    }
}
