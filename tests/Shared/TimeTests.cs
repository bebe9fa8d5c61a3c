/*
 * Tests a TPG weekly programme and a time-zone definition at fixed dates. The programme tests
 * cover which step is active, where the next step falls across the week boundary, special events
 * overriding the weekly value, and a binary write and read round trip. The time-zone tests load a
 * definition from XML and convert UTC to local time and back, both inside and outside daylight
 * time, and for a year the definition lacks.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using Xunit;

namespace RALROVO.Tests.Shared
{
	/// <summary>
	/// TPG weekly programmes and time-zone definitions, at fixed times (2024-01-01 is a Monday).
	/// </summary>
	public class TimeTests
	{
		/// <summary>
		/// Builds a weekly step that starts at an offset from Monday 00:00 and has zero length; the
		/// other constructor arguments are fixed at false, 0 and null.
		/// </summary>
		private static TPGItem Step(TimeSpan start, double value, int id)
		{
			return new TPGItem(start, TimeSpan.Zero, false, 0, value, null, id);
		}

		[Fact]
		public void WeeklyProgrammeGivesTheValueOfTheActiveStep()
		{
			// Steps: Monday 08:00 at 21, Monday 18:00 at 17, Saturday 08:00 at 17; the last one
			// repeats the value already in force.
			TPGValue programme = TPGValue.CreateWellDefined(new TPGItem[] {
				Step(TimeSpan.FromHours(8), 21.0, 1),
				Step(TimeSpan.FromHours(18), 17.0, 2),
				Step(TimeSpan.FromDays(5) + TimeSpan.FromHours(8), 17.0, 3) });

			// Only two items are expected, so the Saturday step that repeats 17.0 is not kept.
			Assert.Equal(2, programme.GetItemsCopy().Length);
			Assert.Equal(21.0, TPGValue.GetDoubleValue(new DateTime(2024, 1, 1, 9, 0, 0), programme));
			// Monday 07:00 comes before the first step, so the value wraps back to the week's last
			// step: 17.
			Assert.Equal(17.0, TPGValue.GetDoubleValue(new DateTime(2024, 1, 1, 7, 0, 0), programme));
			// Saturday 12:00 is still under the Monday 18:00 step, so the value is 17.
			Assert.Equal(17.0, TPGValue.GetDoubleValue(new DateTime(2024, 1, 6, 12, 0, 0), programme));
			Assert.Equal(new DateTime(2024, 1, 1, 18, 0, 0), programme.FindNextStep(new DateTime(2024, 1, 1, 9, 0, 0)));
			// From Sunday 23:00 no step remains in the week, so the next step wraps to the
			// following Monday, 8 January, at 08:00.
			Assert.Equal(new DateTime(2024, 1, 8, 8, 0, 0), programme.FindNextStep(new DateTime(2024, 1, 7, 23, 0, 0)));

			// A special event is given as absolute times stored in TimeSpan ticks, running from 1
			// January to 2 January, with the value 5.
			programme.SpecialEvents = new TPGItem[] { new TPGItem(new TimeSpan(new DateTime(2024, 1, 1).Ticks), new TimeSpan(new DateTime(2024, 1, 2).Ticks), false, 0, 5.0, null, 4) };
			Assert.Equal(5.0, TPGValue.GetDoubleValue(new DateTime(2024, 1, 1, 9, 0, 0), programme));
			// On Tuesday 2 January the event no longer applies, and the weekly value from Monday
			// 18:00, 17, is back.
			Assert.Equal(17.0, TPGValue.GetDoubleValue(new DateTime(2024, 1, 2, 9, 0, 0), programme));

			MemoryStream stream = new MemoryStream();
			// The same true flag is passed to Write and to Read; the decoded programme must
			// compare equal to the original, special event included.
			programme.Write(new BinaryWriter(stream), true);
			stream.Position = 0;
			Assert.True(programme.Equals(TPGValue.Read(new BinaryReader(stream), true)));
		}

		[Fact]
		public void TimeZoneDefinitionFromXmlGivesLocalAndUtcTimes()
		{
			// 36000000000 ticks of 100 ns is one hour, for both the UTC offset and the daylight
			// offset; the 2024 daylight period is given as UTC tick counts.
			string xml = "<TimeTransformationDefinition xmlns=\"http://dev.vendor.example/xml/timezonedefinition\" Version=\"1.0\" Name=\"CET\">"
				+ "<UTCOffset>36000000000</UTCOffset><DaylightOffset>36000000000</DaylightOffset><Daylights><DaylightDefinition><Year>2024</Year>"
				+ "<UTCDaylightTime>" + new DateTime(2024, 3, 31, 1, 0, 0).Ticks + "</UTCDaylightTime>"
				+ "<UTCStandardTime>" + new DateTime(2024, 10, 27, 1, 0, 0).Ticks + "</UTCStandardTime>"
				+ "</DaylightDefinition></Daylights></TimeTransformationDefinition>";
			TimeTransformations zone = TimeTransformations.LoadFromXML(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
			bool daylight, success;

			Assert.Equal("CET", zone.Name);
			// 1 July lies inside daylight time: 12:00 UTC plus one hour of offset plus one hour of
			// daylight gives 14:00.
			Assert.Equal(new DateTime(2024, 7, 1, 14, 0, 0), zone.GetLocalTime(new DateTime(2024, 7, 1, 12, 0, 0), out daylight, out success));
			Assert.True(daylight && success);
			// 15 January lies outside daylight time, so only the one-hour offset applies: 13:00.
			Assert.Equal(new DateTime(2024, 1, 15, 13, 0, 0), zone.GetLocalTime(new DateTime(2024, 1, 15, 12, 0, 0), out daylight, out success));
			Assert.False(daylight);
			// The reverse conversion takes July 14:00 local back to 12:00 UTC.
			Assert.Equal(new DateTime(2024, 7, 1, 12, 0, 0), zone.GetUtcTime(new DateTime(2024, 7, 1, 14, 0, 0), out success));

			// A year the definition does not hold gives the UTC time back and reports failure.
			Assert.Equal(new DateTime(2023, 7, 1, 12, 0, 0), zone.GetLocalTime(new DateTime(2023, 7, 1, 12, 0, 0), out success));
			Assert.False(success);
		}
	}
}
