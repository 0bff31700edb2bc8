namespace RtuAdmin.App.Views
{
    /// <summary>
    /// Configuration of an MX card: its S_OutputMode setting, one character per digital output.
    /// </summary>
    public class MXConfigData : ModConfigData
    {
        public MXConfigData(string outputMode)
        {
            doOutputMode = outputMode;
        }

        public readonly string doOutputMode;
    }
}
