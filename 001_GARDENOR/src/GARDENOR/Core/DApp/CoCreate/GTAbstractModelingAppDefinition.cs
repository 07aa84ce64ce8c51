/*
 * Sets up every modeling release definition: it builds a modeling strategy from the release
 * string, passes the ModelingSyncRunning state to the base, and fixes the display name, auto
 * project group and executable name; six settable text properties are added that the release
 * classes fold into equality.
 */
using Shared.AppStatus;
using GARDENOR.Shared.DApp.Generic;
using Shared.DB.DTO;

namespace GARDENOR.Core.DApp.CoCreate
{
	public abstract class GTAbstractModelingAppDefinition : GTGenericCoCreateAppDefinition<GTModelingStrategy>, IGTModelingDefinition, IGTCoCreateDefinition, global::Shared.DApp.Generic.IGTAppDefinition
	{
		private const string ExeName = "SolidDesigner.exe";

		public string ConfigLang { get; set; }

		public string Demomode { get; set; }

		public string Description { get; set; }

		public string InstallType { get; set; }

		public string LicServer { get; set; }

		public string PathName { get; set; }

		/// <summary>
		/// The base constructor runs first and hands the new strategy this definition, so during
		/// that hand-off Release, Name, AutoGroup and Exe are still unset; the body below fills
		/// them in.
		/// </summary>
		protected GTAbstractModelingAppDefinition(string release) : base(new GTModelingStrategy(release), GTAppStates.ModelingSyncRunning)
		{
			Release = release;
			AutoGroup = new global::Shared.DApp.Generic.GTProjectGroup("Creo Elements / Direct Modeling", 350, isAutoGroup: true, new GTGenericProjectCreator(), GTGroupType.Project);
			Name = "Creo Elements / Direct Modeling";
			SoftwareType = "";
			Exe = "SolidDesigner.exe";
		}
	}
}
