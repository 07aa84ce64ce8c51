/*
 * Appends the Starter App section to a flow document: an H2 heading with a fixed, untranslated
 * title, then one two-column table of client settings read from GTGlobals.SystemEnv. Each row
 * pairs a bold translated label on the left with the setting's value on the right, and rows appear
 * in the order they are added to the single row group. Some settings are shown as raw strings and
 * others through their display name, and the two numeric settings fall back to a literal when
 * unset.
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

public static class GTPrjInfoPageStarterApp
{
    public static void Create(GTCreoInfoViewModel model, GTCreoProject prj, FlowDocument doc, bool hasNavigation = true)
    {
        // Unlike the other sections, this heading text is a literal and is not passed through
        // GTLangUtil. The second argument, a_3, sits between the a_2 and a_5 passed by the network
        // and synchronization pages.
        doc.Blocks.Add(GTFlowDocumentHelper.H2("GENIUS TOOLS Starter App", "a_3"));

        // Interesting Informations
        var tbl2G = GTFlowDocumentHelper.TableTwoColumns();
        var rowGrp2G = new TableRowGroup();
        // The three desktop-link rows show raw strings from SystemEnv, with no translation or
        // display-name lookup.
        rowGrp2G.Rows.Add(new TableRow
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Client_Settings_Desktop_Link"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTGlobals.SystemEnv.DesktopLinkDisplayName, TextAlignment.Left)
            }
        });
        rowGrp2G.Rows.Add(new TableRow
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Client_Settings_Execution_Path_Desktop_Link"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTGlobals.SystemEnv.DesktopLinkExecutionPath, TextAlignment.Left)
            }
        });
        rowGrp2G.Rows.Add(new TableRow
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Client_Settings_Command_Args_Desktop_Link"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTGlobals.SystemEnv.DesktopLinkArguments, TextAlignment.Left)
            }
        });

        // From here on, values are passed to GTEnumHelperUtil.GetDisplayNameAttribute, so each
        // cell shows that display text instead of the raw setting.
        rowGrp2G.Rows.Add(new TableRow
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Client_Settings_HideSupport"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTEnumHelperUtil.GetDisplayNameAttribute(GTGlobals.SystemEnv.PaaDisableSupport), TextAlignment.Left)
            }
        });
        rowGrp2G.Rows.Add(new TableRow
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Client_Settings_LogProjectsWithoutPermission"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTEnumHelperUtil.GetDisplayNameAttribute(GTGlobals.SystemEnv.LogNoProjectPermissions), TextAlignment.Left)
            }
        });
        rowGrp2G.Rows.Add(new TableRow
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Client_Settings_SendErrorToServer"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTEnumHelperUtil.GetDisplayNameAttribute(GTGlobals.SystemEnv.SendErrorResult), TextAlignment.Left)
            }
        });
        rowGrp2G.Rows.Add(new TableRow
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Client_Settings_ShowInvalidProjects"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTEnumHelperUtil.GetDisplayNameAttribute(GTGlobals.SystemEnv.DisplayInvalidProjects), TextAlignment.Left)
            }
        });
        rowGrp2G.Rows.Add(new TableRow
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Client_Settings_CreoLanguageSelectable"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTEnumHelperUtil.GetDisplayNameAttribute(GTGlobals.SystemEnv.DisplayLangSel), TextAlignment.Left)
            }
        });

        rowGrp2G.Rows.Add(new TableRow
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Client_Settings_FilterCreoLanguage"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTEnumHelperUtil.GetDisplayNameAttribute(GTGlobals.SystemEnv.FilterCreoLang), TextAlignment.Left)
            }
        });

        // RowsCount may be null. When it holds a value such as 6, the cell shows "6". When it is
        // null, the null-conditional yields null and the cell falls back to "4".
        rowGrp2G.Rows.Add(new TableRow
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Global_Row"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTGlobals.SystemEnv.RowsCount?.ToString() ?? "4", TextAlignment.Left)
            }
        });

        // ItemsPerPage follows the same rule as the row count and also shows "4" when unset,
        // although its label uses the column key.
        rowGrp2G.Rows.Add(new TableRow
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Global_Column"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTGlobals.SystemEnv.ItemsPerPage?.ToString() ?? "4", TextAlignment.Left)
            }
        });

        // The row group is attached to the table, and the table to the document, only after all
        // rows are built. The whole table therefore appears as one block after the heading.
        tbl2G.RowGroups.Add(rowGrp2G);
        doc.Blocks.Add(tbl2G);
    }
}
