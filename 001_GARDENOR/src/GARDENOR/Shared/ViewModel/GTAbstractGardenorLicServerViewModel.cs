/*
 * Base view model that saves a license-server record whenever any property changes after IsInit is
 * true: Save writes TblLicServer through GTDataBase and replaces the field with the returned
 * record. Derived classes load TblLicServer before setting IsInit, since changes raised earlier
 * are not saved.
 */
using System.ComponentModel;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Quartz;
using Shared.ViewModel;

namespace GARDENOR.Shared.ViewModel
{
  public abstract class GTAbstractGardenorLicServerViewModel : GTBindableBase
	{
		#region Private Members
		private string _title;
		protected bool IsInit;
    protected GARDENORLicServerDto TblLicServer;
		#endregion
		#region Public Properties
		public string Title
		{
			get => _title;
			set => SetProperty(ref _title, value);
		}

		#endregion
		
		protected GTAbstractGardenorLicServerViewModel()
		{
			PropertyChanged += Save;
		}

		private void Save(object sender, PropertyChangedEventArgs e)
		{
			if (!IsInit)
        return;
		  TblLicServer = GTDataBase.GetInstance().SaveGardenorLicServer(TblLicServer);
    }

    ~GTAbstractGardenorLicServerViewModel()
		{
			try
			{
				// Removing the handler is posted to the UI dispatcher, and any failure is ignored
				// so the finalizer never throws.
				DispatcherHelper.CheckBeginInvokeOnUI(() => PropertyChanged -= Save);
			}
			catch
			{
				// ignored
			}
		}
  }
}
