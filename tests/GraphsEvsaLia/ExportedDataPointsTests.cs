/*
 * Reads an XML file of exported data points from the source tree, checks the tree it builds, then
 * writes that tree to a temporary file and expects the same text back. TryFile locates the file
 * from this source file's path. Load registers the two abstract types before reading. The test
 * then walks domain, station, group and data point, checking each parent link on the way.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using RALROVO.Core.Persistence.Xml;
using RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel;
using Xunit;

namespace RALROVO.Tests.GraphsEvsaLia
{
    /// <summary>
    /// The exported-data-points file of 001's try, read as SelectTemplateWindow.LoadExportedDataPoints
    /// reads it. (A chart template holds WPF colours, which do not load here, so its file is not read
    /// in these tests.)
    /// </summary>
    public class ExportedDataPointsTests
    {
        /// <summary>
        /// CallerFilePath makes the compiler pass this source file's path, so the lookup starts
        /// from the source tree whatever the run's working directory; the path climbs two folders
        /// up from the test file's folder.
        /// </summary>
        private static string TryFile([CallerFilePath] string testFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "RALROVO.Graphs.EvsaLia", "try", "exportedDataPoints.xml");
        }

        private static ExportedDataPoints Load(string file)
        {
            RalrovoXmlSerializer serializer = new RalrovoXmlSerializer(file, null);
            // Both abstract types are registered by their type id so the reader can create a
            // DataPoint or Group wherever the XML names one by that id.
            serializer.AddAbstractType(DataPoint.SerializationTypeGuid, typeof(DataPoint));
            serializer.AddAbstractType(Group.SerializationTypeGuid, typeof(Group));
            return serializer.ReadRoot<ExportedDataPoints>(ExportedDataPoints.XML_NAMESPACE, ExportedDataPoints.XML_NODE_exportedDataPoints);
        }

        [Fact]
        public void ExportedDataPointsAreReadAsATreeAndWrittenBackTheSame()
        {
            ExportedDataPoints exportedDataPoints = Load(TryFile());

            Domain domain = Assert.Single(exportedDataPoints.Items);
            Assert.Equal("History", domain.DirPath);
            Station station = Assert.Single(domain.Items);
            Group pump = Assert.IsType<Group>(station.Items[0]);
            DataPoint state = Assert.IsType<DataPoint>(pump.Items[1]);
            Assert.Same(domain, station.Parent);
            Assert.Same(station, pump.Parent);
            Assert.Same(pump, state.Parent);
            Assert.Equal(DataPointType.DigitalIn, state.Type);
            Assert.Equal(1, state.DigitalAnalogDictionary["On"]);

            // A fresh Guid in the name keeps repeated runs from sharing a file, and the finally
            // block removes it even when the comparison fails.
            string copy = Path.Combine(Path.GetTempPath(), "EvsaLia-" + Guid.NewGuid() + ".xml");
            try
            {
                new RalrovoXmlSerializer(copy, null).WriteRoot(ExportedDataPoints.XML_NAMESPACE, ExportedDataPoints.XML_NODE_exportedDataPoints, exportedDataPoints);
                // The whole text is compared, so any change in what is written, its order or its
                // formatting fails the test, not only lost data.
                Assert.Equal(File.ReadAllText(TryFile()), File.ReadAllText(copy));
            }
            finally
            {
                File.Delete(copy);
            }
        }
    }
}
