/*
 * Lists task states; CampaignManager counts only Completed and Failed.
 */
namespace Project.Tasks
{
    public enum TaskState
    {
        Inactive,
        Active,
        Completed,
        Failed
    }
}
