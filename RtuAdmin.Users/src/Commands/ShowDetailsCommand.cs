/*
 * Opens the details view for whatever model a binding passes in. Execute tests the parameter
 * against UserModel, RoleModel and IRtuModel and hands each match to the injected navigation
 * controller's ShowDetails, while CanExecute defers to the base class IsEnabled check.
 */
using System;
using System.Windows.Input;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Controllers;

namespace RtuAdmin.Users.Commands
{
    public class ShowDetailsCommand : CommandBase, ICommand
    {
        #region Private Fields
        private readonly INavigationController _navigationController;
        #endregion

        #region Constructor
        public ShowDetailsCommand(INavigationController navigationController)
        {
            _navigationController = navigationController;
        }
        #endregion

        #region ICommand Members
        public void Execute(object parameter)
        {
            // The three type checks are separate ifs, not else-if, so an object matching several
            // types gets ShowDetails once per match. A null or unmatched parameter does nothing.
            UserModel userModel = parameter as UserModel;
            if (userModel != null)
            {
                _navigationController.ShowDetails(userModel);
            }

            RoleModel roleModel = parameter as RoleModel;
            if (roleModel != null)
            {
                _navigationController.ShowDetails(roleModel);
            }

            IRtuModel rtuModel = parameter as IRtuModel;
            if (rtuModel != null)
            {
                _navigationController.ShowDetails(rtuModel);
            }
        }

        #region CanExecute
        public bool CanExecute(object parameter)
        {
            return IsEnabled(parameter);
        }
        #endregion

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
