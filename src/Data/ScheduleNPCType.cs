/*
 * Lists the kinds of NPC a scheduled arrival can bring.
 */
namespace Project.Data
{
    public enum ScheduleNPCType
    {
        NormalPerson,
        Scientist,
        SkinwalkerDisguised
    }
}
