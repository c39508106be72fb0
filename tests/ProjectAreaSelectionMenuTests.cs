/*
 * Checks ProjectAreaSelectionMenu against in-memory repositories. The tests cover which connected,
 * unarchived project areas it lists, whether restricted to one repository or across every
 * logged-in one. They also cover what it reports as chosen, when it calls ProjectAreaSelected, and
 * when it is enabled. Each test builds repositories with Repository, whose name marks give the
 * connected and archived state, and reads the entries through Labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.wizards;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.projectareaselection;
using Xunit;

namespace tests
{
	public class ProjectAreaSelectionMenuTests
	{
		// Stands where the control's own menu stands, recording what it is told.
		private class RecordingMenu : ProjectAreaSelectionMenu
		{
			public readonly List<ProjectAreaWorkingCopy> Selected = new List<ProjectAreaWorkingCopy>();

			protected override void ProjectAreaSelected(ProjectAreaWorkingCopy projectArea)
			{
				Selected.Add(projectArea);
			}
		}

		public ProjectAreaSelectionMenuTests()
		{
			// TeamPlatform.TeamRepositories is static and Login adds to it. xUnit makes a new
			// instance for each test, so clearing it here keeps one test's repositories out of the
			// next.
			TeamPlatform.TeamRepositories.Clear();
		}

		// Each name is a project area: a "+" before it connects it, a "~" after it archives it.
		private static TeamRepository Repository(string uri, bool login, params string[] names)
		{
			TeamRepository repository = new TeamRepository(uri, "me");
			foreach (string name in names)
			{
				// Example: "+Old~" gives Name "Old", connected and archived, with ItemId
				// "repo+Old~".
				ProjectAreaDTO projectArea = new ProjectAreaDTO { ItemId = uri + name, Name = name.Trim('+', '~'), Archived = name.EndsWith("~") };
				repository.ProjectAreas.Add(projectArea);
				if (name.StartsWith("+"))
				{
					repository.ConnectedProjectAreas.Add(projectArea);
				}
			}
			if (login)
			{
				repository.Login();
			}
			return repository;
		}

		private static string[] Labels(ProjectAreaSelectionMenu menu)
		{
			return menu.GetWorkItemComboWrappers().Select(wrapper => wrapper.Label).ToArray();
		}

		[Fact]
		public void ChoosingAProjectAreaInARestrictedInactiveMenu()
		{
			// Only Alpha and Beta are listed: Old is connected but archived, Gamma is not
			// connected, and Archived is neither.
			TeamRepository repository = Repository("repo", true, "+Alpha", "+Beta", "+Old~", "Gamma", "Archived~");
			RecordingMenu menu = new RecordingMenu();
			int enablementUpdates = 0;
			menu.UpdateEnablement += delegate { enablementUpdates++; };
			menu.SetInactiveOnDefault(true);
			menu.RestrictToRepository(repository);

			var wrappers = menu.GetWorkItemComboWrappers();
			Assert.Equal(new[] { "Alpha", "Beta" }, wrappers.Select(wrapper => wrapper.Label));
			// The menu is inactive on default, so restricting selected nothing, yet GetProjectArea
			// falls back to the first listed area.
			Assert.Empty(menu.Selected);
			Assert.Equal("Alpha", menu.GetProjectArea().DTO.Name);
			// The one update comes from the GetWorkItemComboWrappers call above; GetProjectArea
			// and GetEnablement raise none.
			Assert.Equal(1, enablementUpdates);
			Assert.True(menu.GetEnablement());

			wrappers[1].MenuClickedEventHandler(null, EventArgs.Empty);
			ProjectAreaWorkingCopy chosen = Assert.Single(menu.Selected);
			Assert.Equal("Beta", chosen.DTO.Name);
			Assert.Same(repository, chosen.Parent);
			Assert.Same(chosen, menu.GetProjectArea());

			// The wizard stub connects Gamma but skips the archived areas, and the menu rereads
			// the connected areas on the next call.
			ProcessWizardLauncher.ConnectToProjectAreas(null, repository);
			Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, Labels(menu));
		}

		[Theory]
		[InlineData(false, "+Alpha")]
		[InlineData(true, "Alpha")]
		public void WithoutConnectedProjectAreasTheMenuListsNothingAndIsDisabled(bool login, string projectArea)
		{
			RecordingMenu menu = new RecordingMenu();
			// With login false, Alpha is connected but the repository is not logged in; with login
			// true, it is logged in but has no connected area.
			menu.RestrictToRepository(Repository("repo", login, projectArea));

			Assert.Empty(Labels(menu));
			Assert.False(menu.GetEnablement());
			Assert.Null(menu.GetProjectArea());
			Assert.Empty(menu.Selected);
		}

		[Fact]
		public void AnUnrestrictedMenuListsEveryLoggedInRepositoryAndRestrictingDropsAChoiceElsewhere()
		{
			TeamRepository first = Repository("first", true, "+Alpha");
			Repository("second", true, "+Beta");
			// Never logged in, so it is not among TeamPlatform's repositories and Gamma is not
			// listed.
			Repository("loggedOut", false, "+Gamma");
			RecordingMenu menu = new RecordingMenu();
			menu.SetInactiveOnDefault(true);

			var wrappers = menu.GetWorkItemComboWrappers();
			Assert.Equal(new[] { "Alpha", "Beta" }, wrappers.Select(wrapper => wrapper.Label));
			wrappers[1].MenuClickedEventHandler(null, EventArgs.Empty);
			Assert.Equal("Beta", menu.GetProjectArea().DTO.Name);

			// Beta belongs to another repository, so the choice is dropped and GetProjectArea
			// falls back to Alpha. Because the menu is inactive on default, ProjectAreaSelected is
			// not called again.
			menu.RestrictToRepository(first);
			Assert.Equal(new[] { "Alpha" }, Labels(menu));
			Assert.Equal("Alpha", menu.GetProjectArea().DTO.Name);
		}

		[Fact]
		public void AMenuThatIsNotInactiveSelectsItsDefaultWhenRestricted()
		{
			RecordingMenu menu = new RecordingMenu();
			// The menu is not set inactive, so restricting selects Alpha, the first listed area,
			// and calls ProjectAreaSelected exactly once.
			menu.RestrictToRepository(Repository("repo", true, "+Alpha", "+Beta"));

			Assert.Equal("Alpha", Assert.Single(menu.Selected).DTO.Name);
		}
	}
}
