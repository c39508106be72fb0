// Hosts the work item selection control in a window, over an in-memory repository from stubs/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.dialogs.workitemselection;

namespace example
{
	public static class Program
	{
		/// <summary>
		/// WPF needs its windows and controls created on a single-threaded apartment thread.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			// The user id matters: when only the current user's items are wanted, the search
			// compares OwnerId with it, so items 1 and 4 are alice's.
			TeamRepository repository = new TeamRepository("https://localhost/ccm", "alice");
			// Types gives each type the lowercase label as its Id, so "Defect" becomes "defect",
			// the form the work items' TypeId values use.
			ProjectAreaDTO planning = new ProjectAreaDTO { ItemId = "_planning", Name = "Planning", WorkItemTypes = Types("Task", "Defect") };
			ProjectAreaDTO support = new ProjectAreaDTO { ItemId = "_support", Name = "Support", WorkItemTypes = Types("Defect", "Story", "Epic") };
			repository.ProjectAreas.AddRange(new[] { planning, support });
			// Support is left unconnected, for the Connect button to add.
			repository.ConnectedProjectAreas.Add(planning);
			repository.WorkItems.AddRange(new[]
			{
				new WorkItemSummary { Id = 1, Summary = "Plan the release", ProjectAreaItemId = "_planning", TypeId = "task", OwnerId = "alice" },
				new WorkItemSummary { Id = 2, Summary = "Crash when saving the plan", ProjectAreaItemId = "_planning", TypeId = "defect", OwnerId = "bob", Resolved = true },
				new WorkItemSummary { Id = 3, Summary = "Review the plan", ProjectAreaItemId = "_planning", TypeId = "task", OwnerId = "bob" },
				new WorkItemSummary { Id = 4, Summary = "Customer cannot log in", ProjectAreaItemId = "_support", TypeId = "defect", OwnerId = "alice" },
				new WorkItemSummary { Id = 5, Summary = "Plan a faster search", ProjectAreaItemId = "_support", TypeId = "story", OwnerId = "carol" }
			});
			// Login marks the repository connected and registers it with TeamPlatform. Without it,
			// no project areas are listed and the project area menu stays disabled.
			repository.Login();

			WorkItemSelectionUserControl control = new WorkItemSelectionUserControl();
			control.multipleSelection = true;
			control.RestrictToRepository(repository);
			control.ShowConnect2PaButton();
			// Runs on each double-click and reports whatever is selected at that moment, under the
			// control's description of the last search.
			control.OnWorkItemDoubleClicked += delegate
			{
				IEnumerable<string> chosen = control.GetWorkItems().Select(workItem => workItem.Id + ": " + workItem.Summary);
				MessageBox.Show(string.Join(Environment.NewLine, chosen), control.GetSearchResultDescription());
			};
			new Application().Run(new Window { Title = "Select work items", Width = 500, Height = 400, Content = control });
		}

		/// <summary>
		/// Builds a new list on each call, so the two project areas never share a list of types.
		/// </summary>
		private static List<UIItemDTO> Types(params string[] labels)
		{
			return labels.Select(label => new UIItemDTO { Id = label.ToLowerInvariant(), Label = label }).ToList();
		}
	}
}
