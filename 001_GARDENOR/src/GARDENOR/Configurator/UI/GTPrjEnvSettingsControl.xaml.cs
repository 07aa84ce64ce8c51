/*
 * Code-behind for editing a project's additional environment settings through a
 * GTPrjEnvSettingsViewModel held in DataContext. The project id passed to the constructor is kept
 * and handed to the view model's FetchData, both at once and on every database-loaded message.
 * Save and delete buttons pass a setting id on to the view model.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using Shared.Extensions;
using Shared.Messages;

namespace GARDENOR.Configurator.UI
{
    /// <summary>
    /// Interaction logic for GTPrjEnvSettingsControl.xaml
    /// </summary>
    public partial class GTPrjEnvSettingsControl : UserControl
    {
        private readonly long _id;

        /// <inheritdoc />
        public GTPrjEnvSettingsControl(long id)
        {
            InitializeComponent();
            _id = id;
            FetchData();
            Messenger.Default.Register<GTDatabaseLoaded>(this, FetchData);
        }

        private void Delete(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the setting id. A missing Tag or "0" is ignored, and for
            // example a Tag of 12 calls OnDelete(12). int.Parse throws on non-numeric text.
            if (sender is Button b &&b.Tag is not null && b.Tag.ToString() != "0")
                (DataContext as GTPrjEnvSettingsViewModel)?.OnDelete(int.Parse(b.Tag.ToString()));
        }

        private void FetchData(GTDatabaseLoaded? obj = null)
        {
            // CheckBeginInvokeOnUI runs the fetch at once when already on the UI thread and
            // otherwise queues it there. This covers messages that arrive from another thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                (DataContext as GTPrjEnvSettingsViewModel)?.FetchData(_id);
            });
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            // Acts only when the clicked control's DataContext is a GTTblProjectEnvAddDto. When
            // IsEmpty reports TxtParam as empty, nothing is saved.
            if (sender is not Control { DataContext: GTTblProjectEnvAddDto dto }) return;
            if (dto.TxtParam!.IsEmpty()) return;
            (DataContext as GTPrjEnvSettingsViewModel)?.OnSave(dto.IntProjectEnvAddId);
        }
    }
}
