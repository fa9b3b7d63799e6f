/*
 * Lists the possible checkpoint decisions: none, allow, dismiss or shoot.
 */
namespace Project.Checkpoint
{
    public enum CheckpointDecisionType
    {
        None,
        Allow,
        Dismiss,
        Shoot
    }
}
