/*
 * Base view model that saves a sync-server record and a system-environment record through
 * GTDataBase on every property change once IsInit is true, replacing each field with the record
 * the save returns. It also exposes the shared Quartz scheduler instance. Derived classes load
 * both records before setting IsInit.
 */
using System.ComponentModel;
using GalaSoft.MvvmLight.Threading;
using Shared.DB.DTO;
using Shared.ViewModel;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Quartz;
using Shared.Util;

namespace GARDENOR.Shared.ViewModel
{
  public abstract class GTAbstractSyncServerViewModel : GTBindableBase
	{
		#region Private Members
		private string _title;
		protected bool IsInit;
    protected GTSyncServerDto TblSyncServer;
    protected GTTblSystemEnvDto TblSystemEnv;
		#endregion
		#region Public Properties
		public string Title
		{
			get => _title;
			set => SetProperty(ref _title, value);
		}
    internal GTQuartzScheduler Scheduler { get; } = GTQuartzScheduler.GetInstance();

		#endregion
		
		protected GTAbstractSyncServerViewModel()
		{
			PropertyChanged += Save;
		}

		private void Save(object sender, PropertyChangedEventArgs e)
		{
			if (!IsInit)
        return;
		  // Both records are saved on every change, even when the changed property concerns only
		  // one of them.
		  TblSyncServer = GTDataBase.GetInstance().SaveSyncServer(TblSyncServer);
      TblSystemEnv = GTDataBase.GetInstance().SaveSystemEnv(TblSystemEnv);
    }

    ~GTAbstractSyncServerViewModel()
		{
			try
			{
				DispatcherHelper.CheckBeginInvokeOnUI(() => PropertyChanged -= Save);
			}
			catch
			{
				// ignored
			}
		}
  }
}
