/*
 * Appends an appendix heading and a table listing every environment setting the project's
 * application reports, sorted by name. StringDictionaryToDict copies the StringDictionary into a
 * Dictionary, turning null values into empty strings and logging at debug level any entry whose
 * copy throws. It then returns the pairs ordered by key. Create writes a header row followed by
 * one row per pair, with the name in bold. A row that throws while being built is logged and
 * skipped, so the remaining rows are still shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Annotations;
using System.Windows.Documents;
using CreoApp.DApp.Creo.UI.Info;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Dict;
using NLog;
using Shared.i18n;
using System.Windows;
using Shared.Util;

namespace CreoApp.DApp.Creo.UI.Info
{
    public static class GTPrjInfoPageEnvSettings
    {
        /// <summary>
        /// Used only for debug messages about entries that fail to copy or render.
        /// </summary>
        static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        public static void Create(GTCreoInfoViewModel model, GTCreoProject prj, FlowDocument doc, bool hasNavigation = true)
        {
            // H1 Anhang IIII - Environment Settings
            doc.Blocks.Add(GTFlowDocumentHelper.H1(GTLangUtil.GetTranslation("Creo_Info_Appendix"), "a_18", true));
            doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Info_All_Env_Variables"), "a_19", false));

            // Content ////--------------------
            Table envTable = GTFlowDocumentHelper.TableTwoColumns();
            var rowGroup = new TableRowGroup();

            rowGroup.Rows.Add(new TableRow { Cells = { 
                GTFlowDocumentHelper.ColHeaderCell(GTLangUtil.GetTranslation("Environment_Name"), TextAlignment.Left, FontWeights.Bold), 
                GTFlowDocumentHelper.ColHeaderCell(GTLangUtil.GetTranslation("Environment_Value"), TextAlignment.Left, FontWeights.Bold) } });

            // The sort in StringDictionaryToDict is deferred, so it actually runs here, when the
            // loop starts enumerating.
            foreach (var variable in StringDictionaryToDict(prj.App.GetEnvSettings()))
            {
                try
                {
                    rowGroup.Rows.Add(new TableRow
                    {
                        Cells =
                            {
                                GTFlowDocumentHelper.TableCellCmd(variable.Key, TextAlignment.Left, FontWeights.Bold),
                                GTFlowDocumentHelper.TableCellCmd(variable.Value)
                            }
                    });
                }
                catch (Exception ex)
                {
                    // Only this row is lost; the loop continues with the next pair.
                    Logger.Debug(ex);
                }
            }

            envTable.RowGroups.Add(rowGroup);
            doc.Blocks.Add(envTable);
        }

        static IEnumerable<KeyValuePair<string, string>> StringDictionaryToDict(System.Collections.Specialized.StringDictionary kvps)
        {
            // Capacity is preset to the source count, since at most that many entries are copied.
            var dict = new Dictionary<string, string>(kvps.Count);
            foreach (DictionaryEntry val in kvps)
            {
                try
                {
                    // A null value becomes an empty string, so value cells never receive null
                    // text.
                    dict.Add(val.Key.ToString(), val.Value?.ToString() ?? string.Empty);
                }
                catch
                {
                    Logger.Debug("error in Env Setting '{0}' / '{1}'", val.Key, val.Value);
                }
            }
            // OrderBy does not sort yet; it returns a lazy sequence that is sorted when the caller
            // enumerates it.
            var kvp = dict.OrderBy(x => x.Key);
            return kvp;
        }
    }
}
