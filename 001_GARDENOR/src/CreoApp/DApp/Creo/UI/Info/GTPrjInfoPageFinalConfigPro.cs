/*
 * Appends three sections that print the contents of generated config files, in this order: the Sup
 * files, the Pro files, then a single config val file. Each file is read with ReadNonBlocking, and
 * every line becomes a one-cell row. For the Sup and Pro sections, GetConfigFiles gives groups of
 * file paths, and the lines of every file in every group go into one table, in order. The val
 * section's table is skipped when its path is empty or the file does not exist, but its heading is
 * still written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Documents;
using CreoApp.DApp.Creo.Enums;
using CreoApp.DApp.Creo.UI.Info;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Dict;
using Shared.i18n;
using System.Windows;
using Shared.Extensions;
using Shared.Util;

namespace CreoApp.DApp.Creo.UI.Info
{
    public static class GTPrjInfoPageFinalConfigPro
    {
        public static void Create(GTCreoInfoViewModel model, GTCreoProject prj, FlowDocument doc, bool hasNavigation = true)
        {
            // The inner braces only group statements; each heading is written before its table and
            // carries its own anchor id.
            doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Info_created_config_sup"), "a_22", false));
            {
                PrintGeneratedConfigPro(prj.App.GetConfigFiles(GTCreoConfigType.Sup, prj), doc);
            }

            doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Info_created_config_pro"), "a_20", false));
            {
                PrintGeneratedConfigPro(prj.App.GetConfigFiles(GTCreoConfigType.Pro, prj), doc);
            }

            doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Info_created_config_val"), "a_23", false));
            {
                PrintGeneratedConfigVal(prj.App.GetConfigVal(prj), doc);
            }
        }

        /// <summary>
        /// Writes one row per line, keeping the file's line order.
        /// </summary>
        static void PrintFile(IEnumerable<String> lines, TableRowGroup row)
        {
            foreach (var line in lines)
            {
                PrintLine(line, row);
            }
        }
        /// <summary>
        /// Every file's lines go into the same row group, so consecutive files run together with no
        /// separator row.
        /// </summary>
        static void PrintFiles(IEnumerable<String> files, TableRowGroup row)
        {
            foreach (var file in files)
            {
                PrintFile(file.ReadNonBlocking(), row);
            }
        }
        /// <summary>
        /// Example: groups holding two paths and one path give one table whose rows are the lines
        /// of all three files, in order.
        /// </summary>
        static void PrintGeneratedConfigPro(IEnumerable<List<string>> files, FlowDocument doc)
        {
            var table = GTFlowDocumentHelper.Table();
            var rowGroup = new TableRowGroup();

            foreach (var file in files)
            {
                PrintFiles(file, rowGroup);
            }

            table.RowGroups.Add(rowGroup);
            doc.Blocks.Add(table);
        }

        static void PrintGeneratedConfigVal(string file, FlowDocument doc)
        {
            // Returning early here leaves the heading already added above with no table beneath
            // it.
            if (file.IsEmpty() || !File.Exists(file)) return;

            var table = GTFlowDocumentHelper.Table();
            var rowGroup = new TableRowGroup();

            PrintFile(file.ReadNonBlocking(), rowGroup);

            table.RowGroups.Add(rowGroup);
            doc.Blocks.Add(table);
        }

        /// <summary>
        /// One left-aligned cell per row, so the table has a single column.
        /// </summary>
        static void PrintLine(string line, TableRowGroup row)
        {
            row.Rows.Add(new TableRow
            {
                Cells = {
                                GTFlowDocumentHelper.TableCellCmd(line, TextAlignment.Left),
                            }
            });
        }
    }
}
