/*
 * Checks communication variables: a linear interpolation table that round-trips through XML and
 * converts both ways, a double variable that chains k·x+q with that table, byte array writes that
 * raise OnValueSet, and updater item penalties that force the bad-communication default into a
 * variable's input.
 */
using System;
using System.IO;
using System.Xml;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.DataUpdating;
using Xunit;

namespace RALROVO.Tests.Shared
{
	/// <summary>
	/// Communication variables: k·x+q and linear interpolation transforms, bad communication and
	/// the updater items' penalties.
	/// </summary>
	public class CommunicationVariableTests
	{
		[Fact]
		public void InterpolationTableAndLinearTransformConvertBothWays()
		{
			LinearInterpolation table = new LinearInterpolation();
			table.AddPoint(new InterpolationPoint(0, 0));
			table.AddPoint(new InterpolationPoint(10, 100));
			// Three points give two segments, slope 10 from 0 to 10 and slope 5 from 10 to 20,
			// which the ComputeY asserts below rely on.
			table.AddPoint(new InterpolationPoint(20, 150));
			StringWriter text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
				table.SaveToXML(writer);
			Assert.StartsWith("<LinearInterpolation><Point><X>0</X><Y>0</Y></Point>", text.ToString());
			table = LinearInterpolation.LoadFromXML(XmlReader.Create(new StringReader(text.ToString())));

			Assert.Equal(3, table.Count);
			// 5 is halfway along the first segment, giving 50, and 15 halfway along the second,
			// giving 125. Outside the table the end segments extend: 25 gives 150 + 5·5 = 175 and
			// -1 gives 0 - 10 = -10.
			Assert.Equal(50, table.ComputeY(5));
			Assert.Equal(125, table.ComputeY(15));
			Assert.Equal(175, table.ComputeY(25));
			Assert.Equal(-10, table.ComputeY(-1));
			Assert.Equal(15, table.ComputeX(125));

			DoubleCommunicationVariable variable = new DoubleCommunicationVariable("x", "", ValueAccess.Read | ValueAccess.Write, 0.0, Guid.NewGuid());
			variable.KTransform = 2;
			variable.QTransform = 1;
			variable.LinearInterpolationTransform = table;
			// With k = 2, q = 1 and the table, the asserts bear out that Direct applies k·x+q and
			// then the table, 3 → 7 → 70, and that Reverse undoes both, 70 → 7 → (7 - 1) / 2 = 3.
			variable.SetDoubleValue(ValueSelection.Input, 3, RuntimeValueAttributes.NowAndGood, ValueTransformation.Direct);
			RuntimeValueAttributes attributes;
			Assert.Equal(70, variable.GetDouble(ValueSelection.Input, out attributes, ValueTransformation.None));
			Assert.Equal(3, variable.GetDouble(ValueSelection.Input, out attributes, ValueTransformation.Reverse));
		}

		[Fact]
		public void ByteArrayValueSetReachesTheSubscribers()
		{
			ByteArrayCommunicationVariable bytes = new ByteArrayCommunicationVariable("b", "", ValueAccess.Read | ValueAccess.Write, ByteArrayValue.Empty, Guid.NewGuid());
			int set = 0;
			// Counts each OnValueSet raise. One write to the input and one to the output are
			// expected to give two.
			bytes.OnValueSet += (variable, type) => set++;
			bytes.SetByteArrayValue(ValueSelection.Input, new ByteArrayValue(Guid.NewGuid(), new byte[] { 1 }), RuntimeValueAttributes.NowAndGood, ValueTransformation.None);
			bytes.SetByteArrayValue(ValueSelection.Output, new ByteArrayValue(Guid.NewGuid(), new byte[] { 2 }), RuntimeValueAttributes.NowAndGood, ValueTransformation.None);
			Assert.Equal(2, set);
		}

		[Fact]
		public void PenaltyWithCommErrorPutsTheBadCommDefaultInTheInput()
		{
			DoubleCommunicationVariable variable = new DoubleCommunicationVariable("x", "", ValueAccess.Read, 0.0, Guid.NewGuid());
			variable.UseDefaultValueIfBadComm = true;
			variable.DefaultBadComm = -99;
			variable.SetDoubleValue(ValueSelection.Input, 3, RuntimeValueAttributes.NowAndGood, ValueTransformation.None);
			UpdaterItem item = new UpdaterItem(variable);
			DateTime restart = new DateTime(2026, 12, 14, 12, 0, 5, DateTimeKind.Utc);

			// The last argument marks a communication error. The asserts expect the input to
			// become -99 with quality Bad and CommError, and the penalty base and restart to be
			// kept as given.
			item.SetPenalties(TimeSpan.FromSeconds(1), restart, true);

			RuntimeValueAttributes attributes;
			Assert.Equal(-99, variable.GetDouble(ValueSelection.Input, out attributes, ValueTransformation.None));
			Assert.Equal(ValueQuality.Bad | ValueQuality.CommError, attributes.Quality);
			Assert.Equal(TimeSpan.FromSeconds(1), item.PenaltyBase);
			Assert.Equal(restart, item.PenaltyRestart);
			item.ResetPenalties();
			Assert.Equal(UpdaterItem.NO_PENALTY, item.PenaltyBase);
			Assert.Equal(DateTime.MinValue, item.PenaltyRestart);
		}
	}
}
