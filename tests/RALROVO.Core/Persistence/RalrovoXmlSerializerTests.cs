/*
 * Round-trips sample objects through RalrovoXmlSerializer, once through a temporary file and
 * several times through memory streams. Each sample class implements IRalrovoSerializable by
 * pairing ReadFrom with WriteTo on the same namespace and attribute names. Template nests
 * Settings, lists of Point and abstract objects. The first test checks that values survive:
 * escaping, full-precision doubles, negative ints, enums and UTC dates. The second checks which
 * failures surface as SerializationException and which as XmlException. Abstract objects come back
 * when their type id is known, either registered with AddAbstractType, passed in as a dictionary,
 * or given by a SerializationGuid attribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.Persistence.Xml;
using Xunit;

namespace RALROVO.Tests.Core.Persistence
{
    /// <summary>
    /// Round trips through RalrovoXmlSerializer with classes shaped like the callers' documents:
    /// a chart template (settings values, a list of points, an abstract visualization registered by
    /// type id) and a history query (an abstract settings object marked with SerializationGuid).
    /// </summary>
    public class RalrovoXmlSerializerTests
    {
        private const string NS = "http://dev.jalmedor.eu/SCADA";
        /// <summary>
        /// GroupingSettings writes its attribute under this namespace, so one document mixes two
        /// namespaces; the failure test also uses it as a wrong root namespace.
        /// </summary>
        private const string OTHER_NS = "http://dev.vendor.example/SCADA";

        public enum Resolution { Day, Month, Year }

        public class Settings : IRalrovoSerializable
        {
            public string AxisName = "time";
            public bool ShowGrid = true;
            public double Space = 0.25;
            public int Level;
            public Resolution Resolution = Resolution.Year;
            public DateTime From;
            public string DefaultName { get { return "graphSettings"; } }
            public Guid TypeId { get { return Guid.Empty; } }
            /// <summary>
            /// Each read passes the same default as the field initializer, so an absent attribute
            /// gives what a new Settings holds; Level has no default, and the second test expects
            /// an XmlException when its attribute is gone.
            /// </summary>
            public void ReadFrom(IReader reader)
            {
                AxisName = reader.ReadValueAsAttribute(NS, "axisName", "time");
                ShowGrid = reader.ReadValueAsAttribute(NS, "showGrid", true);
                Space = reader.ReadValueAsAttribute(NS, "space", 0.25);
                Level = reader.ReadValueAsAttribute<int>(NS, "level");
                Resolution = reader.ReadValueAsAttribute(NS, "resolution", Resolution.Year);
                From = reader.ReadValueAsAttribute(NS, "from", DateTime.MinValue);
            }
            public void WriteTo(IWriter writer)
            {
                writer.WriteValueAsAttribute(NS, "axisName", AxisName);
                writer.WriteValueAsAttribute(NS, "showGrid", ShowGrid);
                writer.WriteValueAsAttribute(NS, "space", Space);
                writer.WriteValueAsAttribute(NS, "level", Level);
                writer.WriteValueAsAttribute(NS, "resolution", Resolution);
                writer.WriteValueAsAttribute(NS, "from", From);
            }
        }

        public class Line : IRalrovoSerializable
        {
            /// <summary>
            /// Line's id is a plain static field, not an attribute, so a reader must register it
            /// through AddAbstractType or a type dictionary before it can create a Line.
            /// </summary>
            public static readonly Guid SerializationTypeGuid = new Guid("0E1C6A3B-8C3E-4F4B-9A55-1C2B3D4E5F60");
            public double Thickness;
            public string DefaultName { get { return "line"; } }
            public Guid TypeId { get { return SerializationTypeGuid; } }
            public void ReadFrom(IReader reader) { Thickness = reader.ReadValueAsAttribute(NS, "thickness", 1.0); }
            public void WriteTo(IWriter writer) { writer.WriteValueAsAttribute(NS, "thickness", Thickness); }
        }

        public class Point : IRalrovoSerializable
        {
            public string Id;
            public IRalrovoSerializable Visualization;
            public string DefaultName { get { return "dataPoint"; } }
            /// <summary>
            /// TypeId follows the runtime type's SerializationGuid attribute, so a MarkedPoint held
            /// as a Point still reports its own Guid, and the round trip expects a MarkedPoint
            /// back.
            /// </summary>
            public Guid TypeId { get { return SerializationGuidAttribute.GetTypeGuid(GetType()); } }
            public virtual void ReadFrom(IReader reader)
            {
                Id = reader.ReadValueAsAttribute(NS, "id", string.Empty);
                // The second point is written with no visualization and the test expects null
                // back, so an absent abstract object must survive writing and reading.
                Visualization = reader.ReadAbstractObject(NS, "visualization");
            }
            public virtual void WriteTo(IWriter writer)
            {
                writer.WriteValueAsAttribute(NS, "id", Id);
                writer.WriteAbstractObject(NS, "visualization", Visualization);
            }
        }

        /// <summary>
        /// GroupingSettings is never registered on the reader; the round trip expects it to be
        /// created from this attribute's Guid alone.
        /// </summary>
        [SerializationGuid("7C9D1E2F-3A4B-4C5D-8E6F-708192A3B4C5")]
        public class GroupingSettings : IRalrovoSerializable
        {
            public bool IsGrouping;
            public string DefaultName { get { return "historyQueryUserControlSettings"; } }
            public Guid TypeId { get { return SerializationGuidAttribute.GetTypeGuid(GetType()); } }
            public void ReadFrom(IReader reader) { IsGrouping = reader.ReadValueAsAttribute<bool>(OTHER_NS, "isGrouping"); }
            public void WriteTo(IWriter writer) { writer.WriteValueAsAttribute(OTHER_NS, "isGrouping", IsGrouping); }
        }

        [SerializationGuid("9A8B7C6D-5E4F-4A3B-9C2D-1E0F2A3B4C5D")]
        public class MarkedPoint : Point
        {
        }

        public class Template : IRalrovoSerializable
        {
            public Settings Settings = new Settings();
            /// <summary>
            /// Missing stays null and is written that way; the test expects null back, not an empty
            /// Settings.
            /// </summary>
            public Settings Missing;
            public IList<Point> Points = new List<Point>();
            public IList<Point> MissingPoints;
            public IList<Point> DefaultNamed = new List<Point>();
            public IRalrovoSerializable UserControlSettings;
            public string DefaultName { get { return "chartTemplate"; } }
            public Guid TypeId { get { return Guid.Empty; } }
            public void ReadFrom(IReader reader)
            {
                Settings = reader.ReadObject<Settings>(NS, "graphSettings");
                Missing = reader.ReadObject<Settings>(NS, "missing");
                Points = reader.ReadListOfObjects<Point>(NS, "dataPoints", "dataPoint");
                // MissingPoints is null when written, and passing an empty list as the default
                // makes the read return an empty list, which the test checks.
                MissingPoints = reader.ReadListOfObjects<Point>(NS, "missingPoints", "dataPoint", new List<Point>());
                // DefaultNamed is written without an item name, so its items go under each
                // object's DefaultName; the read names "dataPoint", the DefaultName that Point and
                // MarkedPoint share.
                DefaultNamed = reader.ReadListOfObjects<Point>(NS, "defaultNamed", "dataPoint", null);
                UserControlSettings = reader.ReadAbstractObject(NS, "userControlSettings");
            }
            public void WriteTo(IWriter writer)
            {
                writer.WriteObject(NS, "graphSettings", Settings);
                writer.WriteObject(NS, "missing", Missing);
                // Only this write names the items' element itself, and it matches
                // Point.DefaultName in any case.
                writer.WriteListOfObjects<Point>(NS, "dataPoints", "dataPoint", Points);
                writer.WriteListOfObjects(NS, "missingPoints", MissingPoints);
                writer.WriteListOfObjects(NS, "defaultNamed", DefaultNamed);
                writer.WriteAbstractObject(NS, "userControlSettings", UserControlSettings);
            }
        }

        [Fact]
        public void TemplateRoundTripsThroughAFile()
        {
            Template template = new Template();
            // The values are chosen as edge cases: markup and quote characters that need escaping,
            // a third that survives only at full double precision, a negative int, a non-default
            // enum, and a UTC time with milliseconds whose Kind is checked as well.
            template.Settings = new Settings { AxisName = "a <b> & \"c\"", ShowGrid = false, Space = 1.0 / 3, Level = -7, Resolution = Resolution.Day, From = new DateTime(2026, 12, 14, 8, 30, 15, 250, DateTimeKind.Utc) };
            template.Points.Add(new Point { Id = "p1", Visualization = new Line { Thickness = 2.5 } });
            template.Points.Add(new Point { Id = "p2" });
            template.DefaultNamed.Add(new MarkedPoint { Id = "m1" });
            template.UserControlSettings = new GroupingSettings { IsGrouping = true };
            // GetTempFileName creates an empty file, and the finally block deletes it whether or
            // not the asserts pass.
            string file = Path.GetTempFileName();
            try
            {
                RalrovoXmlSerializer writer = new RalrovoXmlSerializer(file, null);
                writer.WriteRoot(NS, "chartTemplate", template);

                // A second serializer on the same path reads what the first wrote; only Line is
                // registered, and GroupingSettings and MarkedPoint are expected to resolve through
                // their attributes.
                RalrovoXmlSerializer reader = new RalrovoXmlSerializer(file, null);
                reader.AddAbstractType(Line.SerializationTypeGuid, typeof(Line));
                Template read = reader.ReadRoot<Template>(NS, "chartTemplate");

                Assert.Equal("a <b> & \"c\"", read.Settings.AxisName);
                Assert.False(read.Settings.ShowGrid);
                Assert.Equal(1.0 / 3, read.Settings.Space);
                Assert.Equal(-7, read.Settings.Level);
                Assert.Equal(Resolution.Day, read.Settings.Resolution);
                Assert.Equal(template.Settings.From, read.Settings.From);
                Assert.Equal(DateTimeKind.Utc, read.Settings.From.Kind);
                Assert.Null(read.Missing);
                Assert.Equal(new[] { "p1", "p2" }, new[] { read.Points[0].Id, read.Points[1].Id });
                Assert.Equal(2.5, Assert.IsType<Line>(read.Points[0].Visualization).Thickness);
                Assert.Null(read.Points[1].Visualization);
                Assert.Empty(read.MissingPoints);
                // Written under its DefaultName and created again as the marked subtype.
                Assert.Equal("m1", Assert.IsType<MarkedPoint>(Assert.Single(read.DefaultNamed)).Id);
                Assert.True(Assert.IsType<GroupingSettings>(read.UserControlSettings).IsGrouping);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void StreamDocumentsReportWhatCannotBeRead()
        {
            // One stream holds a document that is read three times; Position is set back to 0
            // before each read so every serializer starts at the document's beginning.
            MemoryStream stream = new MemoryStream();
            Template template = new Template();
            template.Points.Add(new Point { Id = "p1", Visualization = new Line() });
            new RalrovoXmlSerializer(stream, null).WriteRoot(NS, "chartTemplate", template);

            // The abstract visualization's type was not registered on this serializer.
            stream.Position = 0;
            // There is no type map, and Line has no SerializationGuid, so the visualization's type
            // id cannot be resolved.
            Assert.Throws<SerializationException>(() => new RalrovoXmlSerializer(stream, null).ReadRoot<Template>(NS, "chartTemplate"));

            stream.Position = 0;
            Dictionary<Guid, Type> types = new Dictionary<Guid, Type> { { Line.SerializationTypeGuid, typeof(Line) } };
            // Line is now known through the dictionary, but the root is asked for in OTHER_NS, and
            // the test expects an XmlException for that mismatch.
            Assert.Throws<XmlException>(() => new RalrovoXmlSerializer(stream, types).ReadRoot<Template>(OTHER_NS, "chartTemplate"));

            stream.Position = 0;
            // With the same dictionary and the right namespace the read succeeds, which shows the
            // first failure came only from the unknown type.
            Assert.Equal("p1", new RalrovoXmlSerializer(stream, types).ReadRoot<Template>(NS, "chartTemplate").Points[0].Id);

            // A value read without a default must be present.
            MemoryStream settings = new MemoryStream();
            // A new Settings has Level 0, so the text holds level="0"; deleting that string
            // removes the attribute. The root element name is whatever the caller passes, here
            // "settings".
            new RalrovoXmlSerializer(settings, null).WriteRoot(NS, "settings", new Template { Settings = new Settings() });
            string xml = System.Text.Encoding.UTF8.GetString(settings.ToArray()).Replace("level=\"0\"", string.Empty);
            RalrovoXmlSerializer broken = new RalrovoXmlSerializer(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)), null);
            // Level is read with no default, so the missing attribute is expected to throw rather
            // than give 0.
            Assert.Throws<XmlException>(() => broken.ReadRoot<Template>(NS, "settings"));
        }
    }
}
