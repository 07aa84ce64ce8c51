/*
 * Appends the project-details section of a project report to a FlowDocument. It adds a heading,
 * then a bordered table with the project image, name, description, release and borrow end date. A
 * two-column table of label and value rows follows, covering the starter executable, current user,
 * machine, groups, units, project collection and project folder. Labels come from GTLangUtil
 * translations, and user and group data come from GTDataBase lookups for the current Windows user
 * and machine. Missing values show as empty strings.
 */
using GARDENOR;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Dict;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DApp.Creo.UI;
using Shared;
using Shared.i18n;
using Shared.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CreoApp.DApp.Creo.UI.Info;

public static class GTPrjInfoPageInfo
{
    public static void Create(GTCreoInfoViewModel model, GTCreoProject prj, FlowDocument doc, bool hasNavigation = true)
    {
        // The anchor "a_1" is the one the table-of-contents entry for project details points to.
        doc.Blocks.Add(GTFlowDocumentHelper.H2(GTLangUtil.GetTranslation("Creo_Info_General_Project_Details"), "a_1", true));
        var table = new Table()
        {
            BorderThickness = new Thickness(0, 1, 0, 1),
            BorderBrush = (Brush)Application.Current.FindResource("MahApps.Brushes.Gray.MouseOver")!,
            CellSpacing = 0
        };

        // The first column is a fixed 45 pixels to fit the 45 by 45 image; the two star columns
        // split the remaining width equally.
        table.Columns.Add(new TableColumn() { Width = new GridLength(45, GridUnitType.Pixel) });
        table.Columns.Add(new TableColumn() { Width = new GridLength(45, GridUnitType.Star) });
        table.Columns.Add(new TableColumn() { Width = new GridLength(45, GridUnitType.Star) });

        // A relative prj.Img is resolved against BaseUri, while an absolute one replaces it, as
        // the Uri constructor does.
        var bitMap = LoadImage(new Uri(GTAbstractGlobals.BaseUri, prj.Img));

        var img = new Image
        {
            Width = 45,
            Height = 45,
            Source = bitMap
        };
        // The image spans both rows, so the second row's two cells land in the second and third
        // columns, under name and release.
        var liCell0 = new TableCell(new BlockUIContainer(img))
        {
            RowSpan = 2
        };
        var liCell1 = GTFlowDocumentHelper.TableCell(prj.DisplayName);
        var liCell2 = GTFlowDocumentHelper.TableCell(prj.Description);
        var liCell3 = GTFlowDocumentHelper.TableCell(prj.Release, TextAlignment.Right);
        var liCell4 = GTFlowDocumentHelper.TableCell(prj.BorrowEndDate, TextAlignment.Right);
        table.RowGroups.Add(new TableRowGroup());
        // The first row holds the image, the display name and the right-aligned release.
        table.RowGroups[0].Rows.Add(new TableRow()
        {
            Cells = { liCell0, liCell1, liCell3 }
        });
        table.RowGroups[0].Rows.Add(new TableRow()
        {
            Cells = { liCell2, liCell4 }
        });
        var section = new Section(table);
        doc.Blocks.Add(section);
        // Default GridLength values are passed for both columns, leaving their sizing to
        // GTFlowDocumentHelper.
        var ciTable = GTFlowDocumentHelper.TableTwoColumns(default, default);
        // Each lookup may return null; the rows below use ?. and ?? so a user or group missing
        // from the database shows as an empty cell.
        var user = GTDataBase.GetInstance().GetUserByName(Environment.UserName);
        var userGroup = GTDataBase.GetInstance().GetUserGroupForCurrentUser();
        var computerGroup = GTDataBase.GetInstance().GetComputerGroupForCurrentMachine();
        var ciRowGroup = new TableRowGroup();
        // Start Application
        ciRowGroup.Rows.Add(new TableRow()
        {
            Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Info_Starter_App_Dir"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(GTAppUtil.GetExecutable()) }
        });

        //user
        ciRowGroup.Rows.Add(new TableRow()
        {
            Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Popup_SelectUsers_Name"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(Environment.UserName) }
        });
        ciRowGroup.Rows.Add(new TableRow()
        {
            Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Popup_SelectUsers_Email"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(user?.TxtEmail ?? String.Empty) }
        });
        ciRowGroup.Rows.Add(new TableRow()
        {
            Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Info_User_Comment"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(user?.TxtComment ?? String.Empty) }
        });

        ciRowGroup.Rows.Add(new TableRow()
        {
            Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("AllComputer_Name"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(Environment.MachineName) }
        });
        ciRowGroup.Rows.Add(new TableRow()
        {
            Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Tooltip_Creo_UserGroup"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(userGroup?.TxtUserGroupName ?? String.Empty) }
        });
        ciRowGroup.Rows.Add(new TableRow()
        {
            Cells = { GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Tooltip_Creo_ComputerGroup"), TextAlignment.Left, FontWeights.Bold), GTFlowDocumentHelper.TableCell(computerGroup?.TxtComputerGroupName ?? string.Empty) }
        });

        // List CurrentUnit
        foreach (var unit in GTAbstractGlobals.CurrentUnits)
        {
            ciRowGroup.Rows.Add(new TableRow()
            {
                Cells =
                {
                    GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Info_Current_Unit"), TextAlignment.Left, FontWeights.Bold),
                    GTFlowDocumentHelper.TableCell(unit?.Unit?.TxtUnitName ?? String.Empty)
                }
            });
            ciRowGroup.Rows.Add(new TableRow()
            {
                Cells =
                {
                    GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Unit_Directory"), TextAlignment.Left, FontWeights.Bold),
                    GTFlowDocumentHelper.TableCell(unit?.Unit?.TxtConfigPath ?? String.Empty)
                }
            });
        }

        // List CurrentProjectCollection
        ciRowGroup.Rows.Add(new TableRow()
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Info_Current_Project_Collection"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(GTGlobals.CurrentProjectCollection??String.Empty)
            }
        });

        // ProjectFolder
        ciRowGroup.Rows.Add(new TableRow()
        {
            Cells =
            {
                GTFlowDocumentHelper.TableCell(GTLangUtil.GetTranslation("Creo_Information_ProjectFolder"), TextAlignment.Left, FontWeights.Bold),
                GTFlowDocumentHelper.TableCell(model.ProjectDir)
            }
        });
        ciTable.RowGroups.Add(ciRowGroup);
        doc.Blocks.Add(ciTable);
    }
    /// <summary>
    /// OnLoad caching reads the whole image during EndInit so the file is not kept open, and Freeze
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
