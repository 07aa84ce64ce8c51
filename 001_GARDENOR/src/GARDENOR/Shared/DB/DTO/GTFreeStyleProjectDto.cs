/*
 * Plain, non-notifying project configuration built from auto-properties, with a Clone that
 * satisfies the abstract contract of its base type.
 */
namespace GARDENOR.Shared.DB.DTO
{
    public class GTFreeStyleProjectDto : GTGenericProjectDto
    {
        public string CommandArgs { get; set; }
        public string Comment { get; set; }
        public string CustomImage { get; set; }
        public string DataDir { get; set; }
        public string DisplayName { get; set; }
        public string Executable { get; set; }
        public bool Hidden { get; set; }
        public long IntId { get; set; }
        public bool Locked { get; set; }
        public string ProjectDir { get; set; }
        public string ProjectName { get; set; }
        public int SortPos { get; set; }
        public bool UseProjectGroup { get; set; }
        public string WorkingDir { get; set; }

        /// <summary>
        /// The copy is shallow, but every property declared here is a value type or a string, so
        /// the clone shares no mutable state with the source.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
