/*
 * Names the three kinds of work item history tree node: root folder, object folder and object
 * item.
 */
namespace com.ibm.team.workitem.ui.workitemhistory.data
{
    public enum WIHistoryTreeItemType
    {
        WORK_ITEM_HISTORY_ROOT_FOLDER,
        WORK_ITEM_HISTORY_OBJECT_FOLDER,
        WORK_ITEM_HISTORY_OBJECT_ITEM       
    }
}
