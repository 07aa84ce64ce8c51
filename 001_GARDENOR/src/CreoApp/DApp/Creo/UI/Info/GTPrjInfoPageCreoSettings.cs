/*
 * Builds the read-only Creo settings part of a project info page by appending three headed
 * sections to a caller-supplied WPF FlowDocument. Create adds each section as an H2 heading
 * followed by a two-column table, so the order of calls there is the order readers see. Each table
 * is one TableRowGroup of label/value rows. Values come partly from the given project and partly
 * from the global GARDENOR.GTGlobals.SystemEnv. Nothing is stored between calls; every call only
 * adds blocks to the document it is given.
 */
using Shared.i18n;
using Shared.Util;
using Shared.Enums;
using Shared.Extensions;
using System.Windows;
using System.Windows.Documents;
using CreoApp.DApp.Creo.UI.Info;

namespace CreoApp.DApp.Creo.UI.Info
{
    /// <summary>
    /// Stateless helper: every method is static and works only on its arguments and on the global
    /// SystemEnv, so the same document can be built again by calling Create on a fresh
    /// FlowDocument.
    /// </summary>
    public static class GTPrjInfoPageCreoSettings
    {
        /// <summary>
        /// CREO-Settings Informationen auf der Page erzeugen/erstellen
        /// </summary>
        /// <param name="doc">Hier hinein wird der Page-Content gemapped</param>
        /// <param name="hasNavigation">True falls Back / Menu Navigation Buttons erforderlich sind</param>
        public static void Create(GARDENOR.Shared.DApp.Creo.UI.GTCreoInfoViewModel model, GARDENOR.Core.DApp.Creo.GTCreoProject prj, FlowDocument doc, bool hasNavigation = true)
        {
            #region CREO SETTINGS

            // H2
            doc.Blocks.Add(GARDENOR.Dict.GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Control_Title"), "a_7", pageBreak:true));
            // The project table follows the heading just added; swapping these two lines would put
            // the table above its title, because Blocks.Add appends in call order.
            CreoSettings(prj, doc);

            #endregion

            #region Delete Local Config

            // Delete local Configuration Settings
            doc.Blocks.Add(GARDENOR.Dict.GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Info_Delete_Local_Config"), "a_8"));
            // The delete-config table takes no project, so it shows the same global values
            // whatever project is passed to Create.
            CreoCleanUpSettings(doc);

            #endregion

            #region Write local Config

            // Write local Configuration Settings
            doc.Blocks.Add(GARDENOR.Dict.GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Info_Write_Local_Config"), "a_9"));
            // Last section, also built only from global SystemEnv values.
            CreoWriteSettings(doc);

            #endregion
        }

        /// <summary>
        /// Table fuer Local Configuration Delete
        /// </summary>
        private static void CreoCleanUpSettings(FlowDocument doc)
        {
            // DEL CONFIG settings
            var tbl = GARDENOR.Dict.GTFlowDocumentHelper.TableTwoColumns();
            // All rows of the delete table go into this single group, and the bold header rows
            // inside it split the table into three sub-sections instead of separate tables.
            var tb1 = new TableRowGroup();
            // Sub-section header: the translated title sits in the first column and an empty
            // header cell fills the second, keeping every row at exactly two cells to match
            // TableTwoColumns.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.ColHeaderCell(GTLangUtil.GetTranslation("Creo_Info_Write_Config_TxT"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.ColHeaderCell(""),

                }
            });
            // File names in the first column are literal strings, not translation keys, so they
            // read the same in every UI language; the value cell is the display name of the
            // matching SystemEnv setting.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell("config.sup", TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.DelConfigSupInText.GetDisplayNameAttribute()),

                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell("config.pro", TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.DelConfigProInText.GetDisplayNameAttribute()),

                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell("customization.ui", TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.DelConfigWinInText.GetDisplayNameAttribute()),

                }
            });

            // Second sub-section header; the same file names repeat below it but are paired with
            // the InHome settings, and these labels carry a trailing colon unlike the first group.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.ColHeaderCell(GTLangUtil.GetTranslation("Creo_Info_Write_Config_Home"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.ColHeaderCell(""),
                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell("config.pro:", TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.DelConfigProInHome.GetDisplayNameAttribute()),

                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell("customization.ui:", TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.DelConfigWinInHome.GetDisplayNameAttribute()),

                }
            });

            // Third sub-section header, pairing the file names with the InStart settings.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.ColHeaderCell(GTLangUtil.GetTranslation("Creo_Info_Write_Config_Start"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.ColHeaderCell(""),
                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell("config.pro:", TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.DelConfigProInStart.GetDisplayNameAttribute()),

                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell("customization.ui:", TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.DelConfigWinInStart.GetDisplayNameAttribute()),
                }
            });
            // Appended after the start-folder rows without its own header, so it is shown as part
            // of the third sub-section.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell("config.val:", TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.DeleteConfVal.GetDisplayNameAttribute()),

                }
            });

            // The row group is attached only after all rows are filled, then the finished table is
            // appended to the document.
            tbl.RowGroups.Add(tb1);
            // Appending here places the table directly below the heading that Create added just
            // before calling this method.
            doc.Blocks.Add(tbl);
        }

        /// <summary>
        /// Tabelle mit Create / Creo Informationen
        /// </summary>
        private static void CreoSettings(GARDENOR.Core.DApp.Creo.GTCreoProject prj, FlowDocument doc)
        {
            // Rows come from both the project (prj.Prj, prj.App, prj.SysEnv) and the global
            // GARDENOR.GTGlobals.SystemEnv. A global row shows the same value for every project.
            var tbl = GARDENOR.Dict.GTFlowDocumentHelper.TableTwoColumns();
            // One group holds every project row; row order below is the display order.
            var tb1 = new TableRowGroup();
            // Each row pairs a translated bold label with a raw value, here a string field of
            // prj.Prj shown as is.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_Path"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(prj.Prj.TxtProeDir),

                }
            });

            // The start command value is read from prj.Prj.TxtProeKey and shown unchanged.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Information_Startcommand"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(prj.Prj.TxtProeKey),

                }
            });
            // The startup folder comes from prj.App, not prj.Prj, so it reflects the application
            // settings of this project.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Project_Startupfolder"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(prj.App.WorkingDir),

                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_Datafolder"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(prj.Prj.TxtSutData),

                }
            });
            // Language is the one derived value in this table: the stored id text goes through
            // GetCreoLang, so text that does not parse shows as the None member's display name
            // instead of throwing.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_Language"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GetCreoLang(prj).GetDisplayNameAttribute()),

                }
            });
            //
            // Handle PTC - Windchill
            //
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell("PTC_WF_ROOT:", TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(prj.Prj.PtcWfRoot),

                }
            });
            // Like the row above, the label is a literal environment-variable style name rather
            // than a translation key.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell("PTC_WF_CACHE:", TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(prj.Prj.PtcWfCache),

                }
            });
            // Third of the three literal-labelled rows taken straight from prj.Prj.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell("CREO_AGENT_HOME:", TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(prj.Prj.CreoAgentHome),

                }
            });

            // From here the value comes from the global SystemEnv, so this row is identical for
            // every project.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Settings_RunStopBatch"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.EnableStopBatches.GetDisplayNameAttribute()),

                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Settings_SyncBeforeStart"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.SyncBeforeProjectStart.GetDisplayNameAttribute()),

                }
            });

            // to decouple various vales
            var trailDir = prj.SysEnv.TrailDir.IsEmpty() ? prj.App.WorkingDir : prj.SysEnv.TrailDir;

            // trailDir falls back to the working directory: if prj.SysEnv.TrailDir is empty and
            // prj.App.WorkingDir is "D:\work", the row shows "D:\work"; if TrailDir is
            // "D:\trails", that is shown instead.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_Trailfolder"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(trailDir),

                }
            });

            // Global value again: one plot config folder is shown for all projects.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_PlotConfigFolder"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.PlotConfigDir),

                }
            });

            // The user folder is computed at build time by GTAppUtil.GetUserFolder with false as
            // its argument, not read from the project.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_FolderForUserConfig"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTAppUtil.GetUserFolder(false)),

                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Information_UserConfigs"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.UserConfigPro),

                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_UserConfigUi"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.UserConfigWin),

                }
            });

            // Numeric borrow durations are turned into text with ToString, so they use the current
            // culture's number format.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_MaxBorrowDuration"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(prj.Prj.MaxLicBorrowDuration.ToString()),

                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_DefaultBorrowDuration"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(prj.Prj.DefaultLicBorrowDuration.ToString()),

                }
            });

            // Project-level sync flag, rendered through its display name like the other enum-like
            // values.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_SyncStartkeys"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(prj.Prj.SutSyncProekeys.GetDisplayNameAttribute()),

                }
            });
            // Although related to the row above, this flag is global, so the two rows can come
            // from different sources.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_CopyProjectRelatedStartkeyOnly"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.SutOnlyProjectkey.GetDisplayNameAttribute()),

                }
            });

            // If PtcDefaultLicServer is null, or its ToString returns null, the cell shows the
            // literal text "from PSF-Key"; this fallback text is not translated.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_LicServer_Header_Details"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell((prj.Prj.PtcDefaultLicServer?.ToString()) ?? "from PSF-Key"),

                }
            });

            // The PSF-derived license server is always shown as its own row, even when the row
            // above already holds a configured server.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_LicServer_Psf_Key"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(prj.GetLicserverFromPsf()),

                }
            });


            // Attach the filled group and append the table below the settings heading.
            tbl.RowGroups.Add(tb1);
            doc.Blocks.Add(tbl);
        }

        /// <summary>
        /// Tabelle für Configuration File Writer Settings
        /// </summary>
        private static void CreoWriteSettings(FlowDocument doc)
        {
            // Config Write settings
            var tbl = GARDENOR.Dict.GTFlowDocumentHelper.TableTwoColumns();
            // Single group for the config-write rows; it has no header rows, unlike the delete
            // table.
            var tb1 = new TableRowGroup();
            // The first two rows show where the config files are written, read from the global
            // ConfigFileLocation and UiFileLocation.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_ConfigProLocation"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.ConfigFileLocation.GetDisplayNameAttribute()),

                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Control_ConfigUiLocation"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.UiFileLocation.GetDisplayNameAttribute()),

                }
            });
            // The remaining rows show, one per file type, the global copy setting through its
            // display name.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Info_Write_Config_Pro"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.CopyConfigPro.GetDisplayNameAttribute()),

                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Info_Write_Config_Sup"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.CopyConfigSup.GetDisplayNameAttribute()),

                }
            });
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Info_Write_Config_Ui"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.CopyConfigWin.GetDisplayNameAttribute()),

                }
            });
            // Last row of the write table, for the .val copy setting.
            tb1.Rows.Add(new TableRow
            {
                Cells = {
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Info_Write_Config_Val"), TextAlignment.Left, FontWeights.Bold),
                    GARDENOR.Dict.GTFlowDocumentHelper.TableCell(GARDENOR.GTGlobals.SystemEnv.CopyConfVal.GetDisplayNameAttribute()),

                }
            });

            // Attach the group and append the table as the final block added by Create.
            tbl.RowGroups.Add(tb1);
            doc.Blocks.Add(tbl);
        }


        /// <summary>
        /// Turns the project's stored language id text into the enum for display; the result is
        /// used only by the language row in CreoSettings.
        /// </summary>
        private static Api.Enums.SUT.GTCreoLangId GetCreoLang(GARDENOR.Core.DApp.Creo.GTCreoProject prj)
        {
            // The catch has no exception type, so any failure while parsing leads to the fallback.
            try
            {
                // int.Parse then a direct cast: "7" becomes the member whose value is 7, and a
                // number with no named member is still returned as that raw enum value, because C#
                // enum casts do not check range.
                return (Api.Enums.SUT.GTCreoLangId)int.Parse(prj.Prj.TxtLangId);
            }
            catch
            {
                // Reached for null text (ArgumentNullException), non-numeric text such as "de"
                // (FormatException), or a number beyond Int32 (OverflowException).
                return Api.Enums.SUT.GTCreoLangId.None;
            }
        }



    }
}
