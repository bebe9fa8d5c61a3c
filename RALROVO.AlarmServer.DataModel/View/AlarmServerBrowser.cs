/*
 * Acts as the view model of an alarm server browser window. It exposes bindable state for the
 * view: configuration, history, actual alarms, notification groups, layout, splitter sizes,
 * connection state and selection. It also exposes routed commands, each a private nested class
 * whose handlers cast their target back to this browser and read its selection or its
 * configuration's IsActive flag. Connecting goes from ConnectCommand to ConnectToServer, which
 * downloads the configuration under a progress dialog, rebuilds the data-layer browser and passes
 * it to SetAlarmServerBrowser; this binds the view objects and subscribes to connection changes.
 * DisconnectFromServer undoes this through UnsetAlarmServerBrowser. Settings are saved as a
 * snapshot of this browser and loaded back per server URI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALROVO.AlarmServer.ApplicationModel;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.AlarmServer.DataModel.Settings;
using RALROVO.AlarmServer.ServerAccess;
using RALROVO.AlarmServer.Shared.Data.Rights;
using RALROVO.ApplicationModel;
using RALROVO.Controls.Wpf;
using RALROVO.Core.Access.Client;
using RALROVO.Core.Access.Server;
using RALROVO.DataModel;
using RALROVO.Dialogs.Wpf;
using CommandModel = RALROVO.DataModel.CommandModel;
using Rights=RALROVO.AlarmServer.Shared.Data.Rights;
using ServerIdentity=RALROVO.Core.Access.Server.ServerIdentity;
using ViewModelBase=RALROVO.DataModel.ViewModelBase;

namespace RALROVO.AlarmServer.DataModel.View
{
    /// <summary>
    /// The view binds to the properties, and the nested commands act on the same instance.
    /// SetAlarmServerBrowser fills the view objects from a data-layer browser, and
    /// UnsetAlarmServerBrowser empties them again.
    /// </summary>
    public class AlarmServerBrowser : ViewModelBase
    {
        /// <summary>
        /// The data-layer browser that the view objects mirror. SetAlarmServerBrowser sets it, or
        /// ConnectToServer creates it on the first connect. UnsetAlarmServerBrowser does not clear
        /// it, so a later connect reuses the same object and replaces its configuration, history
        /// and actual alarms. AcknowledgeAlarmPoints and ResetAlarmPoints go through it, so it must
        /// be set before they are called.
        /// </summary>
        protected Data.AlarmServerBrowser m_AlarmServerBrowser;

        /// <summary>
        /// Each command property is assigned once in InitializeCommands from the constructor. The
        /// view binds to these instances.
        /// </summary>
        public CommandModel Connect { get; set; }
        public CommandModel Disconnect { get; set; }
        public CommandModel GetActualAlarms { get; set; }
        public CommandModel GetHistory { get; set; }
        public CommandModel ResetAlarm { get; set; }
        public CommandModel AcknowledgeAlarm { get; set; }
        public CommandModel Properties { get; set; }
        public CommandModel MessageLogGroup { get; set; }
        public CommandModel MessageLogLastMonth { get; set; }
        public CommandModel MessageLogLastWeek { get; set; }
        public CommandModel MessageLogLastDay { get; set; }
        public CommandModel LoadSettings { get; set; }
        public CommandModel SaveSettings { get; set; }
        public CommandModel SelectItem { get; set; }

        /// <summary>
        /// Builds one instance of each nested command class with this browser as its target, and
        /// then gathers them all into the inherited Commands array. This runs before
        /// SetAlarmServerBrowser in the constructor, so every command exists even when the browser
        /// starts with no data.
        /// </summary>
        private void InitializeCommands()
        {
            Connect = new ConnectCommand(this);
            Disconnect = new DisconnectCommand(this);
            GetActualAlarms = new GetActualAlarmsCommand(this);
            GetHistory = new GetHistoryCommand(this);
            ResetAlarm = new ResetAlarmCommand(this);
            AcknowledgeAlarm = new AcknowledgeAlarmCommand(this);
            Properties = new PropertiesCommand(this);
            MessageLogGroup = new MessageLogGroupCommand(this);
            MessageLogLastDay = new MessageLogLastDayCommand(this);
            MessageLogLastWeek = new MessageLogLastWeekCommand(this);
            MessageLogLastMonth = new MessageLogLastMonthCommand(this);
            LoadSettings = new LoadSettingsCommand(this);
            SaveSettings = new SaveSettingsCommand(this);
            SelectItem = new SelectItemCommand(this);
            // The array holds all fourteen commands, in an order that differs from the property
            // list. A new command must be created above and also listed here, or it will be
            // missing from Commands.
            this.Commands = new CommandModel[]
            {
                Connect,
                Disconnect,
                GetActualAlarms,
                GetHistory,
                ResetAlarm,
                AcknowledgeAlarm,
                Properties,
                MessageLogGroup,
                MessageLogLastDay,
                MessageLogLastWeek,
                MessageLogLastMonth,
                SelectItem,
                LoadSettings,
                SaveSettings
            };
        }

        /// <summary>
        /// Created up front, so bindings and the IsActive checks in the command handlers never meet
        /// a null configuration before the first connect. SetAlarmServerBrowser refills this same
        /// instance through SetAlarmServerConfiguration instead of replacing it.
        /// </summary>
        AlarmServerConfiguration m_AlarmServerConfiguration = new AlarmServerConfiguration();
        public AlarmServerConfiguration AlarmServerConfiguration
        {
            get { return m_AlarmServerConfiguration; }
            private set {
                m_AlarmServerConfiguration = value;
                RaisePropertyChanged("AlarmServerConfiguration");
            }
        }

        /// <summary>
        /// Created up front like the configuration. SetAlarmServerBrowser points it at the
        /// data-layer history, UnsetAlarmServerBrowser calls UnsetHistory on it, and
        /// GetHistoryCommand and ConnectToServer add queries to it.
        /// </summary>
        History m_History = new History();
        public History History
        {
            get { return m_History; }
            private set {
                m_History = value;
                RaisePropertyChanged("History");
            }
        }

        /// <summary>
        /// Created up front. It is linked to the data layer through SetActualAlarms and released
        /// through UnsetActualAlarms. GetActualAlarmsCommand and ConnectToServer add queries to it.
        /// </summary>
        ActualAlarms m_ActualAlarms = new ActualAlarms();
        public ActualAlarms ActualAlarms
        {
            get { return m_ActualAlarms; }
            private set
            {
                m_ActualAlarms = value;
                RaisePropertyChanged("ActualAlarms");
            }
        }

        /// <summary>
        /// ConnectToServer sets this to the server address it was given, whether or not the
        /// download finished.
        /// </summary>
        string m_Title;
        public string Title {
            get { return m_Title; }
            protected set {
                m_Title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Set to true when SetAlarmServerBrowser receives a non-null data browser, and back to
        /// false at the end of UnsetAlarmServerBrowser.
        /// </summary>
        bool m_DataLoaded;
        public bool DataLoaded {
            get { return m_DataLoaded; }
            protected set {
                m_DataLoaded = value;
                RaisePropertyChanged("DataLoaded");
            }
        }

        /// <summary>
        /// Copied from the alarm points updater each time the updater reports a ConnectionState
        /// change. DisconnectFromServer replaces it with a state built from false and an empty
        /// string.
        /// </summary>
        ConnectionState m_ConnectionState;
        public ConnectionState ConnectionState {
            get { return m_ConnectionState; }
            set {
                m_ConnectionState = value;
                RaisePropertyChanged("ConnectionState");
            }
        }

        /// <summary>
        /// SetAlarmServerBrowser fills this from the data-layer configuration, next to the
        /// configuration view object.
        /// </summary>
        NotificationGroups m_NotificationGroups = new NotificationGroups();
        public NotificationGroups NotificationGroups {
            get { return m_NotificationGroups; }
            set {
                m_NotificationGroups = value;
                RaisePropertyChanged("NotificationGroups");
            }
        }

        int m_PathCutLevel;
        public int PathCutLevel
        {
            get { return m_PathCutLevel; }
            set
            {
                m_PathCutLevel = value;
                RaisePropertyChanged("PathCutLevel");
            }
        }

        Layout m_Layout;
        public Layout Layout
        {
            get { return m_Layout; }
            set
            {
                m_Layout = value;
                RaisePropertyChanged("Layout");
            }
        }

        /// <summary>
        /// Both splitter rows start at one star each, so the top and bottom panes share the
        /// available height equally until the view or loaded settings change them. For example,
        /// with 600 pixels, each pane gets 300.
        /// </summary>
        GridLength m_SplitterTopHeight = new GridLength(1, GridUnitType.Star);
        public GridLength SplitterTopHeight
        {
            get { return m_SplitterTopHeight; }
            set {
                m_SplitterTopHeight = value;
                RaisePropertyChanged("SplitterTopHeight");
            }
        }

        /// <summary>
        /// Paired with SplitterTopHeight. Star values are relative, so a top of 2* and a bottom of
        /// 1* give the top two thirds of the height.
        /// </summary>
        GridLength m_SplitterBottomHeight = new GridLength(1, GridUnitType.Star);
        public GridLength SplitterBottomHeight
        {
            get { return m_SplitterBottomHeight; }
            set {
                m_SplitterBottomHeight = value;
                RaisePropertyChanged("SplitterBottomHeight");
            }
        }

        public DataGrid dgAlarmPoints { get; set; }

        ObservableCollection<DataModelBase> m_SelectedItems = new ObservableCollection<DataModelBase>();
        /// <summary>
        /// The items selected in the view: tree nodes and alarm points of the data layer. The view
        /// fills it, and the commands act on it.
        /// </summary>
        public ObservableCollection<DataModelBase> SelectedItems
        {
            get { return m_SelectedItems; }
        }

        DataModelBase m_SelectedItem;
        /// <summary>
        /// The item the view has focused, set by the view together with SelectedItems.
        /// </summary>
        public DataModelBase SelectedItem
        {
            get { return m_SelectedItem; }
            set
            {
                m_SelectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Works as a one-shot selection request to the view. SelectItemCommand sets it to a tree
        /// node and immediately back to null, so the value never stays set once the command has
        /// run.
        /// </summary>
        RALROVO.DataModel.TreeDataModel m_DoSelectItem;
        public RALROVO.DataModel.TreeDataModel DoSelectItem
        {
            get
            {
                return m_DoSelectItem;
            }
            set
            {
                m_DoSelectItem = value;
                RaisePropertyChanged("DoSelectItem");
            }
        }

        const String AlarmBrowserChangeMethod = "Alarm Browser";

        /// <summary>
        /// Starts an empty browser. SetAlarmServerBrowser ignores null, so DataLoaded stays false
        /// and the view objects stay unbound until ConnectToServer runs.
        /// </summary>
        public AlarmServerBrowser() : this(null)
        {
        }

        /// <summary>
        /// Commands are created first, and then the view objects are bound to the given data
        /// browser if one is passed in.
        /// </summary>
        public AlarmServerBrowser(Data.AlarmServerBrowser alarmServerBrowser)
        {
            InitializeCommands();
            SetAlarmServerBrowser(alarmServerBrowser);
        }

        /// <summary>
        /// Enabled only while no configuration is active. On execute, it asks for a connection
        /// profile and connects with the chosen identity.
        /// </summary>
        private class ConnectCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.Connect; }
            }

            public ConnectCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                // Starts as enabled, so a target that is not an AlarmServerBrowser leaves the
                // command enabled. Only an active configuration disables it.
                e.CanExecute = true;
                if (alarmServerBrowser != null &&
                    alarmServerBrowser.AlarmServerConfiguration.IsActive)
                {
                    e.CanExecute = false;
                }
            }

            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                // The dialog is limited to the "AlarmServer" server type and reads its profiles
                // from FileConnectionProfilesService. It is owned by the first application window.
                ConnectionDialog connectionDialog = new ConnectionDialog(new string[] { "AlarmServer" }, null);
                connectionDialog.ConnectionProfilesService = new FileConnectionProfilesService();
                connectionDialog.Owner = Application.Current.Windows[0];
                connectionDialog.Title = Resources.AlarmServerBrowser.DownloadTitle;
                if (connectionDialog.ShowDialog() == true)
                {
                    // Reads the identity under the same "AlarmServer" key that was passed to the
                    // dialog. With closeWhenFinished set to true, the progress dialog in
                    // ConnectToServer closes by itself when the download ends.
                    RALROVO.Dialogs.Wpf.ServerIdentity si = connectionDialog.SelectedConnectionProfile.GetServerIdentity("AlarmServer");
                    alarmServerBrowser.ConnectToServer(si.Address, si.UserName, si.Password, true);
                }
            }
        }

        /// <summary>
        /// The mirror image of ConnectCommand. It is enabled only while the configuration is
        /// active, so for a browser target exactly one of Connect and Disconnect is enabled at any
        /// time.
        /// </summary>
        private class DisconnectCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.Disconnect; }
            }

            public DisconnectCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;

                e.CanExecute = false;
                if (alarmServerBrowser.AlarmServerConfiguration.IsActive)
                {
                    e.CanExecute = true;
                }
            }

            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                alarmServerBrowser.DisconnectFromServer();
            }
        }

        private class GetActualAlarmsCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.GetActualAlarms; }
            }

            public GetActualAlarmsCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            /// <summary>
            /// Enabled as soon as one selected item could yield alarm points. A direct alarm point
            /// or tree item always qualifies. A folder, tree or root qualifies only if it holds at
            /// least one alarm point. The loop stops at the first match. For example, a selection
            /// of an empty folder followed by an alarm point fails on the folder and succeeds on
            /// the point. An empty selection leaves the command disabled.
            /// </summary>
            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;

                e.CanExecute = false;
                foreach (var item in alarmServerBrowser.SelectedItems)
                {
                    if (item is AlarmPoint || item is Data.AlarmTreeItem)
                    {
                        e.CanExecute = true;
                        break;
                    }
                    if (item is Data.AlarmTreeFolder &&
                        (item as Data.AlarmTreeFolder).GetAlarmPointsFromAlarmTreeFolder().Count > 0)
                    {
                        e.CanExecute = true;
                        break;
                    }
                    if (item is Data.AlarmTree &&
                        (item as Data.AlarmTree).GetAlarmPointsFromAlarmTree().Count > 0)
                    {
                        e.CanExecute = true;
                        break;
                    }
                    if (item is Data.AlarmTreesRoot &&
                        (item as Data.AlarmTreesRoot).GetAlarmPointsFromAlarmTreesRoot().Count > 0)
                    {
                        e.CanExecute = true;
                        break;
                    }
                }
            }

            /// <summary>
            /// Reuses the history dialog under the actual-alarms title. It defaults to the last
            /// hour and pre-fills the alarm point packages of the selection. On OK, it adds a query
            /// to ActualAlarms named after the selection, using the packages, period and range the
            /// user may have edited in the dialog.
            /// </summary>
            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                GetHistoryDialog getHistoryDialog = new GetHistoryDialog();
                getHistoryDialog.Title = Resources.GetHistoryDialog.GetActualAlarms;
                getHistoryDialog.Owner = Application.Current.Windows[0];
                getHistoryDialog.SelectedTimePeriod = TimePeriod.LastHour;
                getHistoryDialog.SelectedAlarmPointPackages = AlarmTreeHelpers.GetAlarmPointPackages(alarmServerBrowser.SelectedItems);
                if (getHistoryDialog.ShowDialog() == true)
                {
                    alarmServerBrowser.ActualAlarms.AddActualAlarmsQuery(
                        AlarmTreeHelpers.GetName(alarmServerBrowser.SelectedItems),
                        getHistoryDialog.SelectedAlarmPointPackages,
                        getHistoryDialog.SelectedTimePeriod,
                        getHistoryDialog.DateTimeFrom,
                        getHistoryDialog.DateTimeTo);
                }
            }
        }

        /// <summary>
        /// Uses the same selection gate as GetActualAlarmsCommand, but keeps the dialog's own title
        /// and sends the query to History instead of ActualAlarms.
        /// </summary>
        private class GetHistoryCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.GetHistory; }
            }

            public GetHistoryCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;

                e.CanExecute = false;
                foreach (var item in alarmServerBrowser.SelectedItems)
                {
                    if (item is AlarmPoint || item is Data.AlarmTreeItem)
                    {
                        e.CanExecute = true;
                        break;
                    }
                    if (item is Data.AlarmTreeFolder &&
                        (item as Data.AlarmTreeFolder).GetAlarmPointsFromAlarmTreeFolder().Count > 0)
                    {
                        e.CanExecute = true;
                        break;
                    }
                    if (item is Data.AlarmTree &&
                        (item as Data.AlarmTree).GetAlarmPointsFromAlarmTree().Count > 0)
                    {
                        e.CanExecute = true;
                        break;
                    }
                    if (item is Data.AlarmTreesRoot &&
                        (item as Data.AlarmTreesRoot).GetAlarmPointsFromAlarmTreesRoot().Count > 0)
                    {
                        e.CanExecute = true;
                        break;
                    }
                }
            }

            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                GetHistoryDialog getHistoryDialog = new GetHistoryDialog();
                getHistoryDialog.Owner = Application.Current.Windows[0];
                getHistoryDialog.SelectedTimePeriod = TimePeriod.LastHour;
                getHistoryDialog.SelectedAlarmPointPackages = AlarmTreeHelpers.GetAlarmPointPackages(alarmServerBrowser.SelectedItems);
                if (getHistoryDialog.ShowDialog() == true)
                {
                    alarmServerBrowser.History.AddHistoryQuery(
                        AlarmTreeHelpers.GetName(alarmServerBrowser.SelectedItems),
                        getHistoryDialog.SelectedAlarmPointPackages,
                        getHistoryDialog.SelectedTimePeriod,
                        getHistoryDialog.DateTimeFrom,
                        getHistoryDialog.DateTimeTo);
                }
            }
        }

        /// <summary>
        /// Enabled whenever there is a focused item of any type.
        /// </summary>
        private class ResetAlarmCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.ResetAlarm; }
            }

            public ResetAlarmCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;

                e.CanExecute = false;
                if (alarmServerBrowser.SelectedItem != null)
                {
                    e.CanExecute = true;
                }
            }

            /// <summary>
            /// Acts on the whole SelectedItems collection, not only the focused item. It gathers
            /// alarm points through AlarmTreeHelpers.GetAlarmPoints into a new list and forwards
            /// them to ResetAlarmPoints.
            /// </summary>
            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                if (alarmServerBrowser != null)
                {
                    List<AlarmPoint> alarmPoints = new List<AlarmPoint>();
                    AlarmTreeHelpers.GetAlarmPoints(alarmServerBrowser.SelectedItems, alarmPoints);
                    alarmServerBrowser.ResetAlarmPoints(alarmPoints);
                }
            }
        }

        /// <summary>
        /// Uses the same gate as ResetAlarmCommand: any focused item enables it. On execute, alarm
        /// points are gathered from all selected items and passed to AcknowledgeAlarmPoints.
        /// </summary>
        private class AcknowledgeAlarmCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.AcknowledgeAlarm; }
            }

            public AcknowledgeAlarmCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;

                e.CanExecute = false;
                if (alarmServerBrowser.SelectedItem != null)
                {
                    e.CanExecute = true;
                }
            }

            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                if (alarmServerBrowser != null)
                {
                    List<AlarmPoint> alarmPoints = new List<AlarmPoint>();
                    AlarmTreeHelpers.GetAlarmPoints(alarmServerBrowser.SelectedItems, alarmPoints);
                    alarmServerBrowser.AcknowledgeAlarmPoints(alarmPoints);
                }
            }
        }

        private class PropertiesCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.Properties; }
            }

            public PropertiesCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            /// <summary>
            /// Enabled only when exactly one item is selected and the focused item is either a
            /// non-root tree node or an alarm point. For example, with two items selected the
            /// command stays disabled, even if the focused one is an alarm point.
            /// </summary>
            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                RALROVO.DataModel.TreeDataModel treeDataModel = alarmServerBrowser.SelectedItem as RALROVO.DataModel.TreeDataModel;
                AlarmPoint alarmPoint = alarmServerBrowser.SelectedItem as AlarmPoint;
                e.CanExecute = false;
                if (treeDataModel != null &&
                    alarmServerBrowser.SelectedItems.Count == 1 &&
                    !treeDataModel.IsRoot)
                {
                    e.CanExecute = true;
                }
                if (alarmPoint != null &&
                    alarmServerBrowser.SelectedItems.Count == 1)
                {
                    e.CanExecute = true;
                }
            }

            /// <summary>
            /// An alarm point takes precedence, whether it is selected directly or reached through
            /// an alarm tree item, and it opens the alarm point dialog. Any other tree node opens
            /// the tree item dialog, which receives the alarm point permission prototypes.
            /// </summary>
            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                AlarmPoint alarmPoint = null;
                alarmPoint = alarmServerBrowser.SelectedItem as AlarmPoint;
                if (alarmPoint == null &&
                    alarmServerBrowser.SelectedItem is Data.AlarmTreeItem)
                {
                    alarmPoint = (alarmServerBrowser.SelectedItem as Data.AlarmTreeItem).AlarmPoint;
                }
                if (alarmPoint != null)
                {
                    Window alarmPointPropertiesDialog = new AlarmPointPropertiesDialog(alarmPoint, true);
                    alarmPointPropertiesDialog.Owner = Application.Current.Windows[0];
                    alarmPointPropertiesDialog.ShowDialog();
                }
                else if (alarmServerBrowser.SelectedItem is RALROVO.DataModel.TreeDataModel)
                {
                    Window treeItemPropertiesDialog = new TreeItemPropertiesDialog(
                        alarmServerBrowser.SelectedItem as RALROVO.DataModel.TreeDataModel,
                        null,
                        null,
                        Rights.AlarmPointPermissionItem.AllAvailablePermissionItemPrototypes,
                        true);
                    treeItemPropertiesDialog.Owner = Application.Current.Windows[0];
                    treeItemPropertiesDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Enabled when the focused item is an alarm point or an alarm tree item.
        /// </summary>
        private class MessageLogGroupCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.MessageLogGroup; }
            }

            public MessageLogGroupCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                RALROVO.DataModel.TreeDataModel treeDataModel = alarmServerBrowser.SelectedItem as RALROVO.DataModel.TreeDataModel;
                AlarmPoint alarmPoint = alarmServerBrowser.SelectedItem as AlarmPoint;
                e.CanExecute = false;
                if (alarmPoint != null ||
                    treeDataModel is Data.AlarmTreeItem)
                {
                    e.CanExecute = true;
                }
            }

            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
            }
        }

        /// <summary>
        /// Opens the message log for the focused alarm point over the last day. The gate is the
        /// same as in the other message log commands.
        /// </summary>
        private class MessageLogLastDayCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.MessageLogLastDay; }
            }

            public MessageLogLastDayCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                RALROVO.DataModel.TreeDataModel treeDataModel = alarmServerBrowser.SelectedItem as RALROVO.DataModel.TreeDataModel;
                AlarmPoint alarmPoint = alarmServerBrowser.SelectedItem as AlarmPoint;
                e.CanExecute = false;
                if (alarmPoint != null ||
                    treeDataModel is Data.AlarmTreeItem)
                {
                    e.CanExecute = true;
                }
            }

            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                AlarmPoint alarmPoint = null;
                alarmPoint = alarmServerBrowser.SelectedItem as AlarmPoint;
                // This fallback relies on the gate in OnCanExecute: when the focused item is not
                // an AlarmPoint, the command is enabled only if the item is an AlarmTreeItem, and
                // that item supplies the point.
                if (alarmPoint == null)
                {
                    alarmPoint = (alarmServerBrowser.SelectedItem as Data.AlarmTreeItem).AlarmPoint;
                }
                // This dialog is owned by Application.Current.MainWindow. It is filtered by the
                // resolved point's Id together with the period.
                MessageLogDialog messageLogDialog = new MessageLogDialog
                {
                    Owner = Application.Current.MainWindow
                };
                messageLogDialog.SetAlarmPointIdsFilter(TimePeriod.LastDay, alarmPoint.Id);
                messageLogDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Same as MessageLogLastDayCommand, except that the log filter uses TimePeriod.LastWeek.
        /// </summary>
        private class MessageLogLastWeekCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.MessageLogLastWeek; }
            }

            public MessageLogLastWeekCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                RALROVO.DataModel.TreeDataModel treeDataModel = alarmServerBrowser.SelectedItem as RALROVO.DataModel.TreeDataModel;
                AlarmPoint alarmPoint = alarmServerBrowser.SelectedItem as AlarmPoint;
                e.CanExecute = false;
                if (alarmPoint != null ||
                    treeDataModel is Data.AlarmTreeItem)
                {
                    e.CanExecute = true;
                }
            }

            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                AlarmPoint alarmPoint = null;
                alarmPoint = alarmServerBrowser.SelectedItem as AlarmPoint;
                if (alarmPoint == null)
                {
                    alarmPoint = (alarmServerBrowser.SelectedItem as Data.AlarmTreeItem).AlarmPoint;
                }
                MessageLogDialog messageLogDialog = new MessageLogDialog
                {
                    Owner = Application.Current.MainWindow
                };
                messageLogDialog.SetAlarmPointIdsFilter(TimePeriod.LastWeek, alarmPoint.Id);
                messageLogDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Same as MessageLogLastDayCommand, except that the log filter uses TimePeriod.LastMonth.
        /// </summary>
        private class MessageLogLastMonthCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.MessageLogLastMonth; }
            }

            public MessageLogLastMonthCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                RALROVO.DataModel.TreeDataModel treeDataModel = alarmServerBrowser.SelectedItem as RALROVO.DataModel.TreeDataModel;
                AlarmPoint alarmPoint = alarmServerBrowser.SelectedItem as AlarmPoint;
                e.CanExecute = false;
                if (alarmPoint != null ||
                    treeDataModel is Data.AlarmTreeItem)
                {
                    e.CanExecute = true;
                }
            }

            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                AlarmPoint alarmPoint = null;
                alarmPoint = alarmServerBrowser.SelectedItem as AlarmPoint;
                if (alarmPoint == null)
                {
                    alarmPoint = (alarmServerBrowser.SelectedItem as Data.AlarmTreeItem).AlarmPoint;
                }
                MessageLogDialog messageLogDialog = new MessageLogDialog
                {
                    Owner = Application.Current.MainWindow
                };
                messageLogDialog.SetAlarmPointIdsFilter(TimePeriod.LastMonth, alarmPoint.Id);
                messageLogDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Enabled only while the configuration is active. LoadSettingsForConnection needs the
        /// identity of the current server to find its settings.
        /// </summary>
        private class LoadSettingsCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.LoadSettings; }
            }

            public LoadSettingsCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;

                e.CanExecute = false;
                if (alarmServerBrowser.AlarmServerConfiguration.IsActive)
                {
                    e.CanExecute = true;
                }
            }

            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                alarmServerBrowser.LoadSettingsForConnection();
            }
        }

        /// <summary>
        /// Enabled only while the configuration is active. On execute, it saves a settings snapshot
        /// of this browser.
        /// </summary>
        private class SaveSettingsCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.SaveSettings; }
            }

            public SaveSettingsCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;

                e.CanExecute = false;
                if (alarmServerBrowser.AlarmServerConfiguration.IsActive)
                {
                    e.CanExecute = true;
                }
            }

            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                // Loading first lets AddOrReplaceSettings work on the stored set, so the save
                // writes the existing entries back together with the new snapshot of this browser.
                AlarmServerBrowserSettingsManager settingsManager = new AlarmServerBrowserSettingsManager();
                settingsManager.LoadSettings();
                settingsManager.AddOrReplaceSettings(new AlarmServerBrowserSettings(alarmServerBrowser));
                settingsManager.SaveSettings();
            }
        }

        private class SelectItemCommand : CommandModel
        {
            public override RoutedCommand Command
            {
                get { return DataModel.Commands.SelectItem; }
            }

            public SelectItemCommand(ViewModelBase viewModelBaseTarget)
                : base(viewModelBaseTarget)
            {

            }

            /// <summary>
            /// Always enabled, even when the target is not an AlarmServerBrowser.
            /// </summary>
            public override void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;

                e.CanExecute = true;
            }

            public override void OnExecute(Object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                AlarmServerBrowser alarmServerBrowser = target as AlarmServerBrowser;
                // The command parameter is cast to a tree node; any other parameter type becomes
                // null. Setting the value raises PropertyChanged so the view can select that node.
                // Resetting it to null right afterwards means the next request produces a fresh
                // value change, even for the same node.
                alarmServerBrowser.DoSelectItem = e.Parameter as RALROVO.DataModel.TreeDataModel;
                alarmServerBrowser.DoSelectItem = null;
            }
        }

        /// <summary>
        /// Does nothing when given null. Otherwise it points History, ActualAlarms,
        /// NotificationGroups and AlarmServerConfiguration at the data objects. It then subscribes
        /// to connection state changes, keeps the reference and marks the data as loaded.
        /// </summary>
        public void SetAlarmServerBrowser(Data.AlarmServerBrowser alarmServerBrowser)
        {
            if (alarmServerBrowser != null)
            {
                History.SetHistory(alarmServerBrowser.History);
                ActualAlarms.SetActualAlarms(alarmServerBrowser.ActualAlarms);
                NotificationGroups.SetAlarmServerConfiguration(alarmServerBrowser.AlarmServerConfiguration);
                AlarmServerConfiguration.SetAlarmServerConfiguration(alarmServerBrowser.AlarmServerConfiguration);
                // This subscription is removed in UnsetAlarmServerBrowser. Calling this method
                // again with a data browser that still has the same updater adds a second handler.
                alarmServerBrowser.AlarmServerConfiguration.AlarmPointsUpdater.PropertyChanged += AlarmPointsUpdater_PropertyChanged;
                m_AlarmServerBrowser = alarmServerBrowser;
                DataLoaded = true;
            }
        }

        /// <summary>
        /// Takes points only from alarm tree items and from alarm points that are selected
        /// directly; folders, trees and roots add nothing. Duplicates are kept. For example,
        /// selecting tree item A, folder F and point B returns A's point followed by B. If B is
        /// also A's point, it appears twice.
        /// </summary>
        public System.Collections.Generic.IList<AlarmPoint> GetSelectedAlarmPoints()
        {
            List<AlarmPoint> alarmPoints = new List<AlarmPoint>();
            foreach (var item in this.SelectedItems)
            {
                if (item is Data.AlarmTreeItem)
                {
                    alarmPoints.Add((item as Data.AlarmTreeItem).AlarmPoint);
                }
                    
                if (item is AlarmPoint)
                {
                    alarmPoints.Add(item as AlarmPoint);
                }
            }

            return alarmPoints;
        }

        /// <summary>
        /// Releases the view objects in this order: history, actual alarms, the updater
        /// subscription, then the configuration, with a console trace before each step. Each step
        /// is skipped when its object is null. m_AlarmServerBrowser itself is kept for the next
        /// connect.
        /// </summary>
        public void UnsetAlarmServerBrowser()
        {
            System.Console.WriteLine("View/AlarmServerBrowser: UnsetHistory()");
            if (this.History != null)
            {
                this.History.UnsetHistory();
            }
            System.Console.WriteLine("View/AlarmServerBrowser: UnsetActualAlarms()");
            if (this.ActualAlarms != null)
            {
                this.ActualAlarms.UnsetActualAlarms();
            }
            System.Console.WriteLine("View/AlarmServerBrowser: m_AlarmServerBrowser");
            // The whole chain is checked because this can run before any data browser or updater
            // has been set.
            if (m_AlarmServerBrowser != null && 
                m_AlarmServerBrowser.AlarmServerConfiguration != null &&
                m_AlarmServerBrowser.AlarmServerConfiguration.AlarmPointsUpdater != null)
            {
                m_AlarmServerBrowser.AlarmServerConfiguration.AlarmPointsUpdater.PropertyChanged -= AlarmPointsUpdater_PropertyChanged;
            }
            System.Console.WriteLine("View/AlarmServerBrowser: AlarmServerConfiguration");
            if (this.AlarmServerConfiguration != null)
            {
                this.AlarmServerConfiguration.ClearAlarmServerConfiguration();
            }
            DataLoaded = false;
        }

        /// <summary>
        /// Only reacts to ConnectionState changes from the updater and copies the updater's current
        /// state. All other property names are ignored.
        /// </summary>
        private void AlarmPointsUpdater_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ConnectionState")
            {
                this.ConnectionState = (sender as AlarmPointsUpdater).ConnectionState;
            }
        }

        /// <summary>
        /// Forwards the points to the data-layer configuration. Requires a data browser set by
        /// SetAlarmServerBrowser or ConnectToServer.
        /// </summary>
        public void AcknowledgeAlarmPoints(IList<AlarmPoint> alarmPoints)
        {
            m_AlarmServerBrowser.AlarmServerConfiguration.AcknowledgeAlarmPoints(alarmPoints);
        }

        /// <summary>
        /// Forwards the points to the data-layer configuration, like AcknowledgeAlarmPoints, with
        /// the same requirement.
        /// </summary>
        public void ResetAlarmPoints(IList<AlarmPoint> alarmPoints)
        {
            m_AlarmServerBrowser.AlarmServerConfiguration.ResetAlarmPoints(alarmPoints);
        }
        
        /// <summary>
        /// Stops any running update, and then downloads the server configuration under a modal
        /// progress dialog. On success, it rebuilds the configuration, updater, history and actual
        /// alarms of the data browser, binds them, activates all alarm points and starts updating.
        /// It then seeds both History and ActualAlarms with a query over the whole alarm tree for
        /// the last hour. Title is set to the address in every case.
        /// </summary>
        public void ConnectToServer(string address, string userName, string password, bool closeWhenFinished)
        {
            AlarmServerConfigurationDownloadWorker alarmServerConfigDownloadWorker = null;
            Data.AlarmServerBrowser alarmServerBrowser = m_AlarmServerBrowser;
            // Updates of the previous configuration are stopped first, so they do not keep running
            // while their data objects are replaced below.
            if (this.AlarmServerConfiguration.IsActive)
            {
                this.AlarmServerConfiguration.StopUpdate();
            }
            if (alarmServerBrowser == null)
            {
                alarmServerBrowser = new Data.AlarmServerBrowser();
                m_AlarmServerBrowser = alarmServerBrowser;
            }
            // The password is kept as plain text, both in the identity stored on the new
            // configuration and in the client credentials.
            ServerIdentity serverIdentity = new ServerIdentity(address, userName, new PasswordEntry(PasswordEncoding.PlainText, password));
            // The address must be an absolute URI here; new Uri throws UriFormatException for a
            // malformed address before any dialog opens.
            AlarmServerClient alarmServerClient1 = new AlarmServerClient("AlarmServerAccess", new Uri(address), true);
            GenericServerClient alarmServerClient2 = alarmServerClient1;
            ServerCredentials serverCredentials = new ServerCredentials { Name = userName, Password = password, PasswordEncoding = PasswordEncoding.PlainText };
            alarmServerClient2.Credentials = serverCredentials;
            alarmServerConfigDownloadWorker = new AlarmServerConfigurationDownloadWorker(alarmServerClient1);
            // The download worker runs inside a group work item. The progress dialog blocks until
            // the worker finishes or the dialog is closed.
            ProgressDialogV2 progressDialog = new ProgressDialogV2(new GroupWorkItem(alarmServerConfigDownloadWorker));
            progressDialog.Owner = Application.Current.Windows[0];
            progressDialog.Width = 300;
            progressDialog.CloseWhenFinished = closeWhenFinished;
            // The block runs only when the dialog ends with a true result. Otherwise none of the
            // new objects are built and the data browser keeps its previous objects.
            if (progressDialog.ShowDialog() == true &&
                progressDialog.DialogResult == true)
            {
                Core.AlarmServerConfiguration alarmServerConfiguration = new Core.AlarmServerConfiguration();
                alarmServerConfiguration.AlarmServerIdentity = serverIdentity;
                // The core configuration is filled from the downloaded data and carries the server
                // identity. The updater is built from that same identity.
                alarmServerConfiguration.UpdateFromAlarmServerConfiguration(alarmServerConfigDownloadWorker.Data);
                AlarmPointsUpdater alarmPointsUpdater = new AlarmPointsUpdater(alarmServerConfiguration.AlarmServerIdentity);
                alarmServerBrowser.AlarmServerConfiguration = new Data.AlarmServerConfiguration(alarmServerConfiguration, alarmPointsUpdater);
                alarmServerBrowser.History = new Data.History(alarmServerBrowser.AlarmServerConfiguration, alarmPointsUpdater);
                // The data browser's configuration, history and actual alarms are replaced before
                // SetAlarmServerBrowser, so the view objects bind to the new instances and the
                // subscription goes to the new updater.
                alarmServerBrowser.ActualAlarms = new Data.History(alarmServerBrowser.AlarmServerConfiguration, alarmPointsUpdater);
                SetAlarmServerBrowser(alarmServerBrowser);
                // Alarm points are activated on the data configuration before updating starts on
                // the view configuration, which was just bound to it.
                alarmServerBrowser.AlarmServerConfiguration.ActivateAllAlarmPoints();
                AlarmServerConfiguration.StartUpdate();

                // The alarm tree root is wrapped in a list so the helpers that take a selection
                // can turn the whole tree into packages and a query name.
                List<Data.AlarmTreesRoot> alarmTreesRoot = new List<Data.AlarmTreesRoot> { alarmServerBrowser.AlarmServerConfiguration.AlarmTrees };
                List<AlarmPointsPackage> alarmPointsPackages =
                    AlarmTreeHelpers.GetAlarmPointPackages(alarmTreesRoot);
                // Uses an explicit From range of one hour: TimeSpan(0, 1, 0, 0) is zero days and
                // one hour. At UtcNow T, the query covers T minus one hour up to T. The second
                // UtcNow is read separately, so the end can lie a moment after T.
                History.AddHistoryQuery(
                    AlarmTreeHelpers.GetName(new List<Data.AlarmTreesRoot> { alarmServerBrowser.AlarmServerConfiguration.AlarmTrees }),
                    alarmPointsPackages,
                    TimePeriod.From,
                    DateTime.UtcNow - new TimeSpan(0, 1, 0, 0),
                    DateTime.UtcNow);
                // Seeds ActualAlarms with the same packages and the same one-hour range as the
                // history query above.
                ActualAlarms.AddActualAlarmsQuery(
                    AlarmTreeHelpers.GetName(new List<Data.AlarmTreesRoot> { alarmServerBrowser.AlarmServerConfiguration.AlarmTrees }),
                    alarmPointsPackages,
                    TimePeriod.From,
                    DateTime.UtcNow - new TimeSpan(0, 1, 0, 0),
                    DateTime.UtcNow);
            }
            Title = address;
        }

        /// <summary>
        /// Releases the view objects first and then reports a disconnected state with an empty
        /// text. The console lines trace each step.
        /// </summary>
        public void DisconnectFromServer()
        {
            System.Console.WriteLine("View/AlarmServerBrowser: UnsetAlarmServerBrowser()");
            UnsetAlarmServerBrowser();
            System.Console.WriteLine("View/AlarmServerBrowser: ConnectionState");
            ConnectionState = new ConnectionState(false, string.Empty);
        }

        /// <summary>
        /// Runs only when the settings file loads. GetSettingsForUri then looks up the entry for
        /// the current server, and Update applies it to this browser.
        /// </summary>
        public void LoadSettingsForConnection()        
        {
            AlarmServerBrowserSettingsManager settingsManager = new AlarmServerBrowserSettingsManager();
            if (settingsManager.LoadSettings())
            {
                // Settings are stored per server URI. This needs an identity on the current
                // configuration, which is why the command is enabled only while the configuration
                // is active. A server with no saved settings keeps the current view settings too.
                AlarmServerBrowserSettings settings = settingsManager.GetSettingsForUri(AlarmServerConfiguration.AlarmServerIdentity.Uri);
                if (settings != null)
                {
                    settings.Update(this);
                }
            }
        }
    }
}
