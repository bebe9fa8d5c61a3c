/*
 * Routes the standard WPF Undo and Redo application commands to the undo manager of a data model
 * context. Each nested command model maps its RoutedCommand to ApplicationCommands.Undo or
 * ApplicationCommands.Redo. It enables the command only when the target's UndoManager reports a
 * step to undo or redo, and it performs that step when executed. Both handlers ignore targets that
 * are not IDataModelContext, and for those targets CanExecute is left untouched.
 */
using System.Windows.Input;

namespace RALROVO.DataModel.UndoRedo
{
    /// <summary>
    /// Command implementation for WPF usage - DataModelParent interface is used to access all attached UndoRedoManagers
    /// </summary>
    public static class Commands
    {
        static private object m_SyncRoot = new object();

        /// <summary>
        /// A single shared instance of each command model, created with the class's static fields.
        /// </summary>
        public static readonly CommandModel UndoCommandModel = new UndoCommand();

        public static readonly CommandModel RedoCommandModel = new RedoCommand();

        public class UndoCommand : CommandModel
        {
            override public RoutedCommand Command
            {
                get
                {
                    return ApplicationCommands.Undo;
                }
            }

            public override void OnExecute(object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                if (target is IDataModelContext)
                {
                    var idc = target as IDataModelContext;
                    // Checked again at execution, so a call that skips CanExecute does nothing
                    // when there is nothing to undo.
                    if (idc.UndoManager.CanUndo())
                    {
                        idc.UndoManager.Undo();
                    }
                }
            }

            public override void OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e,
                                              ICommandable target)
            {
                if (target is IDataModelContext)
                {
                    var idc = target as IDataModelContext;
                    // For any other target, e.CanExecute keeps whatever value it already had.
                    e.CanExecute = idc.UndoManager.CanUndo();
                }
            }
        }


        public class RedoCommand : CommandModel
        {
            override public System.Windows.Input.RoutedCommand Command
            {
                get
                {
                    return ApplicationCommands.Redo;
                }
            }

            public override void OnExecute(object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                if (target is IDataModelContext)
                {
                    var idc = target as IDataModelContext;
                    // Same guard as undo: redo runs only if the manager reports a step to redo.
                    if (idc.UndoManager.CanRedo())
                    {
                        idc.UndoManager.Redo();
                    }
                }
            }

            public override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                if (target is IDataModelContext)
                {
                    var idc = target as IDataModelContext;
                    e.CanExecute = idc.UndoManager.CanRedo();
                }
            }
        }

    }
}
