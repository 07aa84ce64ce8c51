/*
 * Appends a heading and a two-column table with three label/value rows taken from the current
 * license server record: active state, main servers and comment. The active value's string form is
 * itself used as a translation key, while MainServers and Comment are shown as stored.
 */
using System.Windows.Documents;
using CreoApp.DApp.Creo.UI.Info;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Dict;
using Shared.i18n;
using System.Windows;
using Shared.Enums;

namespace CreoApp.DApp.Creo.UI.Info
{
    public static class  GTPrjInfoPageLicense
    {
        public static void Create(GTCreoInfoViewModel model, GTCreoProject prj, FlowDocument doc, bool hasNavigation = true)
        {
            // H2 Anhang VI - used Licensing
            doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Info_Given_Licensing"), "a_6", false));
            // ------------------- Content ------------------------- //

            Table table = GTFlowDocumentHelper.TableTwoColumns();

            // configfile server
            var rowGroupConfigFileServer = new TableRowGroup();
            // One record is fetched, and its fields are read directly in the rows below.
            var configFileServer = GTDataBase.GetInstance().GetCurrentLicServers();
            // If Active prints as "True", that text is the key passed to the translation lookup.
            rowGroupConfigFileServer.Rows.Add(new TableRow { Cells = { 
				GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("LicServer_Settings_Active"), TextAlignment.Left, FontWeights.Bold), 
				GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation(configFileServer.Active.ToString())) } });

            rowGroupConfigFileServer.Rows.Add(new TableRow { Cells = { 
				GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("LicServer_Settings_Server"), TextAlignment.Left, FontWeights.Bold), 
				GTFlowDocumentHelper.TableCell(configFileServer.MainServers) } });

            rowGroupConfigFileServer.Rows.Add(new TableRow { Cells = { 
				GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("LicServer_Settings_Comment"),TextAlignment.Left, FontWeights.Bold), 
				GTFlowDocumentHelper.TableCell(configFileServer.Comment)} });

            // The three rows share one row group, and the table is added to the document only once
            // that group is complete.
            table.RowGroups.Add(rowGroupConfigFileServer);
            doc.Blocks.Add(table);
        }
    }
}
