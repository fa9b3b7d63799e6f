/*
 * Lists the kinds of scheduled events: arrivals, tasks and encounters.
 */
namespace Project.Data
{
    public enum ScheduleEventType
    {
        NPCArrival,
        FacilityTask,
        CreatureEncounter
    }
}
