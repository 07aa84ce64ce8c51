/*
 * Creates the automatic KeyVR project from the highest registered KeyVR definition.
 * DoCreateAutoProject fetches it from the registry, shows a progress message, wraps it in a
 * GTKeyVrApp and builds one GTKeyVrProject. An absent definition or any caught exception leaves
 * the list empty, and the exception is logged. DoCreateOne returns null.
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

namespace GARDENOR.Core.DApp.KeyVR.Builder;

/// <summary>
///     Builds the keyVR project
/// </summary>
[GTProjectBuilder]
internal class GTKeyVrProjectBuilder : GTAutoProjectBuilder<GTUnlicensedAutoProjectContext,
    GTAutoProjectActivatorContext, GTCreoProjectDto>
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public GTKeyVrProjectBuilder() : base(new GTUnlicensedAutoProjectContext(), new GTAutoProjectActivatorContext())
    {
    }

    protected override List<IGTGenericProject> DoCreateAutoProject(bool force)
    {
        var create = new List<IGTGenericProject>();
        try
        {
            // Get the Aprequisits
            var definition =
                (GTGenericKeyVrAppDefinition)GTAppDefinitionRegistry.GetRegistry()
                    .GetHighestByNameAndRelease(typeof(GTGenericKeyVrAppDefinition), "KeyShot");
            // The lookup asks for the name "KeyShot", the Name that GTGenericKeyVrAppDefinition
            // gives itself. A result of another type makes the cast throw, which is logged below.
            if (definition != null)
            {
                Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Project, "KeyShot"));
                // Load the APP
                var keyVrApp = new GTKeyVrApp(definition);
                // A null DTO is passed; GTKeyVrProject creates its own DTO and id.
                var project = new GTKeyVrProject(keyVrApp, null, GTGlobals.SystemEnv, new GTUnlicensedAutoProjectContext());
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
        // Stored project records never produce a KeyVR project.
        return null;
    }
}
