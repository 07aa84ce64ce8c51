/*
 * Base for project creators that keep the builder they were given and leave copying from a
 * template and creating a new project in a group to subclasses.
 */
using Shared.DApp;
using Shared.DApp.Generic;

namespace GARDENOR.Shared.DApp.Generic
{
    public abstract class GTAbstractProjectCreator<B, Pc> : IGTProjectCreator where B : IGTProjectBuilder<Pc>
        where Pc : IGTProjectConfiguration
    {
        public B Builder { get; }

        protected GTAbstractProjectCreator(B builder)
        {
            Builder = builder;
        }

        public abstract IGTGenericProject Copy(object tpl);

        public abstract void CreateNew(GTProjectGroup group);
    }
}
