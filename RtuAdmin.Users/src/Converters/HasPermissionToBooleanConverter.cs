/*
 * Answers whether a bound user or role holds the permission given as the second bound value, and
 * gives false for any other first value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;

namespace RtuAdmin.Users.Converters
{
    public class HasPermissionToBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // This cast runs first, so a second value that is not a PermissionID throws even when
            // the first value is neither a user nor a role.
            PermissionID permissionId = (PermissionID) values[1];

            if (values[0] is IUserModel)
            {
                IUserModel userModel = (IUserModel) values[0];

                return userModel.HasPermission(permissionId);
            } if (values[0] is IRoleModel)
            {
                IRoleModel roleModel = (IRoleModel) values[0];
                // Roles are checked directly against their permission list by Id, while users are
                // delegated to HasPermission.
                return roleModel.Permissions.Any(x => x.Id == permissionId);
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
