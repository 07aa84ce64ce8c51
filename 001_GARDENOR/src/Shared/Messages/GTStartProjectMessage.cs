/*
 * Message carrying the name of a project to start, fixed at construction.
 */
namespace Shared.Messages
{
    public class GTStartProjectMessage
    {
        public string ProjectName { get; }

        public GTStartProjectMessage(string projectName)
        {
            ProjectName = projectName;
        }
    }
}
