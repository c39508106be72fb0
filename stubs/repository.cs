// Stand-in for the team repository client library and the repository server behind it: the server's
// project areas and work items are kept in memory.
using System.Collections.Generic;
using com.ibm.team.process.common;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.repository.common
{
	public enum TeamRepositoryState
	{
		NOT_CONNECTED,
		CONNECTED
	}

	public class ConnectionInfo
	{
		public string RepositoryURI { get; set; }
	}

	public interface ITeamRepository
	{
		TeamRepositoryState State { get; }
		ConnectionInfo ConnectionInfo { get; }
		string UserId { get; }
		List<ProjectAreaDTO> ProjectAreas { get; }
		List<ProjectAreaDTO> ConnectedProjectAreas { get; }
		List<WorkItemSummary> WorkItems { get; }
	}

	public class TeamRepository : ITeamRepository
	{
		public TeamRepository(string repositoryURI, string userId)
		{
			ConnectionInfo = new ConnectionInfo { RepositoryURI = repositoryURI };
			UserId = userId;
			ProjectAreas = new List<ProjectAreaDTO>();
			ConnectedProjectAreas = new List<ProjectAreaDTO>();
			WorkItems = new List<WorkItemSummary>();
		}

		public TeamRepositoryState State { get; private set; }
		public ConnectionInfo ConnectionInfo { get; private set; }
		public string UserId { get; private set; }
		public List<ProjectAreaDTO> ProjectAreas { get; private set; }
		public List<ProjectAreaDTO> ConnectedProjectAreas { get; private set; }
		public List<WorkItemSummary> WorkItems { get; private set; }

		public void Login()
		{
			State = TeamRepositoryState.CONNECTED;
			if (!TeamPlatform.TeamRepositories.Contains(this))
			{
				TeamPlatform.TeamRepositories.Add(this);
			}
		}
	}

	public static class TeamPlatform
	{
		// The repositories this client is logged in to.
		public static readonly List<ITeamRepository> TeamRepositories = new List<ITeamRepository>();
	}
}
