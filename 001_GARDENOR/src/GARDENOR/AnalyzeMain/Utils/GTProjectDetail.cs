namespace GARDENOR.AnalyzeMain.Utils
{
    /// <summary>
    /// One file row of the project information page: its full path and the group it is listed
    /// under. Values are fixed at construction.
    /// </summary>
    public class GTProjectDetail
    {
        public string Name { get; }

        public string Type { get; }

        public GTProjectDetail(string name, string type)
        {
            Name = name;
            Type = type;
        }
    }

    /// <summary>
    /// A config file row; Used is false when the file is disabled and therefore not appended.
    /// </summary>
    public class GTConfgProDetail : GTProjectDetail
    {
        public bool Used { get; }

        public GTConfgProDetail(string name, string type, bool used) : base(name, type)
        {
            Used = used;
        }
    }
}
