/*
 * Tests membership between a user and a role in either direction, taking the two bound values as
 * either a user with a role name or a role with a user name.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;

namespace RtuAdmin.Users.Converters
{
    public class UserIsInRoleToBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is IUserModel)
            {
                var user = (IUserModel) values[0];
                var role = (string) values[1];
                return user.IsInRole(role);
            }
            else
            {
                // Any first value that is not a user lands here. A null first value reaches
                // HasUser on null and throws, and any other type fails the cast.
                var role = (IRoleModel) values[0];
                var user = (string) values[1];
                return role.HasUser(user);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
