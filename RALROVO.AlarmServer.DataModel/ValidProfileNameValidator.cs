/*
 * Validates a connection profile name. An empty string fails, the profile's current name passes,
 * and any other name fails if ConnectionProfilesManager reports that it already exists. Failure
 * messages come from the resource strings.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using RALROVO.DataModel;

namespace RALROVO.AlarmServer.DataModel
{
    public class ValidProfileNameValidator : ValidationRule
    {
        private ConnectionProfilesManager m_ConnectionProfilesManager;
        public ConnectionProfilesManager ConnectionProfilesManager
        {
            get { return m_ConnectionProfilesManager; }
            set { m_ConnectionProfilesManager = value; }
        }

        private string m_CurrentName;
        public string CurrentName
        {
            get { return m_CurrentName; }
            set { m_CurrentName = value; }
        }

        #region Constructors
        public ValidProfileNameValidator(ConnectionProfilesManager connectionsProfileManager) 
        { 
            ConnectionProfilesManager = connectionsProfileManager;
            // With an empty current name, the empty check rejects that value before it can match,
            // so every non-empty name goes on to the duplicate check.
            CurrentName = String.Empty;
        }

        public ValidProfileNameValidator(ConnectionProfilesManager connectionsProfileManager, String currentName) 
        { 
            ConnectionProfilesManager = connectionsProfileManager;
            CurrentName = currentName;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The checks run in this order, so keeping the unchanged name passes without a lookup.
        /// value must not be null, since ToString is called on it.
        /// </summary>
        override public ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            if (value.ToString() == String.Empty)
            {
                return new ValidationResult(false, Resources.ConnectionProfilesEditorDialog.ConnectionProfileNameCannotBeEmpty);
            }

            // always allow to use current name
            if (CurrentName == value.ToString())
            {
                return new ValidationResult(true, null); 
            }

            if (ConnectionProfilesManager.CheckIfNameExist(value.ToString()))
            {
                return new ValidationResult(false, Resources.ConnectionProfilesEditorDialog.ConnectionProfileWithGivenNameAlreadyExist);
            }

            return new ValidationResult(true, null);
        }
        #endregion
    }
}
