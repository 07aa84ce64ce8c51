/*
 * Appends the synchronization section to a flow document: a translated H2 heading, a general
 * settings table, then one detail table for the main sync server and one for each satellite
 * server. The data comes from GTGlobals.SystemEnv and GTGlobals.GetSyncServer. The general table
 * always has the activation row, and the remaining settings rows appear only when sync is active
 * and at least one server exists. Create calls CreateTable for each server, and the main-server
 * block and the satellite loop are each wrapped in a try/catch that drops that part silently.
 */
#region

using System.Linq;
using System.Windows;
using System.Windows.Documents;
using GARDENOR;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Dict;
using GARDENOR.Shared.DApp.Creo.UI;
using Shared.DB.DTO;
using Shared.Enums;
using Shared.Enums.SUT;
using Shared.i18n;

#endregion

namespace CreoApp.DApp.Creo.UI.Info;

public static class GTPrjInfoPageSynchronization
{
    public static void Create(GTCreoInfoViewModel model, GTCreoProject prj, FlowDocument doc, bool hasNavigation = true)
    {
        doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Sync_Settings_CommonTitle"), "a_5"));

        // Normal Sync Settings
        var tblG = GTFlowDocumentHelper.TableTwoColumns();
        var rowGrpG = new TableRowGroup();
        rowGrpG.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Sync_Settings_Activate"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(GTEnumHelperUtil.GetDisplayNameAttribute(GTGlobals.SystemEnv.SyncActive), TextAlignment.Left) } });

        // Both checks matter. Any() guards the First() calls below, which would throw on an empty
        // list. SyncActive must be exactly Yes, so any other value shows only the activation row.
        if (GTGlobals.GetSyncServer.Any() && GTGlobals.SystemEnv.SyncActive == GTYesNo.Yes)
        {
            var syncServer = GTGlobals.GetSyncServer.First();

            // Show more Infos
            rowGrpG.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Sync_Settings_Destination"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(GTGlobals.SystemEnv.SyncDestination, TextAlignment.Left) } });
            rowGrpG.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Sync_Settings_Interval"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(GTGlobals.SystemEnv.SyncInterval, TextAlignment.Left) } });
            rowGrpG.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Sync_Settings_StartWithWindows"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(GTEnumHelperUtil.GetDisplayNameAttribute(GTGlobals.SystemEnv.Autostart), TextAlignment.Left) } });

            // Server Infos
            rowGrpG.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Sync_Settings_SendSyncResults"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(GTEnumHelperUtil.GetDisplayNameAttribute(GTGlobals.SystemEnv.SendResult), TextAlignment.Left) } });
            // The checksum and type rows read the first listed server, which is not necessarily
            // the one marked IsMain.
            rowGrpG.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Sync_Server_ChecksumCheck"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(GTEnumHelperUtil.GetDisplayNameAttribute(GTGlobals.GetSyncServer.First().CheckSumValidate), TextAlignment.Left) } });
            rowGrpG.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Sync_Settings_Type"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(GTEnumHelperUtil.GetDisplayNameAttribute(syncServer.SyncType), TextAlignment.Left) } });

            // Notes
            rowGrpG.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("SyncServer_Usage"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation((!GTGlobals.SystemEnv.DisableSatServer).ToString()), TextAlignment.Left) } });
        }

        tblG.RowGroups.Add(rowGrpG);
        doc.Blocks.Add(tblG);

        //- Main Server
        try
        {
            // First with a predicate throws when no server has IsMain set. The empty catch then
            // skips this subsection, and because the heading is added after this call, no heading
            // is left without a table. If several servers are main, only the first is shown, and
            // the others appear in neither subsection.
            var server = GTGlobals.GetSyncServer.First(x => x.IsMain);
            doc.Blocks.Add(GTFlowDocumentHelper.H3(GTLangUtil.GetTranslation("SyncServer_Main_Header_Details")));
            doc.Blocks.Add(CreateTable(server));
        }
        catch
        {
        }

        //- Satellite Server
        try
        {
            // Each non-main server gets its own heading, with the same translated text, followed
            // by its table. If one iteration throws, the catch ends the loop, so later satellites
            // are not shown while earlier ones stay in the document.
            var servers = GTGlobals.GetSyncServer.Where(x => !x.IsMain);
            foreach (var server in servers)
            {
                doc.Blocks.Add(GTFlowDocumentHelper.H3(GTLangUtil.GetTranslation("SyncServer_Satellites_Header_Details")));
                doc.Blocks.Add(CreateTable(server));
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Builds a four-row table for one server, with a bold label for each of name, comment, path
    /// and ping.
    /// </summary>
    private static Table CreateTable(GTSyncServerDto srv)
    {
        var table = GTFlowDocumentHelper.TableTwoColumns();
        var rowGroup = new TableRowGroup();

        // Server name and Comment
        rowGroup.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Sync_Settings_Servername"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(srv.TxtServername, TextAlignment.Left) } });
        rowGroup.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Sync_Settings_Comment"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(srv.TxtComment, TextAlignment.Left) } });

        // Path and Ping
        rowGroup.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Sync_Settings_PathToServer"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(srv.TxtPath, TextAlignment.Left) } });
        // The ping label is a fixed, untranslated string, and the value gets a unit suffix. For
        // example, a Ping of 12 becomes "12 ms".
        rowGroup.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell("Ping", TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(string.Format("{0} ms", srv.Ping), TextAlignment.Left) } });

        table.RowGroups.Add(rowGroup);
        return table;
    }
}
