/*
 * Builds the details panel for one configuration group and picks user or computer wording and grid
 * from its ConfigType. The group is read again from the database by Id and turned into a simple
 * group. That simple group is both the header's data context and the grid's input.
 */
using System.Windows.Controls;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.i18n;
using Shared.ViewModel;

namespace GARDENOR.Configurator.UI.Controls
{
    /// <summary>
    /// Interaction logic for GTConfigGroupDetailsControl.xaml
    /// </summary>
    public partial class GTConfigGroupDetailsControl
    {
        public GTConfigGroupDetailsControl(IGTConfigGroup configGroup)
        {
            InitializeComponent();
            // Any other ConfigType leaves the header, the label, the data context and the grid
            // content as the XAML sets them.
            if (configGroup.ConfigType == GTConfigType.User)
            {
                GroupNameContent.Header = GTLangUtil.GetTranslation("Group_Header_Usergroup");
                GroupGroupName.Content = GTLangUtil.GetTranslation("User_Groups_Name");
                // The same simple-group object feeds both the name header and the member grid.
                var tmp = GTDataBase.GetInstance().GetUserGroup(configGroup.Id).ToSimpleGroup();
                GroupNameContent.DataContext = tmp;
                Datagrid.Content = new GTUserGrid(tmp);
            }
            else if (configGroup.ConfigType == GTConfigType.Computer)
            {
                GroupNameContent.Header = GTLangUtil.GetTranslation("Group_Header_Computergroup");
                GroupGroupName.Content = GTLangUtil.GetTranslation("Computer_Groups_Name");
                var tmp = GTDataBase.GetInstance().GetComputerGroup(configGroup.Id).ToSimpleGroup();
                GroupNameContent.DataContext = tmp;
                Datagrid.Content = new GTComputerGrid(tmp);
            }
        }
    }
}
