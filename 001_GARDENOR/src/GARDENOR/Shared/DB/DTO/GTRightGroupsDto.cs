/*
 * Bindable right group row whose edits are written back to the database. When the base class
 * reports a change through ChangeSetting and IsShown is true, the group is saved with
 * ModifyRightGroup and a GTRefreshViewMessage is sent so views reload. The group's color is kept
 * as a hex string in TxtPathToImg; the color picker command sets it, and every assignment also
 * updates the custom background.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using Shared.Messages;
using GARDENOR.Shared.UI;
using Shared.ViewModel;

// ReSharper disable once CheckNamespace
namespace GARDENOR.Shared.DB.DTO
{
    public class GTRightGroupsDto : GTColoredBindableBase
    {
        private short? _blnLocked;
        private long _intRightGroupId;
        private SolidColorBrush _optimalForeGround;
        private string _txtComment;
        private string _txtPathToImg;
        private string _txtRightGroupName;

        public short? BlnLocked
        {
            get => _blnLocked;
            set => SetProperty(ref _blnLocked, value);
        }

        public override string Error { get; }

        public long IntRightGroupId
        {
            get => _intRightGroupId;
            set => SetProperty(ref _intRightGroupId, value);
        }

        /// <summary>
        /// Gates persistence in ChangeSetting: while false, property changes stay in memory only,
        /// so a row can be filled without database writes.
        /// </summary>
        public bool IsShown { get; set; }

        /// <summary>
        /// Reports no validation error for any column.
        /// </summary>
        public override string this[string columnName] => string.Empty;

        public SolidColorBrush OptimalForeGround
        {
            get => _optimalForeGround;
            set => SetProperty(ref _optimalForeGround, value);
        }

        /// <summary>
        /// Built on first access and cached in TxTBoxButtonCmdWithParameter, so every binding gets
        /// the same command. The command parameter is ignored.
        /// </summary>
        public ICommand TextBoxButtonCmdWithParameter =>
            TxTBoxButtonCmdWithParameter ?? (TxTBoxButtonCmdWithParameter = new GTSimpleCommand
            {
                CanExecuteDelegate = x => true, ExecuteDelegate = x => OpenColorPicker()
            });

        public ICommand TxTBoxButtonCmdWithParameter { get; set; }

        public string TxtComment
        {
            get => _txtComment;
            set => SetProperty(ref _txtComment, value);
        }

        public string TxtPathToImg
        {
            get => _txtPathToImg;
            set
            {
                SetProperty(ref _txtPathToImg, value);
                SetCustomBackground(_txtPathToImg);
            }
        }

        public string TxtRightGroupName
        {
            get => _txtRightGroupName;
            set => SetProperty(ref _txtRightGroupName, value);
        }

        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
            if (!IsShown) return;

            // Update DB.
            GTDataBase.GetInstance().ModifyRightGroup(this);
            Messenger.Default.Send(new GTRefreshViewMessage());
        }

        private void OpenColorPicker()
        {
            // Create and display the Color Dialog.
            var colorDialog = new System.Windows.Forms.ColorDialog();
            // A cancelled dialog leaves the current color unchanged.
            if (colorDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            // Assigning through the property, not the field, also reapplies the custom background.
            TxtPathToImg = GTColorUtil.ColorToHexConverter(colorDialog.Color);
        }
    }
}
