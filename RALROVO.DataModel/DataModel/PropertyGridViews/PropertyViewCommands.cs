/*
 * Provides the routed InvokeEditor command, plus one shared CommandModel that routes it to the
 * property view it targets.
 */
#region

using System.Windows.Input;

#endregion

namespace RALROVO.DataModel.PropertyGridViews
{
	public static class PropertyViewCommands
	{
		#region InvokeEditor

		public static RoutedUICommand InvokeEditor
		{
			get
			{
				// Double-checked locking creates the command once, on first access, even when
				// callers arrive concurrently.
				if (m_InvokeEditor == null)
				{
					lock (m_SyncRoot)
					{
						if (m_InvokeEditor == null)
							m_InvokeEditor = new RoutedUICommand(@"Invoke editor", @"InvokeEditor", typeof(PropertyViewCommands));
					}
				}

				return m_InvokeEditor;
			}
		}

		static object m_SyncRoot = new object();
		static RoutedUICommand m_InvokeEditor = null;

		#endregion InvokeEditor

		class InvokeEditorCommand : CommandModel
		{
			public InvokeEditorCommand()
				: base(null)
			{ }

			public override RoutedCommand Command
			{
				get { return InvokeEditor; }
			}

			/// <summary>
			/// The base view returns false, so the command stays disabled unless a derived view
			/// overrides OnCanInvokeEditor. Execution checks again before opening the editor.
			/// </summary>
			public override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e, ICommandable target)
			{
				var view = target as PropertyViewBase;
				e.CanExecute = view.OnCanInvokeEditor();
			}

			public override void OnExecute(object sender, ExecutedRoutedEventArgs e, ICommandable target)
			{
				var view = target as PropertyViewBase;
				if (view.OnCanInvokeEditor())
					view.OnInvokeEditor();
			}
		}

		public static CommandModel InvokeEditorCommandModel = new InvokeEditorCommand();
	}
}
