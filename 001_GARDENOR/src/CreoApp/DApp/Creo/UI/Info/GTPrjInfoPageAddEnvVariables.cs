/*
 * Appends a section of extra environment settings from the database, grouped by where they come
 * from. The groups are a Standard set fetched with id 1, one table per current unit that has an
 * IntSysEnvId, one table for the current Windows user's environment and one for this machine's if
 * such records exist, and finally the project's own settings. Two CreateTable overloads turn
 * system-level and project-level setting rows into two-column tables. Both hand each name/value
 * pair to a third overload, which appends a single row. Only the system-level tables get a
 * translated header row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using CreoApp.DApp.Creo.UI.Info;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Dict;
using Shared;
using Shared.i18n;
using System.Windows;

namespace CreoApp.DApp.Creo.UI.Info
{
    public static class  GTPrjInfoPageAddEnvVariables
    {
        public static void Create(GTCreoInfoViewModel model, GTCreoProject prj, FlowDocument doc, bool hasNavigation = true)
        {
            // H2 Anhang IV - Environment Settings
            doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Config_Area_EnvAdd"), "a_4", false));

            // Content ////--------------------
            // Standard
            doc.Blocks.Add(GTFlowDocumentHelper.H3("Standard"));
            // The Standard section is always written, unlike the user and computer sections, which
            // appear only when a matching record is found.
            doc.Blocks.Add(CreateTable(GTDataBase.GetInstance().GetEnvSettings(1)));

            // Unit
            foreach (var usedUnit in GTAbstractGlobals.CurrentUnits.Where(u => u?.Unit?.IntSysEnvId != null))
            {
                // The heading is added once per qualifying unit, so two units with environment ids
                // give two "Unit" sections in CurrentUnits order; units that are null or have a
                // null Unit are filtered out above.
                doc.Blocks.Add(GTFlowDocumentHelper.H3("Unit"));
                if(usedUnit.Unit.IntSysEnvId != null)
                   doc.Blocks.Add(CreateTable(GTDataBase.GetInstance().GetEnvSettings(usedUnit.Unit.IntSysEnvId.Value)));
            }

            // user
            var userEnv = GTDataBase.GetInstance().GetSystemEnvForUser(Environment.UserName);
            // The record is looked up by Environment.UserName; if none is found, the whole user
            // section, heading included, is left out.
            if (userEnv != null)
            {
                doc.Blocks.Add(GTFlowDocumentHelper.H3(GTLangUtil.GetTranslation("Tooltip_Creo_UserGroup")));
                doc.Blocks.Add(CreateTable(GTDataBase.GetInstance().GetEnvSettings(userEnv.IntSystemEnvId)));
            }

            // computer
            var computerEnv = GTDataBase.GetInstance().GetSystemEnvForComputer(Environment.MachineName);
            // Same pattern as the user section, keyed by Environment.MachineName.
            if (computerEnv != null)
            {
                doc.Blocks.Add(GTFlowDocumentHelper.H3(GTLangUtil.GetTranslation("Tooltip_Creo_ComputerGroup")));
                doc.Blocks.Add(CreateTable(GTDataBase.GetInstance().GetEnvSettings(computerEnv.IntSystemEnvId)));
            }

            // project
            doc.Blocks.Add(GTFlowDocumentHelper.H3(GTLangUtil.GetTranslation("Tooltip_Creo_Project")));
            // The project section is always written last and is keyed by prj.Id.
            doc.Blocks.Add(CreateTable(GTDataBase.GetInstance().GetPrjEnvSettings(prj.Id)));
        }

        /// <summary>
        /// Project-level overload: there is no header row, so the rows start straight away with
        /// parameter names.
        /// </summary>
        private static Table CreateTable(IEnumerable<GTTblProjectEnvAddDto> envSettings)
        {
            Table envTable = GTFlowDocumentHelper.TableTwoColumns();
            var rowGroup = new TableRowGroup();

            foreach (var variable in envSettings)
            {
                CreateTable(variable.TxtParam, variable.TxtParamValue, rowGroup);
            }

            // All rows go into one row group, which is attached only after it is filled; empty
            // input gives an empty group.
            envTable.RowGroups.Add(rowGroup);
            return envTable;
        }

        private static Table CreateTable(IEnumerable<GTTblSystemEnvAddDto> envSettings)
        {
            Table envTable = GTFlowDocumentHelper.TableTwoColumns();
            var rowGroup = new TableRowGroup();

            // Header row with translated name and value labels, placed before any data rows; empty
            // input still leaves this row.
            rowGroup.Rows.Add(new TableRow { Cells = { 
                GTFlowDocumentHelper.ColHeaderCell(GTLangUtil.GetTranslation("Environment_Name"), TextAlignment.Left, FontWeights.Bold), 
                GTFlowDocumentHelper.ColHeaderCell(GTLangUtil.GetTranslation("Environment_Value"), TextAlignment.Left, FontWeights.Bold) } });

            foreach (var variable in envSettings)
            {
                CreateTable(variable.TxtParam, variable.TxtParamValue, rowGroup);
            }

            envTable.RowGroups.Add(rowGroup);
            return envTable;
        }

        /// <summary>
        /// Adds one row rather than a table: a bold, left-aligned name cell and a value cell that
        /// uses the helper's defaults.
        /// </summary>
        private static void CreateTable(string txtParam, string txtParamValue, TableRowGroup row)
        {
            row.Rows.Add(new TableRow {Cells = {
                GTFlowDocumentHelper.TableCellCmd(txtParam, TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCellCmd(txtParamValue)}
            });
        }
    }
}
