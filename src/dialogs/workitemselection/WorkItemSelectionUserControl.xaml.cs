/*
 * Provides a WPF picker for work items: a search box, a project area combo, a work item type combo
 * and two filter checkboxes drive searches in an embedded WorkItemSelector, whose completion,
 * selection and double-click events are raised again by this control. The project area list and
 * the current area come from a nested ProjectAreaSelectionMenu subclass, which calls back into the
 * control when an area is picked and reruns the search. Callers set the repository or project area
 * first; the Loaded handler then builds the selector from the area in place at that moment. The
 * type combo is filled from an OperationRunner operation that starts during Loaded. A static
 * dictionary shared by all instances maps repository URIs to the item id of the last used project
 * area.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.wizards;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.projectareaselection;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.workitem.ui.dialogs.workitemselection
{
	public partial class WorkItemSelectionUserControl : System.Windows.Controls.UserControl
	{
		//Remember MRU projectArea here
		private  static IDictionary<String, String> MruProjectAreas;
		/// <summary>
		/// Repository passed to RestrictToRepository; while it is null, Connect2Pa_Click does
		/// nothing.
		/// </summary>
		private ITeamRepository selRepository;		
		public DependencyObject parentObject;
		/// <summary>
		/// Passed to the WorkItemSelector when it is created on Loaded, so changing it after the
		/// control has loaded has no effect.
		/// </summary>
		public bool multipleSelection;
		/// <summary>
		/// When true, dialogMenu_UpdateEnablement leaves the combo's enablement alone.
		/// </summary>
		public bool enableProjectAreaMenuAlways;
		private ProjectAreaWorkingCopy projectArea;
		private WorkItemSelector workItemSelector;
		private readonly WorkItemSelectionDlgMenu projectAreaMenu;		
		/// <summary>
		/// Several methods replace this list rather than change it, so the combo shows a new list
		/// only where its DataContext is reassigned, in UpdateControls and Connect2Pa_Click.
		/// </summary>
		private ObservableCollection<WorkItemMenuWrapper> ProjectAreaInfo;
		/// <summary>
		/// Written by GetWorkItemAttributes and read by RunCompleted; it stays null if the fetch
		/// fails.
		/// </summary>
		private WorkItemEditableProperties workItemEditableProperties;
		/// <summary>
		/// Null until the first search completes.
		/// </summary>
		private String searchResultDescription;
		
		public event EventHandler<EventArgs> OnSearchCompleted;
		public event EventHandler<EventArgs> OnWorkItemsSelected;
		public event EventHandler<EventArgs> OnWorkItemsDeselected;
		public event EventHandler<EventArgs> OnWorkItemDoubleClicked;
		
		public WorkItemSelectionUserControl()
		{
			InitializeComponent();
			// Hide Connect2Pa button and RememberWi checkbox	
			connect2Pa.Visibility = Visibility.Collapsed;
			rememberWiSelection.Visibility = Visibility.Collapsed;
			
			selRepository = null;			
			this.Loaded += new System.Windows.RoutedEventHandler(WorkItemSelectionUserControl_Loaded);

			// The menu keeps a reference to this control so that its ProjectAreaSelected override
			// can call SetProjectArea and ScheduleSearch.
			projectAreaMenu = new WorkItemSelectionDlgMenu(this);			
			projectAreaMenu.SetInactiveOnDefault(true);			
			projectAreaMenu.UpdateEnablement += new EventHandler(dialogMenu_UpdateEnablement);
			ProjectAreaInfo = new ObservableCollection<WorkItemMenuWrapper>();
		}

		/// <summary>
		/// The entry is matched by DTO item id, so a menu wrapper holding a different working copy
		/// of the same area still gets selected.
		/// </summary>
		private void WorkItemSelectionUserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			UpdateControls();			
			// Select the MRU project area
			// Do not assume even the PA value in project area has value			
			if (projectArea != null && projectArea.DTO != null && ProjectAreaInfo != null)
			{
				foreach (WorkItemMenuWrapper menu in ProjectAreaInfo)
				{
					ProjectAreaWorkingCopy wc = menu.DescribingObject as ProjectAreaWorkingCopy;
					if (wc != null && wc.DTO != null && wc.DTO.ItemId.Equals(projectArea.DTO.ItemId))
					{
						ProjectAreaSelectionCombo.SelectedItem = menu;
						break;
					}
				}
			}			
			searchIdText.Focus();
		}

		/// <summary>
		/// Down arrow moves focus from the search box into the result list.
		/// </summary>
		private void OnSearchIdText_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key.Equals(Key.Down))
			{
				workItemSelector.SetFocus();
			}
		}

		/// <summary>
		/// Numeric text makes ScheduleSearch disable the filters, and this handler turns them back
		/// on only when the box is emptied, so going from "12" to "12a" leaves them disabled.
		/// </summary>
		private void OnSearchIdText_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{			
			ScheduleSearch();
			//If no text in the search box enable the  project area combobox
			if (string.IsNullOrEmpty(searchIdText.Text))
			{
				ProjectAreaSelectionCombo.IsEnabled = true;
				includeResolvedCheckBox.IsEnabled = true;
				currentUserOnlyCheckBox.IsEnabled = true;
				workitemTypeCombo.IsEnabled = true;
			}
		}

		/// <summary>
		/// Attached to both Checked and Unchecked in SubscribeToEvents, so either toggle reruns the
		/// search.
		/// </summary>
		private void OnIncludeResolvedCheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
		{			
			ScheduleSearch();
		}

		private void OnCurrentUserOnlyCheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			ScheduleSearch();
		}

		private void workitemTypeCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			ScheduleSearch();
		}

		/// <summary>
		/// Clears the "searching" status set by ScheduleSearch, stores the count text and passes
		/// the event on with the selector as sender.
		/// </summary>
		private void viewer_SearchCompleted(object sender, EventArgs e)
		{
			statusText.Text = string.Empty;			
			SetSearchResultDescription(workItemSelector.GetItemCount());
			if (OnSearchCompleted != null)
			{
				OnSearchCompleted(sender, e);
			}
		}
		
		/// <summary>
		/// Walks up the visual tree from the clicked element to its ListBoxItem; clicks with no
		/// item ancestor are ignored, and so is the separator row between repository matches.
		/// </summary>
		private void listBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			DependencyObject obj = (DependencyObject)e.OriginalSource;
			while (obj != null && !(obj is ListBoxItem))
			{
				obj = VisualTreeHelper.GetParent(obj);
			}
			if (obj == null)
			{
				return;
			}
			WorkItemSummary workItemSummary = (WorkItemSummary)((ListBox)sender).ItemContainerGenerator.
				ItemFromContainer(obj);
			if (workItemSummary != null && !workItemSummary.Equals(WorkItemSelector.RepositoryMatchSeparator) && OnWorkItemDoubleClicked != null)
			{
				OnWorkItemDoubleClicked(this, e);
			}
		}

		/// <summary>
		/// With a selection and a subscriber, only OnWorkItemsSelected fires; with a selection but
		/// no subscriber nothing fires; with an empty selection OnWorkItemsDeselected fires.
		/// </summary>
		private void matchingWorkItems_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			//Execute the work item selected event if the work item list has atleast one selection.
			if (workItemSelector.GetSelectedItemsCount() > 0)
			{
				if (OnWorkItemsSelected != null)
				{
					OnWorkItemsSelected(this, e);
					return;
				}
			}
			else if (OnWorkItemsDeselected != null)
			{
				OnWorkItemsDeselected(this, e);
			}
		}

		private void ProjectAreaSelectionCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// Entries that are not WorkItemMenuWrapper are ignored; the others run their own click
			// handler.
			ComboBox combo = (ComboBox)e.OriginalSource;
			if (combo.SelectedItem is WorkItemMenuWrapper)
			{
				WorkItemMenuWrapper wrapper = (WorkItemMenuWrapper)combo.SelectedItem;
				wrapper.MenuClickedEventHandler.Invoke(sender, e);
			}
		}

		/// <summary>
		/// Mirrors the menu's enablement onto the combo whenever the menu raises UpdateEnablement.
		/// </summary>
		private void dialogMenu_UpdateEnablement(object sender, EventArgs e)
		{
			if (!enableProjectAreaMenuAlways)
			{
				ProjectAreaSelectionCombo.IsEnabled = projectAreaMenu.GetEnablement();
			}
		}
		
		public bool RememberSelectedWI {
			get {
				// Both unchecked and indeterminate (null) give false.
				return rememberWiSelection.IsChecked==true;				
			}
		}

		public void ShowConnect2PaButton()
		{		
			connect2Pa.Visibility  = Visibility.Visible;
		}
		
		public void ShowRememberWorkItemSelectionBox()
		{		
			rememberWiSelection.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Adopts the menu's chosen area and wrapper list after restricting it; both are read when
		/// the control loads.
		/// </summary>
		public void RestrictToRepository(ITeamRepository repository)
		{
			selRepository = repository;
			projectAreaMenu.RestrictToRepository(repository);
			projectArea = projectAreaMenu.GetProjectArea();
			ProjectAreaInfo = projectAreaMenu.GetWorkItemComboWrappers();			
		}

		public void SetDefaultProjectArea()
		{
			projectArea = projectAreaMenu.GetProjectArea();
			ProjectAreaInfo = projectAreaMenu.GetWorkItemComboWrappers();
		}

		/// <summary>
		/// A null area skips the repository restriction but is still handed to an existing
		/// selector.
		/// </summary>
		public void SetProjectArea(ProjectAreaWorkingCopy projArea)
		{
			projectArea = projArea;
			if (projectArea != null)
			{
				projectAreaMenu.RestrictToRepository(projectArea.Parent);
			}
			ProjectAreaInfo = projectAreaMenu.GetWorkItemComboWrappers();
			if (workItemSelector != null)
			{
				workItemSelector.SetProjectArea(projectArea);
			}
		}

		public ProjectAreaWorkingCopy GetProjectArea() {
			return projectArea;
		}

		public List<WorkItemSummary> GetWorkItems()
		{
			// Works only after Loaded, because workItemSelector is created there.
			return workItemSelector.GetWorkItems();
		}

		public String GetSearchResultDescription()
		{
			return searchResultDescription;
		}

		/// <summary>
		/// Returns null if the repository is disconnected, has no remembered entry, or the
		/// remembered id is no longer among its connected project areas.
		/// </summary>
		internal ProjectAreaWorkingCopy GetMRUProjectArea(ITeamRepository repository)
		{
			if (repository != null && repository.State == TeamRepositoryState.CONNECTED
				&& MruProjectAreas != null
				&& MruProjectAreas.ContainsKey(repository.ConnectionInfo.RepositoryURI))
			{
				String pa = MruProjectAreas[repository.ConnectionInfo.RepositoryURI];
				// Get all connected project areas
				List<ProjectAreaWorkingCopy> all = ProjectAreaPicker.GetAllConnectedProjectAreas(repository, false);
				if (all != null)
				{
					foreach (ProjectAreaWorkingCopy wc in all)
					{
						if (wc.DTO != null && !string.IsNullOrEmpty(wc.DTO.ItemId) && wc.DTO.ItemId.Equals(pa))
						{
							return wc;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Removing first lets a repeat call replace the entry instead of failing on a duplicate
		/// key; if the area has no DTO, the old entry is still removed and nothing is remembered
		/// for that repository.
		/// </summary>
		internal void UpdateMRUList()
		{
			if (projectArea != null)
			{
				String repoLabel = projectArea.Parent.ConnectionInfo.RepositoryURI;
				if (MruProjectAreas == null)
				{
					MruProjectAreas = new Dictionary<String, String>(1);
				}
				//remove existing entry
				if (MruProjectAreas.ContainsKey(repoLabel))
				{
					MruProjectAreas.Remove(repoLabel);
				}
				if (projectArea.DTO != null)
				{
					MruProjectAreas.Add(repoLabel, projectArea.DTO.ItemId);
				}
			}
		}

		/// <summary>
		/// Filter handlers are attached only after the selector exists, and the type combo is
		/// filled last.
		/// </summary>
		private void UpdateControls()
		{
			ProjectAreaSelectionCombo.DataContext = ProjectAreaInfo;
			CreateViewer();
			SubscribeToEvents();
			GetWorkItemAttributesOperation();
		}

		private void CreateViewer()
		{
			workItemSelector = new WorkItemSelector(projectArea, multipleSelection);
			workItemSelector.SearchCompleted += new EventHandler(viewer_SearchCompleted);
			workItemSelector.listBox.SelectionChanged += new SelectionChangedEventHandler(matchingWorkItems_SelectionChanged);
			workItemSelector.listBox.MouseDoubleClick += new MouseButtonEventHandler(listBox_MouseDoubleClick);
			matchingWorkItemsGrid.Children.Add(workItemSelector);
			// Makes the label's access key focus the result list.
			matchingWorkItemLabel.Target = workItemSelector.listBox;
		}

		private void SubscribeToEvents()
		{
			currentUserOnlyCheckBox.Checked += new RoutedEventHandler(OnCurrentUserOnlyCheckBox_Checked);
			currentUserOnlyCheckBox.Unchecked += new RoutedEventHandler(OnCurrentUserOnlyCheckBox_Checked);
			workitemTypeCombo.SelectionChanged += new SelectionChangedEventHandler(workitemTypeCombo_SelectionChanged);
			includeResolvedCheckBox.Checked += new RoutedEventHandler(OnIncludeResolvedCheckBox_Checked);
			includeResolvedCheckBox.Unchecked += new RoutedEventHandler(OnIncludeResolvedCheckBox_Checked);
		}

		/// <summary>
		/// Does nothing before Loaded, when no selector exists yet. Otherwise it clears the list
		/// and searches.
		/// </summary>
		private void ScheduleSearch()
		{
			if (workItemSelector != null)
			{
				statusText.Text = WorkItemUILibraryResources.WorkItemSelectionDialog_SEARCHING;
				UIItemDTO workItemType = (UIItemDTO)workitemTypeCombo.SelectedItem;
				workItemSelector.listBox.DataContext=new List<WorkItemSummary>();
				//Disable other controls if work item id is a number
				int num;
				// Purely numeric text such as "123" is treated as an id lookup: the filters are
				// disabled and the search runs with current-user off, resolved items included and
				// no type.
				if (int.TryParse(searchIdText.Text, out num))
				{
					ProjectAreaSelectionCombo.IsEnabled = false;
					includeResolvedCheckBox.IsEnabled = false;
					currentUserOnlyCheckBox.IsEnabled = false;
					workitemTypeCombo.IsEnabled = false;

					workItemSelector.Search(searchIdText.Text, false, true, null);
				}
				else
				{						
					// The "Any" entry from RunCompleted is a non-null item, so selecting it still
					// takes the overload with a type argument.
					if(workItemType != null)
					{
						workItemSelector.Search(searchIdText.Text, currentUserOnlyCheckBox.IsChecked==true, includeResolvedCheckBox.IsChecked==true, workItemType);
					}
					else
					{
						workItemSelector.Search(searchIdText.Text, currentUserOnlyCheckBox.IsChecked==true, includeResolvedCheckBox.IsChecked==true);
					}						
				}
			}
		}

		private void SetSearchResultDescription(int totalCount)
		{
			// Uses the singular text only for exactly one result; for 3 results, the plural text
			// gets "3" in place of its {0} marker.
			var format = (totalCount == 1) ? WorkItemUILibraryResources.WorkItemSelectionDialog_ONE_WORKITEM_FOUND : WorkItemUILibraryResources.WorkItemSelectionDialog_WORKITEMS_FOUND;
				format = format.Replace("{0}", totalCount.ToString());
			this.searchResultDescription = format;
		}

		private void GetWorkItemAttributesOperation()
		{
			IProgressViewer progressViewer = new HiddenProgressViewer();
			OperationRunner<string, string> operationRunner = new OperationRunner<string, string>(progressViewer);
			// The argument "workItemType" is passed back to RunCompleted, and the progress viewer
			// hides the progress display.
			operationRunner.Run(new OperationRunner<string, string>.RunWithProgress(GetWorkItemAttributes), "workItemType", new OperationRunner<string,string>.RunCompleted(RunCompleted));
		}

		/// <summary>
		/// Splits 100 progress units: 10 before the client call, 80 for the call's sub-monitor and
		/// 10 in finally, so the monitor finishes even when the call throws. The result goes into
		/// the field, and null is returned.
		/// </summary>
		private string GetWorkItemAttributes(string attributeType, IProgressMonitor monitor)
		{
			monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUILibraryResources.RETRIEVING_WORK_ITEM, 100);
			try
			{				
				var workItemClient = WorkItemClient.DefaultInstance;
				monitor.Worked(10);
				workItemEditableProperties = workItemClient.GetWorkItemEditableProperties(projectArea, null, null, null, new SubProgressMonitor(monitor, 80));
				ProgressMonitorUtil.CheckCancel(monitor);				
				return null;
			}
			finally
			{
				monitor.Worked(10);
				monitor.Done();
			}
		}

		/// <summary>
		/// After a cancellation the combo is left as it was.
		/// </summary>
		private void RunCompleted(string attributeType, object result, bool cancelled, Exception error)
		{
			if (cancelled)
			{
				return;
			}
			List<UIItemDTO> uiItemList = new List<UIItemDTO>();
			UIItemDTO defaultItem = new UIItemDTO();
			defaultItem.Label = WorkItemUILibraryResources.LightweightWorkItemCreator_WorkItemType_Any;
			defaultItem.Id = "Any";
			uiItemList.Add(defaultItem);
			// The handler is detached while ItemsSource is replaced, so filling the list does not
			// start a search.
			workitemTypeCombo.SelectionChanged -= new SelectionChangedEventHandler(workitemTypeCombo_SelectionChanged);
			if (workItemEditableProperties != null && workItemEditableProperties.AllValues != null)
			{
				foreach (var itemSet in workItemEditableProperties.AllValues)
				{
					if (itemSet.AttributeName == "workItemType")
					{
						uiItemList.AddRange(itemSet.UiItems);
						// ItemsSource is set only when a workItemType attribute set exists;
						// otherwise the combo keeps its earlier items and "Any" is not shown.
						workitemTypeCombo.ItemsSource = uiItemList;
					}
				}
			}
			workitemTypeCombo.SelectionChanged += new SelectionChangedEventHandler(workitemTypeCombo_SelectionChanged);
		}

		/// <summary>
		/// After the connect wizard closes, the wrappers are read again and the combo is rebound,
		/// because the connected areas may have changed.
		/// </summary>
		private void Connect2Pa_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (selRepository != null)
			{				
				ProcessWizardLauncher.ConnectToProjectAreas(this, selRepository);				
				//Menus have changed
				ProjectAreaInfo = projectAreaMenu.GetWorkItemComboWrappers();
				ProjectAreaSelectionCombo.DataContext = ProjectAreaInfo;
			}
		}
			  
		private class WorkItemSelectionDlgMenu : ProjectAreaSelectionMenu
		{
			private readonly WorkItemSelectionUserControl control;
			
			public WorkItemSelectionDlgMenu(WorkItemSelectionUserControl ctrl)
			{
				control = ctrl;
			}

			/// <summary>
			/// The search reruns only once the selector exists, that is after Loaded.
			/// </summary>
			protected override void ProjectAreaSelected(ProjectAreaWorkingCopy projectArea)
			{
				control.SetProjectArea(projectArea);
				if (control.workItemSelector != null)
				{
					control.ScheduleSearch();
				}
			}
		}
		
	}		   
}
