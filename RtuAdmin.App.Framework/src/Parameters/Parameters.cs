/*
 * Parameter objects carry a single untyped value. The user-name-and-password kind packs both
 * strings into a two-element array, with the user name at index 0 and the password at index 1. The
 * SSH variant fixes both to literal values.
 */
namespace RtuAdmin.App.Framework.Parameters
{
    public abstract class Parameter
    {
        protected Parameter(object value)
        {
            Value = value;
        }

        protected object Value { get; set; }
    }

    public abstract class UserNameAndPasswordParameter : Parameter
    {
        protected UserNameAndPasswordParameter(string userName, string password) : base(new[] {userName, password})
        {
        }

        public string Password => Values[1];

        public string UserName => Values[0];

        private string[] Values
        {
            get { return (string[]) Value; }
        }
    }


    public class SshUserNameAndPassword : UserNameAndPasswordParameter
    {
        public SshUserNameAndPassword() : base("root", "<ssh-password>")
        {
        }
    }
}
