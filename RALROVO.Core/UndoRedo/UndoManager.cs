using System.Collections.Generic;

namespace RALROVO.Core.UndoRedo
{
    /// <summary>
    /// Keeps the history of recorded changes as steps that undo and redo as a whole. A change
    /// recorded outside a transaction is a step of its own; the changes recorded while transactions
    /// are open (they nest) form one step when the outermost transaction closes.
    /// </summary>
    public class UndoManager
    {
        private readonly Stack<List<UndoItem>> m_UndoSteps = new Stack<List<UndoItem>>();
        private readonly Stack<List<UndoItem>> m_RedoSteps = new Stack<List<UndoItem>>();

        /// <summary>
        /// Changes of the open transaction; null when none is open.
        /// </summary>
        private List<UndoItem> m_OpenStep;
        private int m_TransactionDepth;

        /// <summary>
        /// True while Undo or Redo replays a step. Changes made by the replay are not recorded.
        /// </summary>
        public bool PerformingUndoRedo { get; private set; }

        /// <summary>
        /// Opens a transaction, nested in the one already open, if any.
        /// </summary>
        public void PushTransaction()
        {
            if (m_TransactionDepth++ == 0)
            {
                m_OpenStep = new List<UndoItem>();
            }
        }

        /// <summary>
        /// Closes a transaction. Closing the outermost one makes its changes one step, if it has any.
        /// </summary>
        public void PopTransaction()
        {
            if (m_TransactionDepth > 0 && --m_TransactionDepth == 0)
            {
                List<UndoItem> step = m_OpenStep;
                m_OpenStep = null;
                if (step.Count > 0)
                {
                    AddStep(step);
                }
            }
        }

        /// <summary>
        /// Records a change. A new change discards the steps that could be redone.
        /// </summary>
        public void Add(UndoItem item)
        {
            if (PerformingUndoRedo)
            {
                return;
            }
            if (m_OpenStep != null)
            {
                m_OpenStep.Add(item);
            }
            else
            {
                AddStep(new List<UndoItem> { item });
            }
        }

        /// <summary>
        /// Whether there is a step to undo.
        /// </summary>
        public bool CanUndo()
        {
            return m_UndoSteps.Count > 0;
        }

        /// <summary>
        /// Whether there is an undone step to redo.
        /// </summary>
        public bool CanRedo()
        {
            return m_RedoSteps.Count > 0;
        }

        /// <summary>
        /// Reverts the last step, its changes in reverse order.
        /// </summary>
        public void Undo()
        {
            List<UndoItem> step = m_UndoSteps.Pop();
            Replay(() =>
            {
                for (int i = step.Count - 1; i >= 0; i--)
                {
                    step[i].Undo();
                }
            });
            m_RedoSteps.Push(step);
        }

        /// <summary>
        /// Applies the last undone step again, its changes in their order.
        /// </summary>
        public void Redo()
        {
            List<UndoItem> step = m_RedoSteps.Pop();
            Replay(() => step.ForEach(item => item.Redo()));
            m_UndoSteps.Push(step);
        }

        private void AddStep(List<UndoItem> step)
        {
            m_UndoSteps.Push(step);
            m_RedoSteps.Clear();
        }

        private void Replay(System.Action replay)
        {
            PerformingUndoRedo = true;
            try
            {
                replay();
            }
            finally
            {
                PerformingUndoRedo = false;
            }
        }
    }
}
