/*
 * Lists creature states: idle, chasing, attacking and neutralized.
 */
namespace Project.Creature
{
    public enum CreatureState
    {
        Idle,
        Chasing,
        Attacking,
        Neutralized
    }
}
