/*
 * Subclasses supply ProjectAreaSelected, which is called each time a project area becomes the
 * choice, either by a menu entry's click or by RestrictToRepository taking the default. Until
 * something is chosen, the current project area is the first one listed, read afresh on every
 * call. GetWorkItemComboWrappers also raises UpdateEnablement each time it builds the entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.workitem.ui.projectareaselection
{
	/// <summary>
	/// Lists the connected project areas of the repository it is restricted to, or of every
	/// logged-in repository while it is not restricted, and remembers the one chosen.
	/// </summary>
	public abstract class ProjectAreaSelectionMenu
	{
		/// <summary>
		/// Null means unrestricted: every repository in TeamPlatform.TeamRepositories is then
		/// listed.
		/// </summary>
		private ITeamRepository repository;
		private ProjectAreaWorkingCopy selectedProjectArea;
		/// <summary>
		/// When true, restricting does not select the default project area, though GetProjectArea
		/// still reports it.
		/// </summary>
		private bool inactiveOnDefault;

		public event EventHandler UpdateEnablement;

		protected abstract void ProjectAreaSelected(ProjectAreaWorkingCopy projectArea);

		public void SetInactiveOnDefault(bool inactive)
		{
			inactiveOnDefault = inactive;
		}

		public void RestrictToRepository(ITeamRepository repository)
		{
			this.repository = repository;
			// A choice from another repository is dropped, so the menu never reports a project
			// area outside the repository it is restricted to.
			if (selectedProjectArea != null && selectedProjectArea.Parent != repository)
			{
				selectedProjectArea = null;
			}
			if (!inactiveOnDefault)
			{
				ProjectAreaWorkingCopy projectArea = GetProjectArea();
				if (projectArea != null)
				{
					Select(projectArea);
				}
			}
		}

		public bool GetEnablement()
		{
			return GetProjectAreas().Count > 0;
		}

		public ProjectAreaWorkingCopy GetProjectArea()
		{
			if (selectedProjectArea != null)
			{
				return selectedProjectArea;
			}
			List<ProjectAreaWorkingCopy> projectAreas = GetProjectAreas();
			// Null when nothing is listed, for example when the repository is not logged in or has
			// no connected, unarchived project area.
			return projectAreas.Count > 0 ? projectAreas[0] : null;
		}

		// Read afresh at every call, so that newly connected project areas are listed.
		public ObservableCollection<WorkItemMenuWrapper> GetWorkItemComboWrappers()
		{
			ObservableCollection<WorkItemMenuWrapper> wrappers = new ObservableCollection<WorkItemMenuWrapper>();
			foreach (ProjectAreaWorkingCopy projectArea in GetProjectAreas())
			{
				WorkItemMenuWrapper wrapper = new WorkItemMenuWrapper();
				wrapper.Label = projectArea.DTO.Name;
				wrapper.DescribingObject = projectArea;
				// foreach gives each iteration its own variable in C# 5 and later, so each entry
				// selects its own project area.
				wrapper.MenuClickedEventHandler = delegate { Select(projectArea); };
				wrappers.Add(wrapper);
			}
			EventHandler handler = UpdateEnablement;
			if (handler != null) handler(this, EventArgs.Empty);
			return wrappers;
		}

		private void Select(ProjectAreaWorkingCopy projectArea)
		{
			selectedProjectArea = projectArea;
			ProjectAreaSelected(projectArea);
		}

		private List<ProjectAreaWorkingCopy> GetProjectAreas()
		{
			// The cast gives both branches of the conditional one type.
			IEnumerable<ITeamRepository> repositories = repository != null ? new[] { repository } : (IEnumerable<ITeamRepository>)TeamPlatform.TeamRepositories;
			List<ProjectAreaWorkingCopy> projectAreas = new List<ProjectAreaWorkingCopy>();
			foreach (ITeamRepository each in repositories)
			{
				// Passing false leaves archived project areas out of the list.
				projectAreas.AddRange(ProjectAreaPicker.GetAllConnectedProjectAreas(each, false));
			}
			return projectAreas;
		}
	}
}
