namespace RtuAdmin.App.Migration.Migrators
{
    internal class Dnp3InsertRefDefTypeMigratorBase
    {
        protected string[] _values;

        public Dnp3InsertRefDefTypeMigratorBase(string[] values)
        {
            _values = values;
        }

        /// <summary>
        /// Joins the values with commas; a trailing empty field is lost, so ["1","2",""] becomes
        /// "1,2" rather than "1,2,".
        /// </summary>
        protected string RebuildParamString()
        {
            string str = "";

            foreach (var s in _values)
            {
                str += s + ",";
            }

            str = str.TrimEnd(new[] { ',' });

            return str;
        }
    }
}
