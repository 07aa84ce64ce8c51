/*
 * Grants a project group rights on a project; the status uses GTYesNo despite its Int prefix.
 */
using GARDENOR.Shared.DApp.Generic;
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblProjectRightsDto
    {
        public long? IntProjectGroupId { get; set; }
        public long? IntProjectId { get; set; }
        public long IntProjectRightsId { get; set; }
        public GTYesNo IntStatus { get; set; }
        /// <summary>
        /// The same enum type that GTProjectEnumHelper.GetProjectType reads attributes from.
        /// </summary>
        public GTProjectType ProjectType { get; set; }
    }
}
