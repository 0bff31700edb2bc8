namespace RtuAdmin.App.Downloading
{
    /// <summary>
    /// The brand whose settings folder holds the files a download keeps between runs.
    /// </summary>
    public class BrandName
    {
        private readonly string _name;

        public BrandName(string name)
        {
            _name = name;
        }

        public static explicit operator string(BrandName brandName)
        {
            return brandName._name;
        }
    }
}
