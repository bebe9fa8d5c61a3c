/*
 * Supplies one shared RoutedUICommand per user action, grouped into data-model, configuration-tree
 * and context-menu sets plus a selection command. Each static property creates its command on
 * first read under a single class-wide lock, then hands back that same object on every later read.
 * This keeps command bindings and the controls that invoke them agreeing on identity. Display text
 * comes from the Resources.Commands strings, the second constructor argument gives the command's
 * name, and a few commands also carry keyboard gestures.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// The class is never instantiated. Its type is passed as the owner of every command it
	/// creates, which WPF exposes as OwnerType.
	/// </summary>
	public static class Commands
	{
		/// <summary>
		/// One lock object guards every lazy field in the class, so first-time creation of any two
		/// commands is serialized, even for unrelated ones.
		/// </summary>
		private static object m_SyncRoot = new object();

		#region #region public static DataModel Commands
		/// <summary>
		/// Null until Connect is first read, and never changed after that.
		/// </summary>
		private static RoutedUICommand m_Connect = null;
		public static RoutedUICommand Connect
		{
			get
			{
				// Without the lock, two threads reading Connect for the first time together could
				// each build a command, and a binding registered for one instance would not react
				// to the other.
				lock (m_SyncRoot)
				{
					// The localized text is read once, at creation; changing the resource culture
					// later does not update a command that already exists.
					if (m_Connect == null) { m_Connect = new RoutedUICommand(Resources.Commands.Connect, "Connect", typeof(Commands)); }
				}
				// Read after the lock is released. The field is only assigned while null, so once
				// set it holds this instance for the rest of the process.
				return m_Connect;
			}
		}

		/// <summary>
		/// Follows the same create-once pattern as Connect. The name string matches the property
		/// name, as it does for every command in this class.
		/// </summary>
		private static RoutedUICommand m_Disconnect = null;
		public static RoutedUICommand Disconnect
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Disconnect == null) { m_Disconnect = new RoutedUICommand(Resources.Commands.Disconnect, "Disconnect", typeof(Commands)); }
				}
				return m_Disconnect;
			}
		}

		/// <summary>
		/// StartRefresh and StopRefresh are separate instances with separate texts, so a handler
		/// bound to one never receives the other.
		/// </summary>
		private static RoutedUICommand m_StartRefresh = null;
		public static RoutedUICommand StartRefresh
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_StartRefresh == null) { m_StartRefresh = new RoutedUICommand(Resources.Commands.StartRefresh, "StartRefresh", typeof(Commands)); }
				}
				return m_StartRefresh;
			}
		}

		private static RoutedUICommand m_StopRefresh = null;
		public static RoutedUICommand StopRefresh
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_StopRefresh == null) { m_StopRefresh = new RoutedUICommand(Resources.Commands.StopRefresh, "StopRefresh", typeof(Commands)); }
				}
				return m_StopRefresh;
			}
		}

		/// <summary>
		/// Like the other data-model commands, this one has no input gestures. It fires only from
		/// elements whose Command points to it or from code that executes it.
		/// </summary>
		private static RoutedUICommand m_Download = null;
		public static RoutedUICommand Download
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Download == null) { m_Download = new RoutedUICommand(Resources.Commands.Download, "Download", typeof(Commands)); }
				}
				return m_Download;
			}
		}

		private static RoutedUICommand m_Upload = null;
		public static RoutedUICommand Upload
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Upload == null) { m_Upload = new RoutedUICommand(Resources.Commands.Upload, "Upload", typeof(Commands)); }
				}
				return m_Upload;
			}
		}

		private static RoutedUICommand m_NewConfiguration = null;
		public static RoutedUICommand NewConfiguration
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_NewConfiguration == null) { m_NewConfiguration = new RoutedUICommand(Resources.Commands.NewConfiguration, "NewConfiguration", typeof(Commands)); }
				}
				return m_NewConfiguration;
			}
		}

		private static RoutedUICommand m_Open = null;
		public static RoutedUICommand Open
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Open == null) { m_Open = new RoutedUICommand(Resources.Commands.Open, "Open", typeof(Commands)); }
				}
				return m_Open;
			}
		}

		/// <summary>
		/// Save and SaveAs are separate objects built from separate resource strings; nothing in
		/// this class links them.
		/// </summary>
		private static RoutedUICommand m_Save = null;
		public static RoutedUICommand Save
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Save == null) { m_Save = new RoutedUICommand(Resources.Commands.Save, "Save", typeof(Commands)); }
				}
				return m_Save;
			}
		}

		private static RoutedUICommand m_SaveAs = null;
		public static RoutedUICommand SaveAs
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_SaveAs == null) { m_SaveAs = new RoutedUICommand(Resources.Commands.SaveAs, "SaveAs", typeof(Commands)); }
				}
				return m_SaveAs;
			}
		}

		private static RoutedUICommand m_LoadSettings = null;
		public static RoutedUICommand LoadSettings
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_LoadSettings == null) { m_LoadSettings = new RoutedUICommand(Resources.Commands.LoadSettings, "LoadSettings", typeof(Commands)); }
				}
				return m_LoadSettings;
			}
		}

		private static RoutedUICommand m_SaveSettings = null;
		public static RoutedUICommand SaveSettings
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_SaveSettings == null) { m_SaveSettings = new RoutedUICommand(Resources.Commands.SaveSettings, "SaveSettings", typeof(Commands)); }
				}
				return m_SaveSettings;
			}
		}

        /// <summary>
        /// This and the next four SetAlarm commands are built identically, each with its own
        /// resource text.
        /// </summary>
        private static RoutedUICommand m_SetAlarmActive = null;
        public static RoutedUICommand SetAlarmActive
        {
            get
            {
                lock (m_SyncRoot)
                {
                    if (m_SetAlarmActive == null) { m_SetAlarmActive = new RoutedUICommand(Resources.Commands.SetAlarmActive, "SetAlarmActive", typeof(Commands)); }
                }
                return m_SetAlarmActive;
            }
        }

        private static RoutedUICommand m_SetAlarmActiveAcknowledged = null;
        public static RoutedUICommand SetAlarmActiveAcknowledged
        {
            get
            {
                lock (m_SyncRoot)
                {
                    if (m_SetAlarmActiveAcknowledged == null) { m_SetAlarmActiveAcknowledged = new RoutedUICommand(Resources.Commands.SetAlarmActiveAcknowledged, "SetAlarmActiveAcknowledged", typeof(Commands)); }
                }
                return m_SetAlarmActiveAcknowledged;
            }
        }

        private static RoutedUICommand m_SetAlarmActiveAcknowledgedMemory = null;
        public static RoutedUICommand SetAlarmActiveAcknowledgedMemory
        {
            get
            {
                lock (m_SyncRoot)
                {
                    if (m_SetAlarmActiveAcknowledgedMemory == null) { m_SetAlarmActiveAcknowledgedMemory = new RoutedUICommand(Resources.Commands.SetAlarmActiveAcknowledgedMemory, "SetAlarmActiveAcknowledgedMemory", typeof(Commands)); }
                }
                return m_SetAlarmActiveAcknowledgedMemory;
            }
        }

        private static RoutedUICommand m_SetAlarmMemory = null;
        public static RoutedUICommand SetAlarmMemory
        {
            get
            {
                lock (m_SyncRoot)
                {
                    if (m_SetAlarmMemory == null) { m_SetAlarmMemory = new RoutedUICommand(Resources.Commands.SetAlarmMemory, "SetAlarmMemory", typeof(Commands)); }
                }
                return m_SetAlarmMemory;
            }
        }

        private static RoutedUICommand m_SetAlarmOk = null;
        public static RoutedUICommand SetAlarmOk
        {
            get
            {
                lock (m_SyncRoot)
                {
                    if (m_SetAlarmOk == null) { m_SetAlarmOk = new RoutedUICommand(Resources.Commands.SetAlarmOk, "SetAlarmOk", typeof(Commands)); }
                }
                return m_SetAlarmOk;
            }
        }

        /// <summary>
        /// AcknowledgeAlarm and ResetAlarm follow the same lazy pattern under the shared lock.
        /// </summary>
        private static RoutedUICommand m_AcknowledgeAlarm = null;
        public static RoutedUICommand AcknowledgeAlarm
		{
			get
			{
				lock (m_SyncRoot)
				{
                    if (m_AcknowledgeAlarm == null) { m_AcknowledgeAlarm = new RoutedUICommand(Resources.Commands.AcknowledgeAlarm, "AcknowledgeAlarm", typeof(Commands)); }
				}
                return m_AcknowledgeAlarm;
			}
		}

		private static RoutedUICommand m_ResetAlarm = null;
		public static RoutedUICommand ResetAlarm
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_ResetAlarm == null) { m_ResetAlarm = new RoutedUICommand(Resources.Commands.ResetAlarm, "ResetAlarm", typeof(Commands)); }
				}
				return m_ResetAlarm;
			}
		}

		private static RoutedUICommand m_GetHistory = null;
		public static RoutedUICommand GetHistory
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_GetHistory == null) { m_GetHistory = new RoutedUICommand(Resources.Commands.GetHistory, "GetHistory", typeof(Commands)); }
				}
				return m_GetHistory;
			}
		}

		private static RoutedUICommand m_GetActualAlarms = null;
		public static RoutedUICommand GetActualAlarms
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_GetActualAlarms == null) { m_GetActualAlarms = new RoutedUICommand(Resources.Commands.GetActualAlarms, "GetActualAlarms", typeof(Commands)); }
				}
				return m_GetActualAlarms;
			}
		}

		/// <summary>
		/// Shares only its name with the BlockAlarm dependency property of BlockAlarmDialog;
		/// nothing in this class opens that dialog or reads that property.
		/// </summary>
		private static RoutedUICommand m_BlockAlarm = null;
		public static RoutedUICommand BlockAlarm
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_BlockAlarm == null) { m_BlockAlarm = new RoutedUICommand(Resources.Commands.BlockAlarm, "BlockAlarm", typeof(Commands)); }
				}
				return m_BlockAlarm;
			}
		}

		/// <summary>
		/// MessageLogGroup and the three MessageLogLast commands that follow are four independent
		/// instances, none with a gesture.
		/// </summary>
		private static RoutedUICommand m_MessageLogGroup = null;
		public static RoutedUICommand MessageLogGroup
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_MessageLogGroup == null) { m_MessageLogGroup = new RoutedUICommand(Resources.Commands.MessageLogGroup, "MessageLogGroup", typeof(Commands)); }
				}
				return m_MessageLogGroup;
			}
		}

		private static RoutedUICommand m_MessageLogLastMonth = null;
		public static RoutedUICommand MessageLogLastMonth
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_MessageLogLastMonth == null) { m_MessageLogLastMonth = new RoutedUICommand(Resources.Commands.MessageLogLastMonth, "MessageLogLastMonth", typeof(Commands)); }
				}
				return m_MessageLogLastMonth;
			}
		}

		private static RoutedUICommand m_MessageLogLastWeek = null;
		public static RoutedUICommand MessageLogLastWeek
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_MessageLogLastWeek == null) { m_MessageLogLastWeek = new RoutedUICommand(Resources.Commands.MessageLogLastWeek, "MessageLogLastWeek", typeof(Commands)); }
				}
				return m_MessageLogLastWeek;
			}
		}

		private static RoutedUICommand m_MessageLogLastDay = null;
		public static RoutedUICommand MessageLogLastDay
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_MessageLogLastDay == null) { m_MessageLogLastDay = new RoutedUICommand(Resources.Commands.MessageLogLastDay, "MessageLogLastDay", typeof(Commands)); }
				}
				return m_MessageLogLastDay;
			}
		}

		private static RoutedUICommand m_Properties = null;
		public static RoutedUICommand Properties
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Properties == null) { m_Properties = new RoutedUICommand(Resources.Commands.Properties, "Properties", typeof(Commands)); }
				}
				return m_Properties;
			}
		}

        /// <summary>
        /// The last of the data-model commands; its text, like the rest of this group, comes from
        /// Resources.Commands.
        /// </summary>
        private static RoutedUICommand m_DomainServerConnectionSettings = null;
        public static RoutedUICommand DomainServerConnectionSettings
        {
            get
            {
                lock (m_SyncRoot)
                {
                    if (m_DomainServerConnectionSettings == null) { m_DomainServerConnectionSettings = new RoutedUICommand(Resources.Commands.DomainServerConnectionSettings, "DomainServerConnectionSettings", typeof(Commands)); }
                }
                return m_DomainServerConnectionSettings;
            }
        }
		#endregion

		#region #region public static ConfigTree Commands
		/// <summary>
		/// Start of the configuration-tree group. The grouping exists only in the region markers;
		/// these commands are built exactly like the ones above.
		/// </summary>
		private static RoutedUICommand m_NewFolder = null;
		public static RoutedUICommand NewFolder
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_NewFolder == null) { m_NewFolder = new RoutedUICommand(Resources.Commands.NewFolder, "NewFolder", typeof(Commands)); }
				}
				return m_NewFolder;
			}
		}

		private static RoutedUICommand m_NewAlarmPoint = null;
		public static RoutedUICommand NewAlarmPoint
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_NewAlarmPoint == null) { m_NewAlarmPoint = new RoutedUICommand(Resources.Commands.NewAlarmPoint, "NewAlarmPoint", typeof(Commands)); }
				}
				return m_NewAlarmPoint;
			}
		}

		private static RoutedUICommand m_InsertAlarmPoints = null;
		public static RoutedUICommand InsertAlarmPoints
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_InsertAlarmPoints == null) { m_InsertAlarmPoints = new RoutedUICommand(Resources.Commands.InsertAlarmPoints, "InsertAlarmPoints", typeof(Commands)); }
				}
				return m_InsertAlarmPoints;
			}
		}

		private static RoutedUICommand m_NewAlarmTree = null;
		public static RoutedUICommand NewAlarmTree
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_NewAlarmTree == null) { m_NewAlarmTree = new RoutedUICommand(Resources.Commands.NewAlarmTree, "NewAlarmTree", typeof(Commands)); }
				}
				return m_NewAlarmTree;
			}
		}
		#endregion

		#region #region public static ContextMenu Commands

		/// <summary>
		/// Unlike the commands above, Cut is built with a gesture collection, so pressing Ctrl+X
		/// within the focus scope of a matching CommandBinding invokes it.
		/// </summary>
		private static RoutedUICommand m_Cut = null;
		public static RoutedUICommand Cut
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Cut == null) 
					{
						// The collection is built inside the null check, so it is allocated only
						// when the command is first created.
						InputGestureCollection inputs = new InputGestureCollection();
						inputs.Add(new KeyGesture(Key.X, ModifierKeys.Control));
						// The four-argument constructor takes the gestures as the command's
						// InputGestures.
						m_Cut = new RoutedUICommand(Resources.Commands.Cut, "Cut", typeof(Commands), inputs); 
					}
				}
				return m_Cut;
			}
		}

		private static RoutedUICommand m_Copy = null;
		public static RoutedUICommand Copy
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Copy == null)
					{
						InputGestureCollection inputs = new InputGestureCollection();
						// Ctrl+C belongs to this command, which is a different object from
						// ApplicationCommands.Copy; bindings for one do not handle the other.
						inputs.Add(new KeyGesture(Key.C, ModifierKeys.Control));
						m_Copy = new RoutedUICommand(Resources.Commands.Copy, "Copy", typeof(Commands), inputs); 
					}
				}
				return m_Copy;
			}
		}

		private static RoutedUICommand m_Paste = null;
		public static RoutedUICommand Paste
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Paste == null)
					{
						InputGestureCollection inputs = new InputGestureCollection();
						inputs.Add(new KeyGesture(Key.V, ModifierKeys.Control));
						m_Paste = new RoutedUICommand(Resources.Commands.Paste, "Paste", typeof(Commands), inputs); 
					}
				}
				return m_Paste;
			}
		}

		/// <summary>
		/// Undo and Redo get no gestures, unlike Cut, Copy and Paste, so Ctrl+Z and Ctrl+Y reach
		/// them only through bindings made elsewhere.
		/// </summary>
		private static RoutedUICommand m_Undo = null;
		public static RoutedUICommand Undo
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Undo == null) { m_Undo = new RoutedUICommand(Resources.Commands.Undo, "Undo", typeof(Commands)); }
				}
				return m_Undo;
			}
		}

		private static RoutedUICommand m_Redo = null;
		public static RoutedUICommand Redo
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Redo == null) { m_Redo = new RoutedUICommand(Resources.Commands.Redo, "Redo", typeof(Commands)); }
				}
				return m_Redo;
			}
		}

		private static RoutedUICommand m_Add = null;
		public static RoutedUICommand Add
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Add == null) { m_Add = new RoutedUICommand(Resources.Commands.Add, "Add", typeof(Commands)); }
				}
				return m_Add;
			}
		}

		private static RoutedUICommand m_Edit = null;
		public static RoutedUICommand Edit
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Edit == null) { m_Edit = new RoutedUICommand(Resources.Commands.Edit, "Edit", typeof(Commands)); }
				}
				return m_Edit;
			}
		}

		private static RoutedUICommand m_Remove = null;
		public static RoutedUICommand Remove
		{
			get
			{
				lock (m_SyncRoot)
				{
					if (m_Remove == null) 
					{
						InputGestureCollection inputs = new InputGestureCollection();
						// A bare Delete key press, with no modifier, is the gesture for Remove.
						inputs.Add(new KeyGesture(Key.Delete));
						m_Remove = new RoutedUICommand(Resources.Commands.Remove, "Remove", typeof(Commands), inputs);
					}
				}
				return m_Remove;
            }
        }
        #endregion        

        /// <summary>
        /// SelectItem sits outside every region.
        /// </summary>
        private static RoutedUICommand m_SelectItem = null;
        public static RoutedUICommand SelectItem
        {
            get
            {
                lock (m_SyncRoot)
                {
                    // The only command whose text is a fixed literal rather than a
                    // Resources.Commands string, so its text is the same in every culture.
                    if (m_SelectItem == null) { m_SelectItem = new RoutedUICommand("SelectItem", "SelectItem", typeof(Commands)); }
                }
                return m_SelectItem;
            }
        }
    }
}
