/*
 * Dialog that lets the user move users and groups from a combined list into a separate selection
 * list. The constructor fills AuthenticationEntities and groups the default view of both lists by
 * entity type. It then binds the window to itself. Routed commands move the rows selected in one
 * grid to the other: add skips entities already chosen, and remove copies the selection before
 * deleting. OK sets DialogResult to true and closes, leaving the choice in
 * SelectedAuthenticationEntities.
 */
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.AlarmServer.DataModel.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace RALROVO.AlarmServer.DataModel
{
    /// <summary>
    /// Dialog for selecting users and groups
    /// </summary>
    public partial class UserSelectionDialog : Controls.Wpf.IconlessWindow
    {
        private List<AuthenticationEntity> m_AuthenticationEntities = new List<AuthenticationEntity>();

        public List<AuthenticationEntity> AuthenticationEntities
        {
            get { return m_AuthenticationEntities; }
            private set { m_AuthenticationEntities = value; }
        }

        /// <summary>
        /// An ObservableCollection, so adds and removes made by the commands raise change
        /// notifications that a bound grid can follow.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<AuthenticationEntity> m_SelectedAuthenticationEntities = new System.Collections.ObjectModel.ObservableCollection<AuthenticationEntity>();

        public System.Collections.ObjectModel.ObservableCollection<AuthenticationEntity> SelectedAuthenticationEntities
        {
            get { return m_SelectedAuthenticationEntities; }
            private set { m_SelectedAuthenticationEntities = value; }
        }

        /// <summary>
        /// Users come first, then groups. The cast throws if any item is not an
        /// AuthenticationEntity. Without a domain server configuration both lists are null, and
        /// the dialog lists no users or groups.
        /// </summary>
        public UserSelectionDialog(IList<User> users, IList<Group> groups)
        {

            AuthenticationEntities.AddRange((users ?? new List<User>()).Cast<AuthenticationEntity>());
            AuthenticationEntities.AddRange((groups ?? new List<Group>()).Cast<AuthenticationEntity>());

            // The grouping goes on the default view that WPF keeps for each collection instance,
            // so anything bound to these same lists without its own view shows the users and
            // groups sections.
            CollectionViewSource.GetDefaultView(AuthenticationEntities).GroupDescriptions.Add(new AuthenticationEntityTypeGroupDescription());
            CollectionViewSource.GetDefaultView(SelectedAuthenticationEntities).GroupDescriptions.Add(new AuthenticationEntityTypeGroupDescription());
            InitializeComponent();

            // Setting DataContext after InitializeComponent makes bindings that rely on it resolve
            // against this window's two list properties.
            DataContext = this;

        }

        private class AuthenticationEntityTypeGroupDescription : GroupDescription
        {
            /// <summary>
            /// Every Group goes under the user groups heading and every other item goes under the
            /// users heading. The heading text comes from the dialog's resource class.
            /// </summary>
            public override object GroupNameFromItem(object item, int level, CultureInfo culture)
            {

                if (item is Group)
                {

                    return RALROVO.AlarmServer.DataModel.Resources.UserSelectionDialog.UserGroups;

                }

                else
                {

                    return RALROVO.AlarmServer.DataModel.Resources.UserSelectionDialog.Users;

                }

            }

        }

        /// <summary>
        /// The null check matters because CanExecute can be queried while the grid field is still
        /// unassigned. Add is enabled only with at least one selected row.
        /// </summary>
        private void AddCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            if (dataGrid_AuthenticationEntities != null)
            {

                if (dataGrid_AuthenticationEntities.SelectedItems != null)
                {

                    if (dataGrid_AuthenticationEntities.SelectedItems.Count > 0)
                    {

                        e.CanExecute = true;
                        return;

                    }

                }

            }

            e.CanExecute = false;

        }

        private void AddCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            foreach (AuthenticationEntity authenticationEntity in dataGrid_AuthenticationEntities.SelectedItems)
            {

                // Contains uses the entity's equality, so selecting an already chosen entity again
                // adds nothing.
                if (!SelectedAuthenticationEntities.Contains(authenticationEntity))
                {

                    SelectedAuthenticationEntities.Add(authenticationEntity);

                }

            }

        }

        private void RemoveCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            if (dataGrid_SelectedAuthenticationEntities != null)
            {

                if (dataGrid_SelectedAuthenticationEntities.SelectedItems != null)
                {

                    if (dataGrid_SelectedAuthenticationEntities.SelectedItems.Count > 0)
                    {

                        e.CanExecute = true;
                        return;

                    }

                }

            }

            e.CanExecute = false;

        }

        private void RemoveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            // The selection is copied first because removing items from the bound collection
            // changes the grid's SelectedItems, and enumerating it while it changes would throw.
            List<AuthenticationEntity> delete = new List<AuthenticationEntity>();

            delete.AddRange(dataGrid_SelectedAuthenticationEntities.SelectedItems.Cast<AuthenticationEntity>());

            foreach (AuthenticationEntity authenticationEntity in delete)
            {

                SelectedAuthenticationEntities.Remove(authenticationEntity);

            }

        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {

            // A true DialogResult makes ShowDialog return true, marking
            // SelectedAuthenticationEntities as the accepted choice.
            DialogResult = true;
            Close();

        }

    }

}
