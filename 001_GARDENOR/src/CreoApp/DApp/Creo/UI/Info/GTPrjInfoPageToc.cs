/*
 * Builds the opening page of the project report in a FlowDocument. It adds a header image, then a
 * title row with the application name, version, report title and today's date. A list of
 * table-of-contents entries comes next, and a footer image closes the page. Each entry passes an
 * anchor name that identifies the heading of a report section built elsewhere; GTPrjInfoPageInfo,
 * for instance, gives its heading "a_1".
 */
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Dict;
using GARDENOR.Shared.DApp.Creo.UI;
using Shared;
using Shared.i18n;
using Shared.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace CreoApp.DApp.Creo.UI.Info;

public static class GTPrjInfoPageToc
{
    public static void Create(GTCreoInfoViewModel model, GTCreoProject prj, FlowDocument doc, bool hasNavigation = true)
    {
        // The header image is added before the title, so it is the first block of the document.
        doc.Blocks.Add(Header());
        // The title carries the application name and the assembly version of GARDENOR.App; "a_0" marks
        // the top of the document.
        var start = GTFlowDocumentHelper.H1($"{GTAppUtil.AppName} {typeof(GARDENOR.App).Assembly.GetName().Version} - {GTLangUtil.GetTranslation("Creo_Info_Project_Report")}", "a_0", false);
        // Two columns: an auto-sized one for the title and a fixed 160-pixel one for the date.
        var contentHeaderTable = GTFlowDocumentHelper.TableTwoColumns(new GridLength(600, GridUnitType.Auto), new GridLength(160, GridUnitType.Pixel));
        var contentHeaderRow = new TableRowGroup();
        var starterAppHeader = GTFlowDocumentHelper.TableCell(start, TextAlignment.Left, FontWeights.Bold);

        // The "d" standard format gives today's date in the current culture's short date pattern.
        var parag = GTFlowDocumentHelper.H1(DateTime.Now.ToString("d"), "", false);
        var dateHeader = GTFlowDocumentHelper.TableCell(parag, TextAlignment.Right, FontWeights.Bold);
        // Copies the title's font size to the date cell so both sides of the header row match.
        dateHeader.FontSize = start.FontSize;
        contentHeaderRow.Rows.Add(new TableRow()
        {
            Cells = { starterAppHeader, dateHeader }
        });
        contentHeaderTable.RowGroups.Add(contentHeaderRow);
        doc.Blocks.Add(contentHeaderTable);

        // Entries appear in this order in the report, but the anchor numbers do not follow it:
        // "a_21" comes after "a_15" and "a_22" before "a_20". A new entry's anchor therefore has
        // to match the one its section heading is given.
        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_General_Project_Details"), "a_1", hasNavigation, doc));

        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_Net_Settings"), "a_2", hasNavigation, doc));

        // This label and the configuration file names below are fixed text, not translated.
        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry("GENIUS TOOLS Starter App", "a_3", hasNavigation, doc));

        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Config_Area_EnvAdd"), "a_4", hasNavigation, doc));
        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Config_Area_Sync"), "a_5", hasNavigation, doc));

        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_Given_Licensing"), "a_6", hasNavigation, doc));

        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Control_Title"), "a_7", hasNavigation, doc));

        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_Delete_Local_Config"), "a_8", hasNavigation, doc));
        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_Write_Local_Config"), "a_9", hasNavigation, doc));

        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Config_Area_Wt"), "a_10", hasNavigation, doc));

        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_Used_Files"), "a_11", hasNavigation, doc));
        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_Batch_Files"), "a_12", hasNavigation, doc));

        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry("Config.sup", "a_13", hasNavigation, doc));
        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry("Config.pro", "a_14", hasNavigation, doc));
        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry("Customization.ui", "a_15", hasNavigation, doc));
        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry("Dynamic Customization.ui","a_21", hasNavigation, doc));
        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry("Config.val", "a_16", hasNavigation, doc));

        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_Given_Rights"), "a_17", hasNavigation, doc));

        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_Appendix"), "a_18", hasNavigation, doc));
        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_All_Env_Variables"), "a_19", hasNavigation, doc));

        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_created_config_sup"), "a_22", hasNavigation, doc));
        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_created_config_pro"), "a_20", hasNavigation, doc));
        doc.Blocks.Add(GTFlowDocumentHelper.TocEntry(GTLangUtil.GetTranslation("Creo_Info_created_config_val"), "a_23", hasNavigation, doc));
        doc.Blocks.Add(Footer());
    }
    /// <summary>
    /// Footer image section; BreakPageBefore is false, so it follows the last entry instead of
    /// starting a new page.
    /// </summary>
    private static Section Footer()
    {
        var bitMap = LoadImage(new Uri(GTAbstractGlobals.BaseUri, @"Resources\GalroraFooter.png"));

        var img2 = new Image
        {
            Source = bitMap
        };
        var footer = new Section(new BlockUIContainer(img2))
        {
            BreakPageBefore = false
        };

        return footer;
    }
    /// <summary>
    /// Header image from the Resources folder under BaseUri, wrapped in its own section.
    /// </summary>
    private static Section Header()
    {
        var bitMap = LoadImage(new Uri(GTAbstractGlobals.BaseUri, @"Resources\GalroraHeader.png"));

        var img = new Image
        {
            Source = bitMap
        };
        var header = new Section(new BlockUIContainer(img));

        return header;
    }
    /// <summary>
    /// Same loader as in GTPrjInfoPageInfo: OnLoad reads the whole file during EndInit, and Freeze
    /// makes the bitmap read-only and usable from other threads.
    /// </summary>
    private static BitmapImage LoadImage(Uri uri)
    {
        var img = new BitmapImage();
        img.BeginInit();
        img.UriSource = uri;
        img.CacheOption = BitmapCacheOption.OnLoad;
        img.EndInit();
        img.Freeze();
        return img;
    }
}
