using System;
using System.Windows;

namespace RALROVO.Controls.Wpf.TreeListView
{
    /// <summary>
    /// Handles <see cref="TreeListView.PrepareDrag"/>.
    /// </summary>
    /// <param name="draggedItem">the item the user starts to drag</param>
    /// <param name="args">what the handler allows</param>
    public delegate void PrepareDragEventHandler(object draggedItem, PrepareDragArgs args);

    /// <summary>
    /// Asks whether an item may be dragged. The drag starts only if a handler sets AllowDrag.
    /// </summary>
    public class PrepareDragArgs : EventArgs
    {
        public PrepareDragArgs(object draggedItem)
        {
            DraggedItem = draggedItem;
            DragEffects = DragDropEffects.None;
        }

        /// <summary>
        /// The item under the mouse when the drag began; it is the dragged data.
        /// </summary>
        public object DraggedItem { get; private set; }

        /// <summary>
        /// Whether the drag may start.
        /// </summary>
        public bool AllowDrag { get; set; }

        /// <summary>
        /// The effects the drag offers.
        /// </summary>
        public DragDropEffects DragEffects { get; set; }
    }
}
