/*
 * Appends the network-connection section to a flow document: a translated H2 heading, then a
 * titled three-row table for the StoolsLW connection and another for the user connection, both
 * read from GTGlobals.SystemEnv. Create builds the output and calls CreateTable once per
 * connection, so the blocks appear in the order they are added.
 */
#region

using System.Windows;
using System.Windows.Documents;
using GARDENOR;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Dict;
using GARDENOR.Shared.DApp.Creo.UI;
using Shared.Enums;
using Shared.i18n;

#endregion

namespace CreoApp.DApp.Creo.UI.Info;

public static class GTPrjInfoPageNetwork
{
    public static void Create(GTCreoInfoViewModel model, GTCreoProject prj, FlowDocument doc, bool hasNavigation = true)
    {
        doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Info_Net_Settings"), "a_2"));

        // Network Connection StoolsLW
        doc.Blocks.Add(GTFlowDocumentHelper.H3(GTLangUtil.GetTranslation("Network_Connection_TitleStools")));
        // The mapping setting is passed through GetDisplayNameAttribute, so the third row shows
        // that display name rather than the raw setting value.
        doc.Blocks.Add(CreateTable(GTGlobals.SystemEnv.StoolsLwPath, GTGlobals.SystemEnv.StoolsCfgLw, GTEnumHelperUtil.GetDisplayNameAttribute(GTGlobals.SystemEnv.StoolsLwMapping)));

        // Network Connection User
        doc.Blocks.Add(GTFlowDocumentHelper.H3(GTLangUtil.GetTranslation("Network_Connection_TitleUser")));
        doc.Blocks.Add(CreateTable(GTGlobals.SystemEnv.UserServer, GTGlobals.SystemEnv.UserLw, GTEnumHelperUtil.GetDisplayNameAttribute(GTGlobals.SystemEnv.UserLwMapping)));
    }

    /// <summary>
    /// Each row pairs a bold translated label with the given value. Path, letter and reconnect fill
    /// the rows in that order, so callers must pass the arguments in the same order.
    /// </summary>
    private static Table CreateTable(string path, string letter, string reconnect)
    {
        var table = GTFlowDocumentHelper.TableTwoColumns();
        var rowGroup = new TableRowGroup();

        rowGroup.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Network_Connection_Netpath"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(path, TextAlignment.Left) } });
        rowGroup.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Network_Connection_DriveLetter"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(letter, TextAlignment.Left) } });
        rowGroup.Rows.Add(new TableRow { Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Network_Connection_Reconnect"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(reconnect, TextAlignment.Left) } });

        table.RowGroups.Add(rowGroup);
        return table;
    }
}
