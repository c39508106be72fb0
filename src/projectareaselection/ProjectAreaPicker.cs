using System.Collections.Generic;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;

namespace com.ibm.team.workitem.ui.projectareaselection
{
	public static class ProjectAreaPicker
	{
		/// <summary>
		/// New working copies of the project areas this client is connected to; none while the
		/// repository isn't connected.
		/// </summary>
		public static List<ProjectAreaWorkingCopy> GetAllConnectedProjectAreas(ITeamRepository repository, bool includeArchived)
		{
			List<ProjectAreaWorkingCopy> projectAreas = new List<ProjectAreaWorkingCopy>();
			if (repository.State == TeamRepositoryState.CONNECTED)
			{
				foreach (ProjectAreaDTO dto in repository.ConnectedProjectAreas)
				{
					if (includeArchived || !dto.Archived)
					{
						projectAreas.Add(new ProjectAreaWorkingCopy(repository, dto));
					}
				}
			}
			return projectAreas;
		}
	}
}
