/*
 * Base definition shared by every drafting release. The constructor turns the release string into
 * a GTDraftingStrategy and passes the drafting-sync running state to the generic base. It then
 * sets the group, display name, empty software type and executable name that every subclass
 * inherits.
 */
using GARDENOR.Shared.DApp.Generic;
using Shared.AppStatus;
using Shared.DApp.Generic;
using Shared.DB.DTO;

namespace GARDENOR.Core.DApp.CoCreate
{
    public abstract class GTAbstractDraftingAppDefinition : GTGenericCoCreateAppDefinition<GTDraftingStrategy>, IGTDraftingDefinition
    {
        private const string ExeName = "me10.exe";
        public string Path { get; set; }

        protected GTAbstractDraftingAppDefinition(string release) : base(new GTDraftingStrategy(release), GTAppStates.DraftingSyncRunning)
        {
            Release = release;
            AutoGroup = new GTProjectGroup("Creo Elements / Direct Drafting", 360, true, new GTGenericProjectCreator(), GTGroupType.Project);
            Name = "Creo Elements / Direct Drafting";
            SoftwareType = "";
            Exe = ExeName;
        }
    }
}
