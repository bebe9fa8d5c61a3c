using System.Windows;
using System.Windows.Controls;

namespace RALROVO.DataModel.Collections
{
    /// <summary>
    /// Wannabe DataTemplateSelector
    /// Uses the given styles, corresponding to each of the item that the DataGridView is binded to.
    /// </summary>
    public class FlatGroupListCollectionViewRowStyleSelector : StyleSelector
    {
        /// <summary>
        /// Style for the regular item
        /// </summary>
        private Style m_ItemStyle;
        /// <summary>
        /// Style for the grouping items
        /// </summary>
        private Style m_GroupStyle;

        /// <summary>
        /// Style for the regular item
        /// </summary>
        public Style ItemStyle
        {
            get
            {
                return m_ItemStyle;
            }
            set
            {
                m_ItemStyle = value;
            }
        }

        /// <summary>
        /// Style for the grouping items
        /// </summary>
        public Style GroupStyle
        {
            get
            {
                return m_GroupStyle;
            }
            set
            {
                m_GroupStyle = value;
            }
        }

        /// <summary>
        /// When asked for a style given the item, select one of the given regular or grouping styles corresponding
        /// to the item given.
        /// </summary>
        /// <param name="item">the item for which we need a style</param>
        /// <param name="container">the element to which the style will be applied</param>
        /// <returns>style for the item</returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // A null item gets no style. The exact type test picks GroupStyle only for
            // FlatGroupListCollectionView.Group itself, not for subclasses; every other item gets
            // ItemStyle. A style that was never set comes back as null.
            if (item == null)
            {
                return null;
            }
            // Select grouping style if needed
            return (item.GetType() == typeof(FlatGroupListCollectionView.Group)) ? this.GroupStyle : this.ItemStyle;

        }
    }
}
