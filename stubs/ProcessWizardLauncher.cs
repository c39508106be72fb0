// Plain stand-in for the process UI's wizard that connects this client to project areas: it shows
// nothing and connects every project area of the repository that is neither archived nor connected.
using com.ibm.team.process.common;
using com.ibm.team.repository.common;

namespace com.ibm.team.process.ui.wizards
{
	public static class ProcessWizardLauncher
	{
		public static void ConnectToProjectAreas(object owner, ITeamRepository repository)
		{
			foreach (ProjectAreaDTO projectArea in repository.ProjectAreas)
			{
				if (!projectArea.Archived && !repository.ConnectedProjectAreas.Contains(projectArea))
				{
					repository.ConnectedProjectAreas.Add(projectArea);
				}
			}
		}
	}
}
