/*
 * An internal interface, visible only within its assembly, that returns a tooltip object for a
 * named parameter.
 */
namespace GARDENOR.Shared.ViewModel
{
    internal interface IGTHasToolTip
    {
        GARDENOR.ViewModel.GTAdminParameterToolTip GetToolTip(string parameterName);
    }
}
