/*
 * Lists how a scheduled creature encounter happens.
 */
namespace Project.Data
{
    public enum ScheduleEncounterType
    {
        DirectAttack,
        DoorAmbush,
        DoorInfiltration
    }
}
