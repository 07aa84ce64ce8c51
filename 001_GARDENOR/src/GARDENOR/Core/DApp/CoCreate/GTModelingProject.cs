/*
 * Builds the automatically generated project entry for one detected modeling application release.
 * The constructor sets the inherited state step by step. It queues the admin control onto the UI
 * thread and replaces Prj with a DTO holding a new id. It records validation success in IsValid,
 * then sets name, description, model and release before CreateViewModel. The overrides return
 * fixed flags or values derived from the app definition, and RefreshCustomGroups rebuilds the
 * group position map from database rows matching Id and ProjectType.
 */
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
	internal sealed class GTModelingProject : GTAbstractProject<GTModelingApp, GTCreoProjectDto, GTTblSystemEnvDto, GTModelingViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
	{
		/// <summary>
		/// Assigned through the UI dispatcher in the constructor; if construction happens off the
		/// UI thread, ConfigArea returns null until that queued call runs.
		/// </summary>
		private GTGenericAdminControl _adminCui;
		private string _release;

		public override string BorrowEndDate { get; set; }
		public override UIElement ConfigArea => _adminCui;

		public override UIElement CustomizationUi { get; set; }

		/// <summary>
		/// Reads and writes Name directly, so the two never differ.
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
		/// Passed with Id to the database query in RefreshCustomGroups.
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

		public GTModelingProject(GTModelingApp app, GTCreoProjectDto p, GTTblSystemEnvDto sysEnv, GTUnlicensedAutoProjectContext licAutoProjectContext) : base(app, p, sysEnv, licAutoProjectContext)
		{
			DispatcherHelper.CheckBeginInvokeOnUI(() => _adminCui = new GTGenericAdminControl());

			Img = "/GARDENOR;component/Resources/SolidDesigner.png";

			// Ignores the incoming p: the stored DTO holds only the id from GTAutoProjectIds, and
			// Id mirrors it.
			Prj = new GTCreoProjectDto()
			{
				IntProjectId = GTAutoProjectIds.GetInstance().GetId()
			};

			Id = Prj.IntProjectId;

			// A GTValidationException marks the project invalid instead of failing construction;
			// other exception types still propagate.
			try
			{
				app.OnValidate(this);
				IsValid = true;
			}
			catch (GTValidationException)
			{
				IsValid = false;
			}

			// Uses App, which the base constructor is expected to have set from app.
			Name = "Creo Elements/Direct Modeling " + App.GetAppDefinition().GetRelease();

			Description = GTLangUtil.GetTranslation("AUTO_PROJECT");

			Model = new GTModelingViewModel(app, sysEnv.UserConfigDir);

			Release = app.GetRelease();

			// Called after Model and Release are in place.
			CreateViewModel(app);
		}

		public override GTProjectGrouping GetDefaultGrouping()
		{
			return GTProjectGrouping.DirectModeling;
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
			return new GTModelingInformation(Model);
		}

		public override long GetKey()
		{
			// Projects whose definitions report the same comparable version get the same key.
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
			// Uses a fresh app over a fixed definition and the global user config dir, independent
			// of this project's app.
			return new GTModelingViewModel(new GTModelingApp(new GTModeling17Definition()), GTGlobals.SystemEnv.UserConfigDir);
		}

		public override void RefreshCustomGroups()
		{
			// Empties the map first so each refresh reflects only the current database rows, one
			// CpgId to Pos entry each.
			GroupPosHolder.Clear();

			List<global::Shared.DB.Model.GTTblCustomProjectGroupAssociationDto> l = GTDataBase.GetInstance().GetGroupsForGrouping(Id, ProjectType);
			foreach (global::Shared.DB.Model.GTTblCustomProjectGroupAssociationDto dto in l)
			{
				GroupPosHolder.Add(dto.CpgId, dto.Pos);
			}
		}
	}
}
