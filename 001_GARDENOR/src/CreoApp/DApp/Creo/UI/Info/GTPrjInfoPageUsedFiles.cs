/*
 * Builds the used-files section of a Creo project info page by appending headings and tables to a
 * WPF FlowDocument. Create writes the sections in a fixed order: batch files, then Config.sup,
 * Config.pro, Customization.ui, dynamic Customization.ui and Config.val. Every section sends its
 * paths through PrintFiles and PrintFile, which add one bold row per path. Only the batch sections
 * pass printFile true, so only they have PrintFileEntry append each line of the file beneath its
 * path.
 */
namespace CreoApp.DApp.Creo.UI.Info
{
    using System.Collections.Generic;
    using System.IO;
    using GARDENOR;
    using GARDENOR.Dict;
    using Enums;
    using GARDENOR.Core.DApp.Creo;
    using GARDENOR.Shared.DApp.Creo.UI;
    using Api.Enums.SUT;
    using Shared.Enums.SUT;
    using Shared.Extensions;
    using Shared.i18n;
    using Shared.Util;
    using System.Windows;
    using System.Windows.Documents;

    public static class GTPrjInfoPageUsedFiles
    {
        /// <summary>
        /// Blocks are appended to doc in call order, so the order of statements here is the order
        /// of the rendered page.
        /// </summary>
        public static void Create(GTCreoInfoViewModel model, GTCreoProject prj, FlowDocument doc, bool hasNavigation = true)
        {
            doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Info_Used_Files"), "a_11"));
            doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Info_Batch_Files"), "a_12"));
            doc.Blocks.Add(GTFlowDocumentHelper.H3("Prestart Batch"));
            PrintBatch("prestart_", "Prestart_", prj, doc, true);
            doc.Blocks.Add(GTFlowDocumentHelper.H3("Start Batch"));
            PrintBatch("start_", "Start_", prj, doc, true);
            // The stop batch section appears only when the system environment enables stop
            // batches; the prestart and start sections are always written, even when they list no
            // files.
            if (GTGlobals.SystemEnv.EnableStopBatches == GTYesNo.Yes)
            {
                doc.Blocks.Add(GTFlowDocumentHelper.H3("Stop Batch"));
                PrintBatch("stop_", "Stop_", prj, doc, true);
            }

            doc.Blocks.Add(GTFlowDocumentHelper.H2("Config.sup", "a_13"));
            // Each config type yields a sequence of path lists, which PrintConfigFiles flattens
            // into one table showing paths only, not contents.
            PrintConfigFiles(prj.App.GetConfigFiles(GTCreoConfigType.Sup, prj), doc);
            doc.Blocks.Add(GTFlowDocumentHelper.H2("Config.pro", "a_14"));
            PrintConfigFiles(prj.App.GetConfigFiles(GTCreoConfigType.Pro, prj), doc);
            doc.Blocks.Add(GTFlowDocumentHelper.H2("Customization.ui", "a_15"));
            // The UI result is indexed directly: list 0 is shown as the admin UI and list 1 as the
            // user UI, so it must hold at least two lists, each with at least one entry. A section
            // is skipped when its first path is empty.
            var lstUiFiles = prj.App.GetConfigFiles(GTCreoConfigType.Ui, prj);
            if (!lstUiFiles[0][0].IsEmpty())
            {
                doc.Blocks.Add(GTFlowDocumentHelper.H3("Admin Ui"));
                Table c1 = GTFlowDocumentHelper.Table();
                var cr1 = new TableRowGroup();
                PrintFiles(lstUiFiles[0], cr1, false);
                c1.RowGroups.Add(cr1);
                doc.Blocks.Add(c1);
            }

            if (!lstUiFiles[1][0].IsEmpty())
            {
                doc.Blocks.Add(GTFlowDocumentHelper.H3("User Ui"));
                Table c2 = GTFlowDocumentHelper.Table();
                var cr2 = new TableRowGroup();
                PrintFiles(lstUiFiles[1], cr2, false);
                c2.RowGroups.Add(cr2);
                doc.Blocks.Add(c2);
            }

            doc.Blocks.Add(GTFlowDocumentHelper.H2("Dynamic Customization.ui", "a_21"));
            PrintConfigFiles(prj.App.GetConfigFiles(GTCreoConfigType.DynamicUi, prj), doc);
            doc.Blocks.Add(GTFlowDocumentHelper.H2("Config.val", "a_16"));
            Table c3 = GTFlowDocumentHelper.Table();
            var cr3 = new TableRowGroup();
            // Config.val is a single path, written as one bold row with no file contents.
            PrintFile(prj.App.GetConfigVal(prj), cr3, false);
            c3.RowGroups.Add(cr3);
            doc.Blocks.Add(c3);
        }

        /// <summary>
        /// Both prefixes go to GetPreStartBatches, which fills four path collections for the
        /// project folder using the toolbox search mode flag. All four are printed into one table
        /// in the order all, project, editor, editor-local.
        /// </summary>
        private static void PrintBatch(string prefix, string alterPrefix, GTCreoProject prj, FlowDocument doc, bool printFile)
        {
            Table c = GTFlowDocumentHelper.Table();
            var cr = new TableRowGroup();
            prj.App.GetPreStartBatches(prj.Prj.TxtApplprojectdir.GetProjectFolder(), prj.Prj.TbxSearchMode == GTTbxSearchMode.Yes,
                prefix, alterPrefix, out var batchesAll, out var batchesProject, out var batchesEditor, out var batchesEditorLocal);
            PrintFiles(batchesAll, cr, printFile);
            PrintFiles(batchesProject, cr, printFile);
            PrintFiles(batchesEditor, cr, printFile);
            PrintFiles(batchesEditorLocal, cr, printFile);

            c.RowGroups.Add(cr);
            doc.Blocks.Add(c);
        }

        private static void PrintConfigFiles(IEnumerable<List<string>> getConfigFiles, FlowDocument doc, bool printFile = false)
        {
            Table c = GTFlowDocumentHelper.Table();
            var cr = new TableRowGroup();
            foreach (var lstFile in getConfigFiles) PrintFiles(lstFile, cr, printFile);

            c.RowGroups.Add(cr);
            doc.Blocks.Add(c);
        }

        /// <summary>
        /// The path is written as a bold header row even when the file is missing; its contents, if
        /// requested, follow in the same row group.
        /// </summary>
        private static void PrintFile(string file, TableRowGroup row, bool printFile)
        {
            row.Rows.Add(new TableRow
            {
                Cells = { GTFlowDocumentHelper.ColHeaderCell(file, TextAlignment.Left, FontWeights.Bold) }
            });
            if (printFile)
                PrintFileEntry(file, row);
        }

        private static void PrintFileEntry(string file, TableRowGroup row)
        {
            // An empty or nonexistent path adds no content rows and raises no error, so the header
            // row stands alone.
            if (file.IsEmpty() || !File.Exists(file)) return;
            // The whole file is read at once, and each text line becomes its own command-styled
            // row.
            var lines = File.ReadAllLines(file);
            foreach (var line in lines)
            {
                row.Rows.Add(new TableRow
                {
                    Cells = { GTFlowDocumentHelper.TableCellCmd(line, TextAlignment.Left) }
                });
            }
        }

        private static void PrintFiles(IEnumerable<string> files, TableRowGroup row, bool printFile)
        {
            foreach (var file in files)
                PrintFile(file, row, printFile);
        }
    }
}
