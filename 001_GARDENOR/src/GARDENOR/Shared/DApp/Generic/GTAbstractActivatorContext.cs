/*
 * Base for activator contexts; each subclass decides through IsActive whether it applies.
 */
using GARDENOR.Shared.Util;
using Shared.DApp.Generic;

namespace GARDENOR.Shared.DApp.Generic
{
    public abstract class GTAbstractActivatorContext : IGTActivatorContext
    {
        protected GTAbstractActivatorContext()
        {
        }

        public abstract bool IsActive();
    }
}
