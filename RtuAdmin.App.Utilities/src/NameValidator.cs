namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Checks the characters of a user-given name: letters, digits, '_' and spaces (which become
    /// '_' in the database name).
    /// </summary>
    public class NameValidator
    {
        public bool IsValid(string name)
        {
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != ' ')
                    return false;
            }
            return true;
        }
    }
}
