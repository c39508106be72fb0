// Stand-in for the process client library: project areas as the repository server describes them.
using System.Collections.Generic;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.rest.dto;

namespace com.ibm.team.process.common
{
	public class ProjectAreaDTO
	{
		public string ItemId { get; set; }
		public string Name { get; set; }
		public bool Archived { get; set; }
		public List<UIItemDTO> WorkItemTypes { get; set; }
	}

	public class ProjectAreaWorkingCopy
	{
		public ProjectAreaWorkingCopy(ITeamRepository parent, ProjectAreaDTO dto)
		{
			Parent = parent;
			DTO = dto;
		}

		public ITeamRepository Parent { get; private set; }
		public ProjectAreaDTO DTO { get; private set; }
	}
}
