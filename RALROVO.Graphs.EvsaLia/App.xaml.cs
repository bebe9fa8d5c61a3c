using System;
using System.IO;
using System.Windows;

namespace RALROVO.Graphs.EvsaLia
{
    /// <summary>
    /// The chart front end: opens the select-template window on the exported-data-points file
    /// given on the command line, and a chart window for each template chosen there.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (e.Args.Length != 1)
            {
                RALROVO.Controls.Wpf.MessageBox.Show("Usage: RALROVO.Graphs.EvsaLia EXPORTED-DATA-POINTS-FILE", "RALROVO.Graphs.EvsaLia");
                Shutdown(1);
                return;
            }
            SelectTemplateWindow selectTemplateWindow = new SelectTemplateWindow();
            selectTemplateWindow.ExportedDataPointsFile = e.Args[0];
            selectTemplateWindow.OpenChartWindow += SelectTemplateWindow_OpenChartWindow;
            MainWindow = selectTemplateWindow;
            selectTemplateWindow.Show();
        }

        private void SelectTemplateWindow_OpenChartWindow(object sender, EventArgs e)
        {
            SelectTemplateWindow selectTemplateWindow = (SelectTemplateWindow)sender;
            ChartWindow chartWindow = new ChartWindow();
            chartWindow.Title = Path.GetFileNameWithoutExtension(selectTemplateWindow.SelectedTemplateFullFileName);
            chartWindow.Template = selectTemplateWindow.SelectedTemplate;
            chartWindow.Show();
        }
    }
}
