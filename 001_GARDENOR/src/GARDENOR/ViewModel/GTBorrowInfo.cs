/*
 * Reads the end dates of borrowed licenses from the borrowed license holder and formats them as
 * short date text for display. One date covers the gardenor features and the other covers the gt_,
 * gtu and gtfc features. Fetch rereads the holder first, so calling it again picks up any change.
 */
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using GARDENOR.Core;
using GARDENOR.Shared.Lics;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
    public class GTBorrowInfo : GTBindableBaseNoValidation
    {
        public string GtfcEndDate
        {
            get { return _gtfcEndDate; }
            set { SetProperty(ref _gtfcEndDate, value); }
        }

        public Visibility GtfcVisibility
        {
            get { return _gGtfcVisibility; }
            set { SetProperty(ref _gGtfcVisibility, value); }
        }

        public string GardenorEndDate
        {
            get { return _gardenorEndDate; }
            set { SetProperty(ref _gardenorEndDate, value); }
        }

        public GTBorrowInfo()
        {
            Fetch();
        }

        public void Fetch()
        {
            GTGlobals.BorrowedLicHolder.ReRead();

            // When units are in use, the end date is looked up over two features instead of one.
            var creoFeatures = !GTGlobals.UseUnits() ? new List<string> { "gardenor_creo" } : new List<string> { "gardenor_creo", "gardenor_adv_ext" };

            GardenorEndDate = GTGlobals.BorrowedLicHolder.GetBorrowEndDate(creoFeatures, GTLicType.Genius)?.Date.ToString("d") ?? "";
            var v1 = GTGlobals.BorrowedLicHolder.GetBorrowEndDate("gt_", GTLicType.Genius);
            GtfcEndDate = v1?.Date.ToString("d") ?? "";

            var v2 = GTGlobals.BorrowedLicHolder.GetBorrowEndDate("gtu", GTLicType.Genius);
            // A gtu or gtfc date replaces the text only when it is set and earlier than the gt_
            // date. With no gt_ date, the lifted comparison is false and the text stays empty.
            // Both are compared with the gt_ date, not with each other, so when both qualify the
            // gtfc date wins.
            GtfcEndDate = v2 != null && v2 < v1 ? v2.Value.Date.ToString("d") : GtfcEndDate;

            var v3 = GTGlobals.BorrowedLicHolder.GetBorrowEndDate("gtfc", GTLicType.Genius);
            GtfcEndDate = v3 != null && v3 < v1 ? v3.Value.Date.ToString("d") : GtfcEndDate;

            GtfcVisibility = GtfcEndDate == null ? Visibility.Collapsed : Visibility.Visible;
        }

        private Visibility _gGtfcVisibility;
        private string _gtfcEndDate;
        private string _gardenorEndDate;
    }
}
