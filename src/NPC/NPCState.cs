/*
 * Lists NPC states, from arriving at the booth to leaving or being neutralized.
 */
namespace Project.NPC
{
    public enum NPCState
    {
        Idle,
        MovingToCheckpoint,
        WaitingAtBooth,
        PassingThrough,
        LeavingFacility,
        Neutralized
    }
}
