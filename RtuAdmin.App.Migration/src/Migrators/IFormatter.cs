/*
 * Contract for turning one string value into another, formatted string.
 */
namespace RtuAdmin.App.Migration.Migrators
{
	public interface IFormatter
	{
		string Format(string value);
	}
}
