/*
 * Contract exposing a settable project area, work item type and last-used project area, plus a
 * list of available project areas.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.process.common;

namespace com.ibm.team.workitem.ui.wizards
{
    public interface INewWorkItemWizardContext
    {
        ProjectAreaWorkingCopy ProjectArea { get; set; }
        WorkItemType Type { get; set; }
        ProjectAreaWorkingCopy LastProjectAreaUsed { get; set; }
        /// <summary>
        /// Has no setter, so callers can change the list's contents but cannot replace the list.
        /// </summary>
        List<ProjectAreaWorkingCopy> AvailableProjectAreas { get; }
    }
}
