/*
 * Event arguments carrying a WizardResult, set once at construction and read-only afterwards.
 */
using System;

namespace com.ibm.team.workitem.ui.wizards.common
{
    public class WizardReturnEventArgs : EventArgs
    {
        public WizardReturnEventArgs(WizardResult result)
        {
            Result = result;
        }

        public WizardResult Result { get; private set; }
    }
}
