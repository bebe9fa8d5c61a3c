/*
 * Wraps a core tree data model for the view and keeps Name in sync in both directions. Changes
 * reported by the wrapped model update the local Name, and local Name changes are written back to
 * the wrapped model.
 */
using System.Windows;
using System.Windows.Controls;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.DataModel.WrapperViews;

namespace RALROVO.AlarmServer.DataModel.View
{
    /// <summary>
    /// Keeps an eye on wrapped TreeDataModel
    /// </summary>
    public class TreeDataModel : WrapperViewBase
    {
        private string m_Name;
        private RALROVO.DataModel.TreeDataModel treeDataModel;

        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public TreeDataModel(RALROVO.DataModel.TreeDataModel treeDataModel) : base(treeDataModel)
        {
            this.treeDataModel = treeDataModel;
            // Seeding from the wrapped model makes the two names equal from the start.
            Name = treeDataModel.Name;
        }

        #region ViewModelBase

        /// <summary>
        /// The inequality check ends the exchange: once both names agree, a change echoed back from
        /// the other side does nothing.
        /// </summary>
        protected override void OnWrappedItemPropertyChanged(string propertyName)
        {
            if (propertyName == "Name" && Name != treeDataModel.Name)
            {
                Name = treeDataModel.Name;
            }
        }

        protected override void OnPropertyChanged(string name)
        {
            base.OnPropertyChanged(name);

            if (name == "Name" && Name != treeDataModel.Name)
            {
                treeDataModel.Name = Name;
            }
        }

        #endregion
    }
}
