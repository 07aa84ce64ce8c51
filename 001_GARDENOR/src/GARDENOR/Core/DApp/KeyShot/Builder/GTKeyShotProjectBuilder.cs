/*
 * Creates the automatic KeyShot project from the highest registered KeyShot definition.
 * DoCreateAutoProject asks the definition registry for it, announces progress, wraps it in a
 * GTKeyShotApp and builds a single GTKeyShotProject. With no definition the list comes back empty,
 * and any exception is logged and also leaves it empty. DoCreateOne returns null, so no project is
 * built from a stored DTO.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DApp;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Messages;
using NLog;
using Shared.Const;
using Shared.DApp.Generic;
using Shared.DApp.Generic.Interfaces;

namespace GARDENOR.Core.DApp.KeyShot.Builder;

/// <summary>
///     Builds the keyShot project
/// </summary>
[GTProjectBuilder]
internal class GTKeyShotProjectBuilder : GTAutoProjectBuilder<GTUnlicensedAutoProjectContext,
    GTAutoProjectActivatorContext, GTCreoProjectDto>
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public GTKeyShotProjectBuilder() : base(new GTUnlicensedAutoProjectContext(), new GTAutoProjectActivatorContext())
    {
    }

    protected override List<IGTGenericProject> DoCreateAutoProject(bool force)
    {
        var create = new List<IGTGenericProject>();
        try
        {
            // Get the Aprequisits
            var definition =
                (GTGenericKeyShotAppDefinition)GTAppDefinitionRegistry.GetRegistry()
                    .GetHighestByNameAndRelease(typeof(GTGenericKeyShotAppDefinition), "KeyShot");
            // A null result means no KeyShot definition is registered, so no progress dialog is
            // sent and no project is built.
            if (definition != null)
            {
                Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Project, "KeyShot"));
                // Load the APP
                var keyShotApp = new GTKeyShotApp(definition);
                // The DTO argument is null; the project constructor builds its own DTO with a
                // freshly issued id.
                var project = new GTKeyShotProject(keyShotApp, null, GTGlobals.SystemEnv,
                    new GTUnlicensedAutoProjectContext());
                create.Add(project);
            }
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
            Logger.Debug(e);
        }

        return create;
    }

    public override IGTGenericProject DoCreateOne(GTCreoProjectDto prj)
    {
        return null;
    }
}
