using System;

namespace com.ibm.team.workitem.ui.wrappers
{
	/// <summary>
	/// One entry of a menu or combo: its label, the object it stands for, and what choosing it does.
	/// </summary>
	public class WorkItemMenuWrapper
	{
		public string Label { get; set; }
		public object DescribingObject { get; set; }
		public EventHandler MenuClickedEventHandler { get; set; }

		// A combo without a DisplayMemberPath shows this.
		public override string ToString()
		{
			return Label;
		}
	}
}
