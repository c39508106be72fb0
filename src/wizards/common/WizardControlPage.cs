/*
 * Declares a wizard-return event handler signature and two results, finished or canceled.
 */
namespace com.ibm.team.workitem.ui.wizards.common
{
    public delegate void WizardReturnEventHandler(object sender, WizardReturnEventArgs e);

    public enum WizardResult
    {
        Finished,
        Canceled
    }
}
