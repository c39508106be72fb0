// Stand-in for the work item client library: the server's answers are computed from the repository's
// in-memory project areas and work items.
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;

namespace com.ibm.team.workitem.client.internalimpl
{
	public class WorkItemClient
	{
		public static readonly WorkItemClient DefaultInstance = new WorkItemClient();

		// Only the "workItemType" attribute is known here: its values are the project area's types.
		public WorkItemEditableProperties GetWorkItemEditableProperties(ProjectAreaWorkingCopy projectArea, string workItemTypeId, WorkItemSummary workItem, string[] attributeIds, IProgressMonitor monitor)
		{
			WorkItemEditableProperties properties = new WorkItemEditableProperties { AllValues = new List<AttributeValuesDTO>() };
			if (projectArea != null)
			{
				properties.AllValues.Add(new AttributeValuesDTO { AttributeName = "workItemType", UiItems = new List<UIItemDTO>(projectArea.DTO.WorkItemTypes) });
			}
			if (monitor != null)
			{
				monitor.Done();
			}
			return properties;
		}

		// An empty text matches every work item.
		public List<WorkItemSummary> FindWorkItems(ITeamRepository repository, string text, bool currentUserOnly, bool includeResolved, string workItemTypeId, IProgressMonitor monitor)
		{
			List<WorkItemSummary> found = repository.WorkItems.FindAll(workItem =>
				(workItem.Id.ToString() == text || workItem.Summary.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
				&& (!currentUserOnly || workItem.OwnerId == repository.UserId)
				&& (includeResolved || !workItem.Resolved)
				&& (workItemTypeId == null || workItem.TypeId == workItemTypeId));
			found.Sort((a, b) => a.Id.CompareTo(b.Id));
			if (monitor != null)
			{
				monitor.Done();
			}
			return found;
		}
	}
}
