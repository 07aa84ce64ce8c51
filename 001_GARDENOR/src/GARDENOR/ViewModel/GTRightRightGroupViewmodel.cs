/*
 * Mirrors the fourteen rights of one right group as bool properties and writes each change
 * straight back to the database. Fetch loads a group: it records the group id, turns every flag
 * off, sets the flags found in the database, and only then sets _init. ChangeSetting maps a
 * property name to its numeric right id, 0 to 13, and stores the value as "1" or "0", the same
 * text Fetch reads. While _init is false, it writes nothing.
 */
using GalaSoft.MvvmLight;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
	public class GTRightRightGroupViewModel : GTBindableBase
	{
		#region Properties

		private bool _canBorrowLicenses;
		private bool _canDisableConfigs;
		private bool _canDisableUserConfigs;
		private bool _canSeeAnalyze;
		private bool _canSeeAutoProjects;
		private bool _canSeeConfigs;
		private bool _canSeeCustomizationUi;
		private bool _canSeeLicenses;
		private bool _canSeeProjectInformation;
		private bool _canSeeProjectInformationTab;
		private bool _canWorkOnServerRight;
		/// <summary>
		/// This is the group whose rights are read and written. Only Fetch sets it, so it is 0
		/// until the first Fetch.
		/// </summary>
		private long _groupId;
		private bool _gtfcAdminRight;
		/// <summary>
		/// False until the first Fetch finishes, and false again during every Fetch. ChangeSetting
		/// does nothing while it is false, so loaded values are not written back.
		/// </summary>
		private bool _init;
		private bool _pauseSyncRight;
		private bool _projectConfigRight;

		/// <summary>
		/// Each property below is set through SetProperty. Its database right id is fixed by the
		/// switches in ChangeSetting and Fetch, and the two switches must stay in step.
		/// </summary>
		public bool CanBorrowLicenses
		{
			get => _canBorrowLicenses;
			set => SetProperty(ref _canBorrowLicenses, value, nameof(CanBorrowLicenses));
		}

		public bool CanDisableConfigs
		{
			get => _canDisableConfigs;
			set => SetProperty(ref _canDisableConfigs, value, nameof(CanDisableConfigs));
		}

		public bool CanDisableUserConfigs
		{
			get => _canDisableUserConfigs;
			set => SetProperty(ref _canDisableUserConfigs, value, nameof(CanDisableUserConfigs));
		}

		public bool CanSeeAnalyze
		{
			get => _canSeeAnalyze;
			set => SetProperty(ref _canSeeAnalyze, value, nameof(CanSeeAnalyze));
		}

		public bool CanSeeAutoProjects
		{
			get => _canSeeAutoProjects;
			set => SetProperty(ref _canSeeAutoProjects, value, nameof(CanSeeAutoProjects));
		}

		public bool CanSeeConfigs
		{
			get => _canSeeConfigs;
			set => SetProperty(ref _canSeeConfigs, value, nameof(CanSeeConfigs));
		}

		public bool CanSeeCustomizationUi
		{
			get => _canSeeCustomizationUi;
			set => SetProperty(ref _canSeeCustomizationUi, value, nameof(CanSeeCustomizationUi));
		}

		public bool CanSeeLicenses
		{
			get => _canSeeLicenses;
			set => SetProperty(ref _canSeeLicenses, value, nameof(CanSeeLicenses));
		}

		public bool CanSeeProjectInformation
		{
			get => _canSeeProjectInformation;
			set => SetProperty(ref _canSeeProjectInformation, value, nameof(CanSeeProjectInformation));
		}

		public bool CanSeeProjectInformationTab
		{
			get => _canSeeProjectInformationTab;
			set => SetProperty(ref _canSeeProjectInformationTab, value, nameof(CanSeeProjectInformationTab));
		}

		public bool CanWorkOnServerRight
		{
			get => _canWorkOnServerRight;
			set => SetProperty(ref _canWorkOnServerRight, value, nameof(CanWorkOnServerRight));
		}
		public override string Error { get; }

		public bool GtfcAdminRight
		{
			get => _gtfcAdminRight;
			set => SetProperty(ref _gtfcAdminRight, value, nameof(GtfcAdminRight));
		}

		/// <summary>
		/// Reports no validation error for any property name.
		/// </summary>
		public override string this[string columnName] => string.Empty;

		public bool PauseSyncRight
		{
			get => _pauseSyncRight;
			set => SetProperty(ref _pauseSyncRight, value, nameof(PauseSyncRight));
		}

		public bool ProjectConfigRight
		{
			get => _projectConfigRight;
			set => SetProperty(ref _projectConfigRight, value, nameof(ProjectConfigRight));
		}

		#endregion

		public GTRightRightGroupViewModel()
		{
		}

		/// <summary>
		/// Takes the name of a property. Each case writes that property's current value under its
		/// right id for _groupId, and a name not in the switch is ignored.
		/// </summary>
		protected override void ChangeSetting<O>(string propertyName, O oldValue)
		{
			// Prevents writing while Fetch assigns values, and before any group has been fetched.
			if (!_init)
			{
				return;
			}
			switch (propertyName)
			{
				case nameof(ProjectConfigRight):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 0, BoolToString(ProjectConfigRight));
					break;
				case nameof(PauseSyncRight):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 1, BoolToString(PauseSyncRight));
					break;
				case nameof(GtfcAdminRight):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 2, BoolToString(GtfcAdminRight));
					break;
				case nameof(CanWorkOnServerRight):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 3, BoolToString(CanWorkOnServerRight));
					break;
				case nameof(CanBorrowLicenses):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 4, BoolToString(CanBorrowLicenses));
					break;
				case nameof(CanSeeConfigs):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 5, BoolToString(CanSeeConfigs));
					break;
				// Disabling configs also rewrites right 7 with the current CanDisableUserConfigs
				// value. For example, setting CanDisableConfigs to true while
				// CanDisableUserConfigs is false writes "1" for 6 and "0" for 7.
				case nameof(CanDisableConfigs):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 6, BoolToString(CanDisableConfigs));
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 7, BoolToString(CanDisableUserConfigs));
					break;
				case nameof(CanDisableUserConfigs):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 7, BoolToString(CanDisableUserConfigs));
					break;
				case nameof(CanSeeLicenses):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 8, BoolToString(CanSeeLicenses));
					break;
				case nameof(CanSeeAutoProjects):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 9, BoolToString(CanSeeAutoProjects));
					break;
				case nameof(CanSeeAnalyze):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 10, BoolToString(CanSeeAnalyze));
					break;
				case nameof(CanSeeCustomizationUi):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 11, BoolToString(CanSeeCustomizationUi));
					break;
				case nameof(CanSeeProjectInformation):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 12, BoolToString(CanSeeProjectInformation));
					break;
				case nameof(CanSeeProjectInformationTab):
					GTDataBase.GetInstance().ModifyGroupRightRight(_groupId, 13, BoolToString(CanSeeProjectInformationTab));
					break;
			}
		}

		/// <summary>
		/// Loads the rights of groupId. Call it before editing, because edits made before the first
		/// call are not stored.
		/// </summary>
		public void Fetch(long groupId)
		{
			_init = false;
			_groupId = groupId;

			var rights = GTDataBase.GetInstance().GetRightGroupRights(groupId);

			// Resets every flag first, because the database may hold no row for a right; a missing
			// row therefore reads as false.
			ProjectConfigRight = false;
			PauseSyncRight = false;
			GtfcAdminRight = false;
			CanWorkOnServerRight = false;
			CanBorrowLicenses = false;
			CanSeeConfigs = false;
			CanDisableConfigs = false;
			CanDisableUserConfigs = false;
			CanSeeLicenses = false;
			CanSeeAutoProjects = false;
			CanSeeAnalyze = false;
			CanSeeCustomizationUi = false;
			CanSeeProjectInformation = false;
			CanSeeProjectInformationTab = false;

			// Only the text "1" turns a right on; any other text, such as "0" or "", turns it off.
			// Ids outside 0 to 13 are skipped, and if an id appears twice the later row wins.
			foreach (var gtRightRightGroupAssociationDto in rights)
			{
				switch ((long)gtRightRightGroupAssociationDto.IntRightId)
				{
					case 0:
						ProjectConfigRight = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 1:
						PauseSyncRight = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 2:
						GtfcAdminRight = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 3:
						CanWorkOnServerRight = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 4:
						CanBorrowLicenses = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 5:
						CanSeeConfigs = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 6:
						CanDisableConfigs = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 7:
						CanDisableUserConfigs = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 8:
						CanSeeLicenses = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 9:
						CanSeeAutoProjects = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 10:
						CanSeeAnalyze = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 11:
						CanSeeCustomizationUi = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 12:
						CanSeeProjectInformation = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
					case 13:
						CanSeeProjectInformationTab = gtRightRightGroupAssociationDto.TxtValue == "1";
						break;
				}
			}
			// Set last, so every assignment above happened with writing disabled.
			_init = true;
		}

		/// <summary>
		/// Inverse of the "1" test in Fetch: true becomes "1" and false becomes "0".
		/// </summary>
		private static string BoolToString(bool b) => b ? "1" : "0";
	}
}
