/*
 * A view model that raises property changes and owns its UIElement. Show reports RunStatus to a
 * listener.
 */
using System.ComponentModel;
using System.Windows;

namespace RtuAdmin.App.Framework
{
    public interface IViewModel : INotifyPropertyChanged
    {
        UIElement View { get; }
        bool? Result { get; }
        bool HasErrors { get; }

        void Close();

        void Show(IListener<RunStatus> listener);
    }
}
