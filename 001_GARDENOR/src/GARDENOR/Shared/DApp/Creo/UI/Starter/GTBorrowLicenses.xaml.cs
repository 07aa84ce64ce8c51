/*
 * Flyout for borrowing licenses for a number of days. The constructor sets the day spinner's
 * limits from the project settings. The Borrow handler sends a borrow message and sets the borrow
 * environment variables, and only then starts the app in borrow mode. Each step resolves the
 * project through its weak reference and does nothing once the project is gone.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Core.DApp.Creo;
using Shared.Messages;
using Shared.Starter.License;

namespace GARDENOR.Shared.DApp.Creo.UI.Starter
{
	public partial class GTBorrowLicenses
	{
		private readonly GTCreoInfoViewModel _model;
		public GTBorrowLicenses(GTCreoInfoViewModel model)
		{
			InitializeComponent();
			_model = model;
			// Prj is held weakly, so the project may already have been collected. In that case the
			// spinner keeps its XAML defaults and the date texts stay unset.
			_model.Prj.TryGetTarget(out var prj);
			if (prj == null) return;

			// A limit or default is applied only when it is set and positive, so null or 0 leaves
			// the XAML value in place.
			if (prj.Prj.MaxLicBorrowDuration != null && prj.Prj.MaxLicBorrowDuration > 0)
				Days.Maximum = prj.Prj.MaxLicBorrowDuration.Value;

			if (prj.Prj.DefaultLicBorrowDuration != null && prj.Prj.DefaultLicBorrowDuration > 0)
				Days.Value = prj.Prj.DefaultLicBorrowDuration.Value;
			StartDate.Text = DateTime.Now.ToString("D");
			EndDate.Text = DateTime.Now.AddDays(Days.Value.GetValueOrDefault()).ToString("D");

		}

		private void Borrow(object sender, RoutedEventArgs e)
		{
			// The order matters: the GTFC and MPU variables must already be in AdditionalEnv when
			// DoBorrowCreo calls Start. Closing comes last, after the start request.
			DoBorrowGardenor();
			DoBorrowGtfc();
			DoBorrowMpu();
			// The double value is turned into text with the current culture. A null value becomes
			// empty text.
			DoBorrowCreo(Days.Value.ToString());
			DoClose();
		}
		
		private void Close(object sender, RoutedEventArgs e)
		{
			Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top,false));
		}

		private void DoBorrowCreo(string days)
		{
			_model.Prj.TryGetTarget(out var prj);
			if (prj == null) return;
			// Sets the borrow environment and the Borrow flag, then starts the project with a
			// fresh GTStarterAppLicenseContext.
			prj.App.AdditionalEnv["LM_BORROW_DURATION"] = days;
			prj.App.AdditionalEnv["PRO_ALLOW_EARLY_RETURN"] = "true";
			prj.App.Borrow = true;
			prj.Start(new GTStarterAppLicenseContext());
		}

		private void DoBorrowGtfc()
		{
			_model.Prj.TryGetTarget(out var prj);
			if (prj == null) return;
			// Sends the end date, not a count of days, in day-month-year form. Using the invariant
			// culture keeps the month abbreviation in English whatever the user's locale is.
			prj.App.AdditionalEnv["GTFC_BORROW"] = DateTime.Now.AddDays(Days.Value.GetValueOrDefault()).ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
		}

		private void DoBorrowGardenor()
		{
			_model.Prj.TryGetTarget(out var prj);
			if (prj == null) return;
			// Announces the borrow as a GTBorrowLicenseMessage that carries the day count and the
			// project's license context. A null spinner value sends 0 days.
			Messenger.Default.Send(new GTBorrowLicenseMessage(Days.Value.GetValueOrDefault(), prj.LicenseContext));
		}

		private void DoBorrowMpu()
		{
			_model.Prj.TryGetTarget(out var prj);
			if (prj == null) return;
			prj.App.AdditionalEnv["MPU_BORROW"] = DateTime.Now.AddDays(Days.Value.GetValueOrDefault()).ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
		}

		private static void DoClose()
		{
			// Sends the same top-position GTShowFlyout message with false as the Close button
			// does.
			Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false));
		}

		/// <summary>
		/// Keeps the end date in step with the spinner. A null value counts as 0 days, so the end
		/// date shows today.
		/// </summary>
		private void SetEndDate(object sender, RoutedPropertyChangedEventArgs<double?> e)
		{
			EndDate.Text = DateTime.Now.AddDays(Days.Value.GetValueOrDefault()).ToString("D");
		}
	}
}
