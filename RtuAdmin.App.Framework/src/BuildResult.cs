namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// Whether an RTU's configuration was built, and where the built file is.
    /// </summary>
    public class BuildResult
    {
        public bool BuiltOk { get; set; }

        public string ConfigFilePathOrNull { get; set; }
    }
}
