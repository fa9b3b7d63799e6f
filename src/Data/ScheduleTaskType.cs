/*
 * Lists the kinds of facility task that can be scheduled.
 */
namespace Project.Data
{
    public enum ScheduleTaskType
    {
        Feeding,
        GeneratorFailure
    }
}
