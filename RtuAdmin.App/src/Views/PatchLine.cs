namespace RtuAdmin.App.Views
{
    /// <summary>
    /// One line of the patch list an RTU reports, shown in the status dialog's patch grid.
    /// </summary>
    public class PatchLine
    {
        public PatchLine(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
