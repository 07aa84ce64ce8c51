/*
 * Renders a project's Windchill settings as a two-column label and value table appended to a
 * FlowDocument, under a translated heading. Labels come from translation keys and are bold. Enum
 * settings are shown through their display-name attribute, and string settings are shown as
 * stored. Only the on/off row is unconditional; the connection details are listed only when the
 * project's toolbox search mode is Yes.
 */
namespace CreoApp.DApp.Creo.UI.Info
{
    using GARDENOR.Dict;
    using GARDENOR.Core.DApp.Creo;
    using GARDENOR.Shared.DApp.Creo.UI;
    using Shared.i18n;
    using Shared.Enums;
    using Api.Enums.SUT;
    using System.Windows;
    using System.Windows.Documents;

    public static class GTPrjInfoPageWindchill
    {
        public static void Create(GTCreoInfoViewModel model, GTCreoProject prj, FlowDocument doc,
            bool hasNavigation = true)
        {
            doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Wt_Settings_Title"), "a_10"));
            // TableTwoColumns gives the label and value layout, and each row below supplies
            // exactly two cells, label first, then value.
            Table t = GTFlowDocumentHelper.TableTwoColumns();
            var tr = new TableRowGroup();
            // This row is always written, so a project with Windchill turned off still shows the
            // setting and its value.
            tr.Rows.Add(new TableRow
            {
                Cells =
                {
                    GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Wt_Settings_UseWt"), TextAlignment.Left,
                        FontWeights.Bold),
                    GTFlowDocumentHelper.TableCell(prj.Prj.TbxSearchMode.GetDisplayNameAttribute(), TextAlignment.Left)
                }
            });
            // Any value other than Yes hides all eight detail rows below.
            if (prj.Prj.TbxSearchMode == GTTbxSearchMode.Yes)
            {
                // Server name and URL are plain strings passed to the value cell unchanged, with
                // no formatting or fallback text.
                tr.Rows.Add(new TableRow
                {
                    Cells =
                    {
                        GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Wt_Settings_WtServerName"),
                            TextAlignment.Left, FontWeights.Bold),
                        GTFlowDocumentHelper.TableCell(prj.Prj.SutWcSrvName, TextAlignment.Left)
                    }
                });
                tr.Rows.Add(new TableRow
                {
                    Cells =
                    {
                        GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Wt_Settings_WtServerUrl"),
                            TextAlignment.Left, FontWeights.Bold),
                        GTFlowDocumentHelper.TableCell(prj.Prj.SutWcSrvUrl, TextAlignment.Left)
                    }
                });
                // Auto-register, auto-rename and set-online are enum settings, so each value cell
                // shows the display name from the enum's attribute.
                tr.Rows.Add(new TableRow
                {
                    Cells =
                    {
                        GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Wt_Settings_WtAutoRegister"),
                            TextAlignment.Left, FontWeights.Bold),
                        GTFlowDocumentHelper.TableCell(prj.Prj.SutAutoReg.GetDisplayNameAttribute(),
                            TextAlignment.Left)
                    }
                });
                tr.Rows.Add(new TableRow
                {
                    Cells =
                    {
                        GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Wt_Settings_WtAutoRename"),
                            TextAlignment.Left, FontWeights.Bold),
                        GTFlowDocumentHelper.TableCell(prj.Prj.SutAutoRen.GetDisplayNameAttribute(), TextAlignment.Left)
                    }
                });
                tr.Rows.Add(new TableRow
                {
                    Cells =
                    {
                        GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Wt_Settings_SetServerOnline"),
                            TextAlignment.Left, FontWeights.Bold),
                        GTFlowDocumentHelper.TableCell(prj.Prj.SutWcSetOnline.GetDisplayNameAttribute(),
                            TextAlignment.Left)
                    }
                });
                // The default workspace name is again a plain string placed in the cell as stored.
                tr.Rows.Add(new TableRow
                {
                    Cells =
                    {
                        GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Wt_Settings_DefaultWorkspaceName"),
                            TextAlignment.Left, FontWeights.Bold),
                        GTFlowDocumentHelper.TableCell(prj.Prj.SutWcWs, TextAlignment.Left)
                    }
                });
                // The context type is shown by display name, and the next row shows the context
                // value itself as a raw string, so the type appears directly above the value.
                tr.Rows.Add(new TableRow
                {
                    Cells =
                    {
                        GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Wt_Settings_WtContextType"),
                            TextAlignment.Left, FontWeights.Bold),
                        GTFlowDocumentHelper.TableCell(prj.Prj.SutWcContextType.GetDisplayNameAttribute(),
                            TextAlignment.Left)
                    }
                });
                tr.Rows.Add(new TableRow
                {
                    Cells =
                    {
                        GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Wt_Settings_Context"),
                            TextAlignment.Left, FontWeights.Bold),
                        GTFlowDocumentHelper.TableCell(prj.Prj.SutWcContext, TextAlignment.Left)
                    }
                });
            }

            // The row group joins the table, and the table joins the document, only after every
            // conditional row is built, so the rendered table is complete.
            t.RowGroups.Add(tr);
            doc.Blocks.Add(t);
        }
    }
}
