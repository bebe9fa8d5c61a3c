using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RALROVO.Controls.Wpf
{
    /// <summary>
    /// A TabControl that keeps the content of every tab alive: each item gets its own
    /// ContentPresenter, which is only hidden while another tab is selected. A tab's controls
    /// (for example a grid with its columns, sort and filters) therefore stay as the user left
    /// them, and belong to that tab only.
    /// </summary>
    [TemplatePart(Name = "PART_ItemsHolder", Type = typeof(Panel))]
    public class TabControlEx : TabControl
    {
        #region Fields

        private Panel m_ItemsHolder;

        #endregion

        #region Ctor

        static TabControlEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabControlEx), new FrameworkPropertyMetadata(typeof(TabControlEx)));
        }

        /// <summary>
        /// The containers of new items exist only once the generator has made them, so the
        /// selected tab's content is created then.
        /// </summary>
        public TabControlEx()
        {
            ItemContainerGenerator.StatusChanged += (sender, e) =>
            {
                if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                    UpdateSelectedItem();
                }
            };
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_ItemsHolder = GetTemplateChild("PART_ItemsHolder") as Panel;
            UpdateSelectedItem();
        }

        /// <summary>
        /// The content of a removed item is dropped with it.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (m_ItemsHolder == null)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                m_ItemsHolder.Children.Clear();
            }
            else if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    ContentPresenter contentPresenter = FindContentPresenter(item);
                    if (contentPresenter != null)
                    {
                        m_ItemsHolder.Children.Remove(contentPresenter);
                    }
                }
            }
            UpdateSelectedItem();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            UpdateSelectedItem();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates the selected item's content on first selection and shows it alone.
        /// </summary>
        private void UpdateSelectedItem()
        {
            if (m_ItemsHolder == null)
            {
                return;
            }

            object selectedItem = SelectedItem;
            TabItem tabItem = (selectedItem as TabItem) ?? (ItemContainerGenerator.ContainerFromItem(selectedItem) as TabItem);
            if (tabItem != null && FindContentPresenter(selectedItem) == null)
            {
                ContentPresenter contentPresenter = new ContentPresenter();
                contentPresenter.Content = tabItem.Content;
                // As TabControl does: a tab that sets none of the three takes the control's own.
                bool ownTemplate = tabItem.ContentTemplate != null || tabItem.ContentTemplateSelector != null || tabItem.ContentStringFormat != null;
                contentPresenter.ContentTemplate = ownTemplate ? tabItem.ContentTemplate : ContentTemplate;
                contentPresenter.ContentTemplateSelector = ownTemplate ? tabItem.ContentTemplateSelector : ContentTemplateSelector;
                contentPresenter.ContentStringFormat = ownTemplate ? tabItem.ContentStringFormat : ContentStringFormat;
                contentPresenter.Tag = selectedItem;
                m_ItemsHolder.Children.Add(contentPresenter);
            }

            foreach (ContentPresenter contentPresenter in m_ItemsHolder.Children)
            {
                contentPresenter.Visibility = (selectedItem != null && Equals(contentPresenter.Tag, selectedItem)) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private ContentPresenter FindContentPresenter(object item)
        {
            foreach (ContentPresenter contentPresenter in m_ItemsHolder.Children)
            {
                if (Equals(contentPresenter.Tag, item))
                {
                    return contentPresenter;
                }
            }
            return null;
        }

        #endregion
    }
}
