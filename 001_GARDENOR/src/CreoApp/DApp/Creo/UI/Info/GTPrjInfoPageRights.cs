/*
 * Appends a heading and a two-column table with one row per user right read from
 * GTGlobals.UserRights. Each row has a bold, translated label on the left. On the right is the
 * right's value, converted to a string and then used as a translation key, so the text shown
 * depends on translations existing for those strings. The rows follow a fixed order and all sit in
 * one row group.
 */
using CreoApp.DApp.Creo.UI.Info;
using GARDENOR;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Dict;
using Shared.i18n;
using System.Windows;
using System.Windows.Documents;

namespace CreoApp.DApp.Creo.UI.Info
{
    public static class  GTPrjInfoPageRights
    {
        public static void Create(GTCreoInfoViewModel model, GTCreoProject prj, FlowDocument doc, bool hasNavigation = true)
        {
            // Only an H2 heading with anchor a_17 is written here; the table follows directly
            // after it.
            doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Info_Given_Rights"), "a_17", false));

            // Content ////--------------------
            Table table = GTFlowDocumentHelper.TableTwoColumns();

            // gtr rihgts
            var rowGroup1 = new TableRowGroup();
            // If the right prints as "True", that string is the key passed to GetTranslation, and
            // its result fills the value cell.
            rowGroup1.Rows.Add(new TableRow { Cells = { 
				GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("User_Right_ProjectConfig"),TextAlignment.Left, FontWeights.Bold), 
				GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation(GTGlobals.UserRights.CanEnterProjectConfigurator.ToString())) } });

            // The label key and the property are written separately in each row, so adding or
            // changing a right means keeping both halves matched by hand.
            rowGroup1.Rows.Add(new TableRow { Cells = { 
				GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("User_Right_CanPauseSync"),TextAlignment.Left, FontWeights.Bold) ,
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation(GTGlobals.UserRights.CanPauseSync.ToString())) } });

            // Same pattern, showing IsGtfcAdmin.
            rowGroup1.Rows.Add(new TableRow { Cells = { 
				GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("User_Right_GTfC_Admin"),TextAlignment.Left, FontWeights.Bold) ,
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation(GTGlobals.UserRights.IsGtfcAdmin.ToString())) } });

            // Shows CanWorkOnServer.
            rowGroup1.Rows.Add(new TableRow { Cells = {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("User_Right_Can_Work_On_Server"),TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation(GTGlobals.UserRights.CanWorkOnServer.ToString())) } });

            // Shows CanSeeLicenses.
            rowGroup1.Rows.Add(new TableRow { Cells = {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("User_Right_Can_See_Licenses"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation(GTGlobals.UserRights.CanSeeLicenses.ToString())) } });

            // Shows CanBorrowLicenses.
            rowGroup1.Rows.Add(new TableRow { Cells = {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("User_Right_Can_Borrow_Licenses"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation(GTGlobals.UserRights.CanBorrowLicenses.ToString())) } });

            // Shows CanDisableConfigs.
            rowGroup1.Rows.Add(new TableRow { Cells = {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("User_Right_Can_Disable_Configs"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation(GTGlobals.UserRights.CanDisableConfigs.ToString())) } });

            // Shows CanSeeAutoProject.
            rowGroup1.Rows.Add(new TableRow { Cells = {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("User_Right_Can_See_Auto_Projects"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation( GTGlobals.UserRights.CanSeeAutoProject.ToString())) } });

            // Shows CanSeeAnalyze.
            rowGroup1.Rows.Add(new TableRow { Cells = {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("User_Sees_Analyze"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation( GTGlobals.UserRights.CanSeeAnalyze.ToString())) } });

            // Shows CanSeeUserCustomUi.
            rowGroup1.Rows.Add(new TableRow { Cells = {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("User_Right_Sees_Customization_Ui"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation( GTGlobals.UserRights.CanSeeUserCustomUi.ToString())) } });

            // The row labelled User_Right_Sees_Project_Information shows the value of
            // CanCreateProjectReport.
            rowGroup1.Rows.Add(new TableRow { Cells = {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("User_Right_Sees_Project_Information"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation( GTGlobals.UserRights.CanCreateProjectReport.ToString())) } });

            // All eleven rows share this single group, which is attached only after it is filled.
            table.RowGroups.Add(rowGroup1);

            doc.Blocks.Add(table);
        }
    }
}
