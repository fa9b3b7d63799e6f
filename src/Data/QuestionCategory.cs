/*
 * Lists the categories that questions are grouped under.
 */
namespace Project.Data
{
    public enum QuestionCategory
    {
        Personal,
        Family,
        Project,
        PastEvents
    }
}
