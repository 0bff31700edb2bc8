/*
 * List control for port routes that tells its view model which routes are selected, but only while
 * the list has focus, and selects the last route whenever the bound list changes.
 */
using RtuAdmin.PortPassThrus.ViewModels;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RtuAdmin.PortPassThrus.Views
{
    public partial class PortPassThruListView : UserControl
    {
        private readonly PortPassThruListViewModel _viewModel;
        private bool _hasFocus;

        public PortPassThruListView(PortPassThruListViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
            DataContext = viewModel;

            // Only the list instance present now is watched; a list assigned later through
            // PortRoutes is not.
            _viewModel.PortRoutes.ListChanged += PortRoutesCollectionChanged;
        }

        private void NotifyFocusedItems()
        {
            _viewModel.OnFocusChanged(PortRouteListView.SelectedItems.Cast<object>().ToArray());
        }

        private void OnListGotFocus(object sender, RoutedEventArgs e)
        {
            _hasFocus = true;

            // Regaining focus reports a selection that already exists; an empty selection sends
            // nothing.
            if (PortRouteListView.SelectedItems.Count > 0)
            {
                NotifyFocusedItems();
            }
        }

        private void OnListLostFocus(object sender, RoutedEventArgs e)
        {
            _hasFocus = false;
        }

        private void OnSelectedPortRouteChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes made while the list is unfocused, including the one made in
            // PortRoutesCollectionChanged, are not forwarded until focus returns.
            if (!_hasFocus)
            {
                return;
            }

            NotifyFocusedItems();
        }

        private void PortRoutesCollectionChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            if (PortRouteListView.Items.Count > 0)
            {
                // Picks the last item, so four rows give index 3, then scrolls it into view and
                // selects it; an empty list is left untouched.
                var index = PortRouteListView.Items.Count - 1;
                object port = PortRouteListView.Items[index];
                PortRouteListView.ScrollIntoView(port);
                PortRouteListView.SelectedItem = port;
            }
        }
    }
}
