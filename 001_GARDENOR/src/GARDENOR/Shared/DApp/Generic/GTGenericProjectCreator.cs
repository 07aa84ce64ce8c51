/*
 * Creator wired to a new GTEmptyBuilder; its Copy returns null for any template and its CreateNew
 * does nothing, so it never produces a project.
 */
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.Util;
using Shared.DApp.Generic;
using Shared.DApp;
using Shared.DB.DTO;

namespace GARDENOR.Shared.DApp.Generic
{
    public partial class GTGenericProjectCreator : GTAbstractProjectCreator<GTEmptyBuilder, GTCreoProjectDto>
    {
        public GTGenericProjectCreator() : base(new GTEmptyBuilder())
        {

        }

        public override IGTGenericProject Copy(object tpl) => null;

        public override void CreateNew(GTProjectGroup group)
        {
        }
    }
}
