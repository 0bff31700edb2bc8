/*
 * Splits a comma-separated DNP3 binary output parameter string and reads fields by fixed position:
 * field 3 for the format, field 4 as control action flags and field 5 as an integer. Each property
 * parses when it is read, so a short or non-numeric string fails at that point rather than in the
 * constructor.
 */
namespace RtuAdmin.App.Migration
{
    public class Dnp3BoParameters
    {
        private const int StandardScoFieldIndex = 3;
        private const int ActionsFieldIndex = 4;
        private const int RefDefTypeFieldIndex = 5;
        private readonly string[] _fields;

        public Dnp3BoParameters(string parametersString)
        {
            _fields = parametersString.Split(',');
        }

        public Dnp3BoControlActionsModel Actions
        {
            get { return new Dnp3BoControlActionsModel(int.Parse(_fields[ActionsFieldIndex])); }
        }

        public int RefDefType
        {
            get
            {
                return int.Parse(_fields[RefDefTypeFieldIndex]);
            }
        }

        public bool UseScoFormat
        {
            get
            {
                // True only when field 3 has exactly three colon-separated parts, such as "1:2:3".
                return _fields[StandardScoFieldIndex].Split(':').Length == 3;
            }
        }
    }
}
