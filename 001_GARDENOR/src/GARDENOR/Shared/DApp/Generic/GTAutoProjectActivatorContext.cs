/*
 * Activator context that reports itself active on every call.
 */
namespace GARDENOR.Shared.DApp.Generic
{
    public class GTAutoProjectActivatorContext : GTAbstractActivatorContext
    {
        public override bool IsActive()
        {
            return true;
        }
    }
}
