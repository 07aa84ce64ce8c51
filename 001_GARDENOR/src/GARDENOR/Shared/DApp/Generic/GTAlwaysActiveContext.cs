/*
 * Activator context whose IsActive returns true in every case.
 */
namespace GARDENOR.Shared.DApp.Generic
{
    public class GTAlwaysActiveContext : GTAbstractActivatorContext
    {
        public override bool IsActive()
        {
            return true;
        }
    }
}
