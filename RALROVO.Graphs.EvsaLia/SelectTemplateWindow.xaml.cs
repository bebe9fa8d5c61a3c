/*
 * Lists the *.bgtpl chart template files found for the domains in an exported data point file, and
 * lets the user create, edit, delete or pick one. Setting ExportedDataPointsFile starts the chain:
 * it loads the XML, collects the domain directories (and one station directory when there is only
 * one station), then rescans the disk into the bound Templates list. The New, Edit and Delete
 * handlers change files through the XML serializer and then rescan. OK and double-click only raise
 * OpenChartWindow, so the host reads SelectedTemplate or SelectedTemplateFullFileName.
 * ExportedDataPointsFile must be set before any handler that rescans, because DomainDirectoryPaths
 * is null until then.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;

using RALROVO.Controls.Wpf;
using RALROVO.Controls.Wpf.Validators;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.Persistence.Xml;

using RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel;
using RALROVO.Graphs.EvsaLia.TemplateDataModel;

namespace RALROVO.Graphs.EvsaLia
{
    public partial class SelectTemplateWindow : Window
    {
        /// <summary>
        /// Bound list of the template files on disk; RefreshTemplates clears and refills it with
        /// new FileInfo objects on each scan.
        /// </summary>
        private ObservableCollection<FileInfo> m_Templates = new ObservableCollection<FileInfo>();
        /// <summary>
        /// Null until ExportedDataPointsFile is set; it then holds one DirPath per domain, in file
        /// order.
        /// </summary>
        private List<string> m_DomainDirectoryPaths;
        /// <summary>
        /// Empty means no single station was found; GetTemplateDirectory tests for exactly
        /// string.Empty, not null.
        /// </summary>
        private string m_StationDirectoryPath = string.Empty;
        private string m_ExportedDataPointsFile;
        private ExportedDataPoints m_ExportedDataPoints;

        /// <summary>
        /// Raised with plain EventArgs; the window does not close itself when this fires.
        /// </summary>
        public event EventHandler OpenChartWindow;

        #region Properties

        public ObservableCollection<FileInfo> Templates
        {
            get { return m_Templates; }
        }

        public List<string> DomainDirectoryPaths
        {
            get { return m_DomainDirectoryPaths; }
            private set { m_DomainDirectoryPaths = value; }
        }
        public string StationDirectoryPath
        {
            get { return m_StationDirectoryPath; }
            private set { m_StationDirectoryPath = value; }
        }

        public String ExportedDataPointsFile
        {
            get { return m_ExportedDataPointsFile; }
            set 
            { 
                // The order matters: the domain scan needs the loaded data, and the rescan needs
                // the domain paths, which also resets StationDirectoryPath.
                m_ExportedDataPointsFile = value;
                ExportedDataPoints = LoadExportedDataPoints(ExportedDataPointsFile);
                DomainDirectoryPaths = GetDomainDirectoryPaths(ExportedDataPoints);
                RefreshTemplates(DomainDirectoryPaths);
            }
        }
        public ExportedDataPoints ExportedDataPoints
        {
            get { return m_ExportedDataPoints; }
            private set { m_ExportedDataPoints = value; }
        }

        /// <summary>
        /// Parses the selected file again on every read, so each call returns a new Template;
        /// returns null when nothing is selected.
        /// </summary>
        public Template SelectedTemplate
        {
            get
            {
                if (lvTemplates.SelectedItem != null)
                {
                    return LoadTemplate((lvTemplates.SelectedItem as FileInfo).FullName);
                }

                return null;
            }
        }

        /// <summary>
        /// Returns String.Empty rather than null when nothing is selected.
        /// </summary>
        public String SelectedTemplateFullFileName
        {
            get
            {
                if (lvTemplates.SelectedItem != null)
                {
                    return (lvTemplates.SelectedItem as FileInfo).FullName;
                }

                return String.Empty;
            }
        }
        #endregion


        #region Construction

        public SelectTemplateWindow()
        {
            InitializeComponent();

            // Lets the XAML bind to this window's own properties, such as Templates.
            this.DataContext = this;
        }

        /// <summary>
        /// Registers the data point and group types under their type GUIDs so the serializer can
        /// create those elements, then reads the root element.
        /// </summary>
        public ExportedDataPoints LoadExportedDataPoints(string exportedDataPointsFile)
        {
            RalrovoXmlSerializer serializer = new RalrovoXmlSerializer(exportedDataPointsFile, null);
            serializer.AddAbstractType(RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.DataPoint.SerializationTypeGuid, typeof(RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.DataPoint));
            serializer.AddAbstractType(RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.Group.SerializationTypeGuid, typeof(RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.Group));
            return serializer.ReadRoot<ExportedDataPoints>(RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.ExportedDataPoints.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.ExportedDataPoints.XML_NODE_exportedDataPoints);
        }
        /// <summary>
        /// Adds one path per domain, keeping duplicates. Only one domain holding exactly one
        /// station yields a station path. For example, DirPath "C:\Data\" and station "North" give
        /// "C:\Data\North"; TrimEnd stops a doubled backslash.
        /// </summary>
        private List<string> GetDomainDirectoryPaths(ExportedDataPoints exportedDataPoints)
        {
            List<string> domainDirectories = new List<string>();
            // Cleared first so a station found for a previously loaded file does not stay active.
            StationDirectoryPath = string.Empty;

            foreach (Domain domain in exportedDataPoints.Items)
            {
                domainDirectories.Add(domain.DirPath);
            }

            //If there is only one domain and only one sub-station --> set StationDirectory to the station inside the domain
            if (domainDirectories.Count == 1)
            {
                // The list holds only paths, so Items is walked again to reach the domain object
                // and its stations.
                var domainEnumerator = exportedDataPoints.Items.GetEnumerator();
                if (domainEnumerator.MoveNext())
                {
                    var domain = domainEnumerator.Current;
                    var stationEnumerator = domain.Items.GetEnumerator();
                    if (stationEnumerator.MoveNext())
                    {
                        var station = stationEnumerator.Current;
                        // A second MoveNext that succeeds means there are several stations, and
                        // the path stays empty.
                        if (!stationEnumerator.MoveNext())
                        {
                            StationDirectoryPath = domain.DirPath.TrimEnd('\\') + @"\" + station.Name;
                        }
                    }
                }
            }

            return domainDirectories;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Chooses where a new template is saved: the single station folder first, then the single
        /// domain folder, otherwise the executable's folder. RefreshTemplates scans each of these,
        /// so a saved template shows up in the list.
        /// </summary>
        private string GetTemplateDirectory()
        {
            if (StationDirectoryPath != string.Empty)
            {
                return StationDirectoryPath;
            }
            if (DomainDirectoryPaths.Count == 1)
            {
                return DomainDirectoryPaths[0];
            }

            return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        }

        /// <summary>
        /// Scans every domain folder recursively for *.bgtpl files. A template saved inside a
        /// station folder is still listed because that folder lies under its domain. With no domain or
        /// several, the executable's folder, where new templates are then saved, is scanned too.
        /// </summary>
        public void RefreshTemplates(List<string> domainDirectoryPaths)
        {
            Templates.Clear();

            foreach (var domainDirectory in domainDirectoryPaths)
            {
                DirectoryInfo di = new DirectoryInfo(domainDirectory);
                // AllDirectories also reaches station subfolders; GetFiles throws
                // DirectoryNotFoundException if a domain folder does not exist.
                foreach (var file in di.GetFiles("*.bgtpl", SearchOption.AllDirectories))
                {
                    Templates.Add(file);
                }
            }

            // The executable folder is scanned only at its top level, matching where
            // GetTemplateDirectory saves in this case.
            if (domainDirectoryPaths.Count != 1)
            {
                DirectoryInfo executableDirectory = new DirectoryInfo(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));
                foreach (var file in executableDirectory.GetFiles("*.bgtpl", SearchOption.TopDirectoryOnly))
                {
                    Templates.Add(file);
                }
            }
        }
        /// <summary>
        /// Compares full paths exactly, with case mattering; no match leaves the selection as it
        /// was. If the same path is listed twice, the later entry ends up selected.
        /// </summary>
        public void TrySelectTemplate(string templateFullFileName)
        {
            foreach (FileInfo templateFileInfo in Templates)
            {
                if (templateFileInfo.FullName == templateFullFileName)
                {
                    lvTemplates.SelectedItem = templateFileInfo;
                }
            }
        }
        /// <summary>
        /// Registers Line and Bar under their type GUIDs so the abstract visualization elements
        /// inside a template can be rebuilt.
        /// </summary>
        public static Template LoadTemplate(string fileName)
        {
            RalrovoXmlSerializer serializer = new RalrovoXmlSerializer(fileName, null);
            serializer.AddAbstractType(RALROVO.Graphs.EvsaLia.TemplateDataModel.Line.SerializationTypeGuid, typeof(RALROVO.Graphs.EvsaLia.TemplateDataModel.Line));
            serializer.AddAbstractType(RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.SerializationTypeGuid, typeof(RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar));
            return serializer.ReadRoot<Template>(RALROVO.Graphs.EvsaLia.TemplateDataModel.Template.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.Template.XML_NODE_chartTemplate);
        }
        /// <summary>
        /// Writes the template with the same namespace and root node name that LoadTemplate reads,
        /// so saved files load back.
        /// </summary>
        public void SaveTemplate(string fileName, Template chartTemplate)
        {
            RalrovoXmlSerializer serializer = new RalrovoXmlSerializer(fileName, null);
            serializer.WriteRoot(RALROVO.Graphs.EvsaLia.TemplateDataModel.Template.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.Template.XML_NODE_chartTemplate, chartTemplate);
        }

        private void OnOpenChartWindow()
        {
            if (OpenChartWindow != null)
            {
                OpenChartWindow(this, new EventArgs());
            }
        }
        #endregion 


        #region Event Handling
        /// <summary>
        /// Both dialogs must return true before anything is written. The name passes
        /// FileNameValidator and is joined to the target folder, for example "Pumps" with
        /// "C:\Data\North" gives "C:\Data\North\Pumps.bgtpl".
        /// </summary>
        private void NewTemplateButton_Click(object sender, RoutedEventArgs e)
        {
            ChartTemplateEditorDialog cted = new ChartTemplateEditorDialog();
            cted.Owner = this;
            cted.Title = RALROVO.Graphs.EvsaLia.Resources.ChartTemplateEditorDialog.BarChartTemplateEditorTitle;
            cted.ChartTemplate = new Template();
            cted.ExportedDataPoints = ExportedDataPoints;
            if (cted.ShowDialog() == true)
            {
                StringInputDialog sid = new StringInputDialog();
                sid.Owner = this;
                sid.Title = RALROVO.Graphs.EvsaLia.Resources.SelectTemplateWindow.TemplateName;
                sid.Label = RALROVO.Graphs.EvsaLia.Resources.SelectTemplateWindow.TemplateNameLabel;
                sid.ValidationRules.Add(new FileNameValidator());
                if (sid.ShowDialog() == true)
                {
                    SaveTemplate(GetTemplateDirectory().TrimEnd('\\') + @"\" + sid.Value + ".bgtpl", cted.ChartTemplate);
                    RefreshTemplates(DomainDirectoryPaths);
                }
            }
        }

        /// <summary>
        /// Saves back to the same path it loaded from. The rescan then creates new FileInfo
        /// objects, so the old selected object is no longer in the list.
        /// </summary>
        private void EditTemplateButton_Click(object sender, RoutedEventArgs e)
        {
            FileInfo fi = lvTemplates.SelectedItem as FileInfo;
            if (fi == null)
            {
                return;
            }

            ChartTemplateEditorDialog cted = new ChartTemplateEditorDialog();
            cted.Owner = this;
            cted.Title = RALROVO.Graphs.EvsaLia.Resources.ChartTemplateEditorDialog.BarChartTemplateEditorTitle;
            cted.ChartTemplate = LoadTemplate(fi.FullName);
            cted.ExportedDataPoints = ExportedDataPoints;
            if (cted.ShowDialog() == true)
            {
                SaveTemplate(fi.FullName, cted.ChartTemplate);
                RefreshTemplates(DomainDirectoryPaths);
            }
        }

        private void DeleteTemplateButton_Click(object sender, RoutedEventArgs e)
        {
            FileInfo fi = lvTemplates.SelectedItem as FileInfo;
            if (fi == null)
            {
                return;
            }

            // The extension is cut from the name shown in the question, for example "Pumps.bgtpl"
            // becomes 'Pumps'; every listed file matches *.bgtpl, so it has a dot.
            bool? result = RALROVO.Controls.Wpf.MessageBox.Show(this, String.Format(RALROVO.Graphs.EvsaLia.Resources.SelectTemplateWindow.DoYouReallyWantToDeleteTemplate,
                                                 "'" + fi.Name.Remove(fi.Name.LastIndexOf('.')) + "'"),
                                                 RALROVO.Graphs.EvsaLia.Resources.SelectTemplateWindow.DeleteTemplate, RALROVO.Controls.Wpf.MessageBoxButton.YesNo);

            // The result is a nullable bool; only an explicit true deletes.
            if (result == true)
            {
                fi.Delete();
                RefreshTemplates(DomainDirectoryPaths);
            }
        }

        private void lvTemplates_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Without a selection the event is not raised, so handlers can count on
            // SelectedTemplate being non-null.
            if (lvTemplates.SelectedItem == null)
            {
                return;
            }
            OnOpenChartWindow();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (lvTemplates.SelectedItem == null)
            {
                return;
            }
            OnOpenChartWindow();
        }

        /// <summary>
        /// Closes without raising OpenChartWindow.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
