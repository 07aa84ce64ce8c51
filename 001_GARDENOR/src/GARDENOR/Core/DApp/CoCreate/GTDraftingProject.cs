/*
 * Builds the automatically generated project entry for one detected drafting application release.
 * The constructor fills the inherited project state in a fixed order. It queues the admin control
 * onto the UI thread and assigns a new project id. It then runs the app's validation to set
 * IsValid, and sets name, description, model and release before CreateViewModel. The overrides
 * return fixed flags or values derived from that state, and RefreshCustomGroups reloads group
 * positions from the database by Id and ProjectType.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.UI.Admin;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Enums;
using Shared.i18n;

namespace GARDENOR.Core.DApp.CoCreate
{
	internal sealed class GTDraftingProject : GTAbstractProject<GTDraftingApp, GTCreoProjectDto, GTTblSystemEnvDto, GTDraftingViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
	{
		/// <summary>
		/// Set only through the UI dispatcher in the constructor, so when the project is built off
		/// the UI thread ConfigArea can still return null until the queued assignment runs.
		/// </summary>
		private GTGenericAdminControl _adminCui;
		private string _release;

		public override string BorrowEndDate { get; set; }
		public override UIElement ConfigArea => _adminCui;

		public override UIElement CustomizationUi { get; set; }

		/// <summary>
		/// Alias for Name, so setting either one changes what both return.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				return Name;
			}

			set
			{
				Name = value;
			}
		}

		/// <summary>
		/// Fixed value that RefreshCustomGroups passes together with Id to select this project's
		/// group associations.
		/// </summary>
		public override int ProjectType => 2;

		public override string Release
		{
			get
			{
				return _release;
			}

			set
			{
				SetProperty(ref _release, value);
			}
		}

		public GTDraftingProject(GTDraftingApp app, GTCreoProjectDto p, GTTblSystemEnvDto sysEnv, GTUnlicensedAutoProjectContext licAutoProjectContext) : base(app, p, sysEnv, licAutoProjectContext)
		{
			DispatcherHelper.CheckBeginInvokeOnUI(() => _adminCui = new GTGenericAdminControl());

			Img = "/GARDENOR;component/Resources/me10.png";

			// The DTO passed in as p is not stored here; Prj is a new DTO carrying only an id from
			// GTAutoProjectIds, and Id copies that id.
			Prj = new GTCreoProjectDto()
			{
				IntProjectId = GTAutoProjectIds.GetInstance().GetId()
			};

			Id = Prj.IntProjectId;

			// Only GTValidationException is turned into IsValid = false; any other exception from
			// OnValidate leaves the constructor.
			try
			{
				app.OnValidate(this);
				IsValid = true;
			}
			catch (GTValidationException)
			{
				IsValid = false;
			}

			// App is read here rather than app, so it relies on the base constructor having stored
			// the app.
			Name = "Creo Elements/Direct Drafting " + App.GetAppDefinition().GetRelease();

			Description = GTLangUtil.GetTranslation("AUTO_PROJECT");

			Model = new GTDraftingViewModel(app, sysEnv.UserConfigDir);

			Release = app.GetRelease();

			// Runs last, after Model and Release have been assigned.
			CreateViewModel(app);
		}

		public void Dispose()
		{
			base.Dispose();

			ReleaseUnmanagedResources();

			// Stops the runtime from calling a finalizer for this object after the explicit
			// cleanup above.
			GC.SuppressFinalize(this);
		}

		public override GTProjectGrouping GetDefaultGrouping()
		{
			return GTProjectGrouping.DirectDrafting;
		}

		public override string GetDescription()
		{
			return GTLangUtil.GetTranslation("AUTO_PROJECT");
		}

		public override bool GetHidden()
		{
			return false;
		}

		public override UIElement GetInformationUi()
		{
			return new GTDraftingInformation(Model);
		}

		public override long GetKey()
		{
			// The key is the definition's comparable version number, so two drafting projects
			// share a key when their definitions report the same version.
			return App.GetAppDefinition().GetComparableVersion();
		}

		public override bool GetLocked()
		{
			return false;
		}

		public override string GetName()
		{
			return Name;
		}

		public override IGTIsSortable GetNewSortableViewModel()
		{
			// Built from a new app around a fixed definition and the global user config dir, not
			// from this project's app or settings.
			return new GTDraftingViewModel(new GTDraftingApp(new GTDrafting17Definition()), GTGlobals.SystemEnv.UserConfigDir);
		}

		public override void RefreshCustomGroups()
		{
			// Clearing first keeps positions from an earlier load from surviving when the database
			// no longer lists them.
			GroupPosHolder.Clear();

			List<global::Shared.DB.Model.GTTblCustomProjectGroupAssociationDto> l = GTDataBase.GetInstance().GetGroupsForGrouping(Id, ProjectType);
			foreach (global::Shared.DB.Model.GTTblCustomProjectGroupAssociationDto dto in l)
			{
				GroupPosHolder.Add(dto.CpgId, dto.Pos);
			}
		}
	}
}
