// Stand-in for the work item REST DTOs that the repository server answers with.
using System.Collections.Generic;

namespace com.ibm.team.workitem.rest.dto
{
	public class UIItemDTO
	{
		public string Id { get; set; }
		public string Label { get; set; }
	}

	// The values of one work item attribute.
	public class AttributeValuesDTO
	{
		public string AttributeName { get; set; }
		public List<UIItemDTO> UiItems { get; set; }
	}

	public class WorkItemEditableProperties
	{
		public List<AttributeValuesDTO> AllValues { get; set; }
	}
}

namespace com.ibm.team.workitem.query.rest.dto
{
	public class WorkItemSummary
	{
		public int Id { get; set; }
		public string Summary { get; set; }
		public string ProjectAreaItemId { get; set; }
		public string TypeId { get; set; }
		public string OwnerId { get; set; }
		public bool Resolved { get; set; }
	}
}
