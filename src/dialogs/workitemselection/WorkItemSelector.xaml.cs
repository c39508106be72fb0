/*
 * Runs work item searches in the background against a project area's repository and shows the
 * results in a list box. Matches from the project area itself come first, then the separator
 * entry, then matches from other project areas of the same repository. Each search takes a number,
 * and only the latest search may replace the list and raise SearchCompleted. The count and
 * selection methods read back from the list box and leave the separator out. SetProjectArea only
 * changes the area that later searches use.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.dialogs.workitemselection
{
	public partial class WorkItemSelector : UserControl
	{
		// Stands between the matches in the project area and those in its repository's other
		// project areas.
		public static readonly WorkItemSummary RepositoryMatchSeparator = new WorkItemSummary { Summary = WorkItemUILibraryResources.WorkItemSelector_REPOSITORY_MATCHES };

		private ProjectAreaWorkingCopy projectArea;
		/// <summary>
		/// Counts the searches started. A finished search whose number is no longer this value is
		/// dropped, so a slow earlier search cannot overwrite a later one's results.
		/// </summary>
		private int lastSearch;

		public event EventHandler SearchCompleted;

		public WorkItemSelector(ProjectAreaWorkingCopy projectArea, bool multipleSelection)
		{
			InitializeComponent();
			this.projectArea = projectArea;
			listBox.SelectionMode = multipleSelection ? SelectionMode.Extended : SelectionMode.Single;
		}

		public void SetProjectArea(ProjectAreaWorkingCopy projectArea)
		{
			this.projectArea = projectArea;
		}

		public void Search(string text, bool currentUserOnly, bool includeResolved)
		{
			Search(text, currentUserOnly, includeResolved, null);
		}

		public void Search(string text, bool currentUserOnly, bool includeResolved, UIItemDTO workItemType)
		{
			int search = ++lastSearch;
			// Captured now, so a SetProjectArea call during the search does not change the
			// repository searched or the area the results are split by.
			ProjectAreaWorkingCopy searchedArea = projectArea;
			// A type with Id "Any" is treated like no type at all: both give a null id, which
			// matches every type.
			string workItemTypeId = (workItemType == null || workItemType.Id == "Any") ? null : workItemType.Id;
			OperationRunner<string, List<WorkItemSummary>> operationRunner = new OperationRunner<string, List<WorkItemSummary>>(new HiddenProgressViewer());
			operationRunner.Run(delegate(string searchText, IProgressMonitor monitor)
			{
				// With no project area the result is an empty list, so the list box is cleared and
				// SearchCompleted still fires.
				if (searchedArea == null)
				{
					return new List<WorkItemSummary>();
				}
				return WorkItemClient.DefaultInstance.FindWorkItems(searchedArea.Parent, searchText, currentUserOnly, includeResolved, workItemTypeId, monitor);
			}, text, delegate(string searchText, object result, bool cancelled, Exception error)
			{
				// A newer search has replaced this one.
				if (search != lastSearch)
				{
					return;
				}
				List<WorkItemSummary> items = new List<WorkItemSummary>();
				List<WorkItemSummary> elsewhere = new List<WorkItemSummary>();
				// The runner passes a null result when the operation was cancelled or threw, and
				// the list then shows no items.
				if (result != null)
				{
					foreach (WorkItemSummary workItem in (List<WorkItemSummary>)result)
					{
						(workItem.ProjectAreaItemId == searchedArea.DTO.ItemId ? items : elsewhere).Add(workItem);
					}
				}
				// Example with the sample data: searching Planning for "plan" puts items 1 and 3
				// first (item 2 is resolved, so it is left out unless includeResolved is set),
				// then the separator, then item 5 from Support.
				if (elsewhere.Count > 0)
				{
					items.Add(RepositoryMatchSeparator);
					items.AddRange(elsewhere);
				}
				listBox.DataContext = items;
				EventHandler handler = SearchCompleted;
				if (handler != null) handler(this, EventArgs.Empty);
			});
		}

		public int GetItemCount()
		{
			List<WorkItemSummary> items = listBox.DataContext as List<WorkItemSummary>;
			if (items == null)
			{
				return 0;
			}
			// The separator is added at most once per result list, so subtracting one gives the
			// number of real work items.
			return items.Contains(RepositoryMatchSeparator) ? items.Count - 1 : items.Count;
		}

		public int GetSelectedItemsCount()
		{
			return GetWorkItems().Count;
		}

		public List<WorkItemSummary> GetWorkItems()
		{
			List<WorkItemSummary> workItems = new List<WorkItemSummary>();
			foreach (WorkItemSummary workItem in listBox.SelectedItems)
			{
				// This compares references with the shared separator instance, so a selected
				// separator is never returned as a work item.
				if (workItem != RepositoryMatchSeparator)
				{
					workItems.Add(workItem);
				}
			}
			return workItems;
		}

		public void SetFocus()
		{
			listBox.Focus();
		}
	}
}
