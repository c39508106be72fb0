/*
 * A work item type, as an id and a display label.
 */
namespace com.ibm.team.workitem.ui.explorer.attributes
{
    public class WorkItemType
    {
        public string Id { get; set; }
        public string Label { get; set; }
    }
}
