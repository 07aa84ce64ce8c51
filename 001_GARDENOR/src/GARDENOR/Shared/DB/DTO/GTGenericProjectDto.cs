/*
 * Abstract base that makes each project configuration cloneable through its own Clone.
 */
using System;
using Shared.DApp;

namespace GARDENOR.Shared.DB.DTO {
#pragma warning disable CS0659
    public abstract class GTGenericProjectDto : IGTProjectConfiguration, ICloneable
#pragma warning restore CS0659
    {
        public abstract object Clone();
    }
}
