/*
 * Shows network configuration for one id, using the GTUserNetworkViewModel or GTNetworkViewModel
 * instance from SimpleIoc as DataContext depending on isUserLw. It loads that view model's data at
 * construction and again on every GTDatabaseLoaded message, always queued through the UI
 * dispatcher.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.ViewModel;
using Shared.DB.Enums;
using Shared.Messages;

namespace GARDENOR.Configurator.UI
{
    /// <summary>
    /// Logique d'interaction pour GTNetworkControl.xaml
    /// </summary>
    public partial class GTNetworkControl
    {
        #region Fields

        private readonly long _id;
        private readonly bool _isUserLw;
        private readonly GTAccessGroupType _type;

        #endregion

        #region Methods

        public GTNetworkControl(long id, bool isUserLw, GTAccessGroupType type)
        {
            InitializeComponent();

            // FetchData checks this same flag to cast DataContext back to the matching view model
            // type.
            if (isUserLw)
            {
                DataContext = SimpleIoc.Default.GetInstance<GTUserNetworkViewModel>();
            }
            else
            {
                DataContext = SimpleIoc.Default.GetInstance<GTNetworkViewModel>();
            }

            _id = id;
            _isUserLw = isUserLw;
            _type = type;

            // Registering before the first load means a later database reload also refreshes this
            // view.
            Messenger.Default.Register<GTDatabaseLoaded>(this, FetchData);

            FetchData();

            // Points the help browser at the network configuration page.
            Messenger.Default.Send(new GTHelpBrowseMessage("config_net.html"));
        }

        private void FetchData(GTDatabaseLoaded obj = null)
        {
            // The message argument is ignored, so every reload passes the id, flag and type stored
            // at construction.
            if (_isUserLw)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    (DataContext as GTUserNetworkViewModel)?.FetchData(_id, _isUserLw, _type);
                });
            }
            else
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    (DataContext as GTNetworkViewModel)?.FetchData(_id, _isUserLw, _type);
                });
            }
        }

        #endregion
    }
}
