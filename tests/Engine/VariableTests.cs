/*
 * Tests of engine variables and of VariablesStorage. They cover staging a value and committing it,
 * exchange with communication variables, typed creation and time programmes. They also check how
 * the storage registers node variables, clears user and hardware entries, and protects its system
 * entries. Count measures the storage by enumerating it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using RALROVO.EvaluationEngine.FBD;
using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using Xunit;

namespace RALROVO.Tests.Engine
{
	/// <summary>
	/// Engine variables (staged values, commit, exchange with communication variables) and the
	/// variables storage.
	/// </summary>
	public class VariableTests
	{
		private static int Count(VariablesStorage storage)
		{
			int count = 0;
			// Each storage entry is a DictionaryEntry keyed by GUID, with a VariableItem as its
			// value.
			foreach (DictionaryEntry entry in storage)
				count++;
			return count;
		}

		[Fact]
		public void VariableCommitsStagedValueAndExchangesWithCommunicationVariable()
		{
			DoubleVariable variable = new DoubleVariable("x", "", Guid.NewGuid(), 1.0);
			variable.SetDoubleValue(2.5, ValueAttributes.NowAndGood);
			// The staged 2.5 is not visible yet; reads return the committed 1.0.
			Assert.Equal(1.0, variable.GetDoubleValue());
			variable.CommitValue(true, true);
			Assert.Equal(2.5, variable.GetDoubleValue());
			Assert.True(variable.ValueSet);

			DoubleCommunicationVariable field = new DoubleCommunicationVariable("x", "", ValueAccess.Read | ValueAccess.Write, 0.0, Guid.NewGuid());
			field.SetDoubleValue(ValueSelection.Input, 1.5, new RuntimeValueAttributes(new DateTime(2020, 1, 2), ValueQuality.Good), ValueTransformation.None);
			// CopyFrom takes the Input value, 1.5, which the commit makes current.
			variable.CopyFrom(field);
			variable.CommitValue(true, true);
			Assert.Equal(1.5, variable.GetDoubleValue());
			// A copied-in value does not set the change flag.
			Assert.False(variable.XChangedDuringEvaluationAndNewValue());

			variable.SetDoubleValue(2.0, ValueAttributes.NowAndGood);
			variable.CommitValue(true, true);
			Assert.True(variable.XChangedDuringEvaluationAndNewValue());
			// The flag is reported once; the second read finds it cleared.
			Assert.False(variable.XChangedDuringEvaluationAndNewValue());

			variable.CopyTo(field, ValueSelection.Output);
			RuntimeValueAttributes attributes;
			Assert.Equal(2.0, field.GetDouble(ValueSelection.Output, out attributes, ValueTransformation.None));
			// The variable holds 2.0 and the Input holds 1.5, so ValueGreater. The variable's
			// update is newer than the Input's timestamp, so UpdateNewer.
			Assert.Equal(VariableComparison.ValueGreater | VariableComparison.UpdateNewer, variable.CompareTo(field, ValueSelection.Input));
		}

		[Fact]
		public void TypedVariablesKeepTheirInitialValueThroughACommit()
		{
			object[] initial_values = { 1.0, "abc", 7L, true, new DateTime(2026, 12, 14, 8, 30, 0) };
			foreach (object initial in initial_values)
			{
				// CreateVariable picks the variable class from the runtime type of each initial
				// value (double, string, long, bool, DateTime); after the commit every value reads
				// back unchanged with Good quality.
				IVariable variable = IVariable.CreateVariable("v", "", Guid.NewGuid(), initial.GetType(), initial);
				variable.CommitValue(true, true);
				Assert.Equal(initial, variable.GetValue());
				Assert.Equal(ValueQuality.Good, variable.ValueAttrs.RuntimeAttributes.Quality);
			}

			IVariable alarm = IVariable.CreateVariable("a", "", Guid.NewGuid(), typeof(AlarmState), 5L);
			alarm.CommitValue(true, true);
			Assert.Equal(5L, alarm.GetInt64Value());

			// Text that is no number clears only the request bits; the alarm flags stay.
			IVariable active = IVariable.CreateVariable("b", "", Guid.NewGuid(), typeof(AlarmState), 0x305L);
			active.SetStringValue("on", ValueAttributes.NowAndGood);
			active.CommitValue(true, true);
			Assert.Equal(0x300L, active.GetInt64Value());
		}

		[Fact]
		public void TimeProgrammeVariableGivesTheActiveItemAndReportsAChangeOnce()
		{
			TPGItem night = new TPGItem(TimeSpan.Zero, TimeSpan.Zero, false, 0, 10.0, "night", 1);
			TPGItem day = new TPGItem(TimeSpan.FromHours(8), TimeSpan.Zero, true, 0, 21.5, "day", 2);
			TPGVariable programme = new TPGVariable("t", "", Guid.NewGuid(), (object)null);
			// Clears any change flag left by construction, so the True below comes from the
			// commit.
			programme.XChangedDuringEvaluationAndNewValue();

			programme.SetTPGValue(TPGValue.CreateWellDefined(new TPGItem[] { night, day }), ValueAttributes.NowAndGood);
			programme.CommitValue(true, true);
			Assert.True(programme.XChangedDuringEvaluationAndNewValue());
			Assert.False(programme.XChangedDuringEvaluationAndNewValue());

			// 2024-01-01 is a Monday.
			programme.SetCurrentValues(new DateTime(2024, 1, 1, 9, 0, 0));
			Assert.Equal(21.5, programme.GetDoubleValue());
			Assert.Equal("day", programme.GetStringValue(null));
			Assert.True(programme.GetBoolValue());
			programme.SetCurrentValues(new DateTime(2024, 1, 1, 7, 0, 0));
			Assert.Equal(10.0, programme.GetDoubleValue());
		}

		[Fact]
		public void StorageRegistersNodeVariablesAndClearsUserAndHardwareOnes()
		{
			VariablesStorage storage = new VariablesStorage();
			// A new storage already holds 24 entries; the counts below start from that base.
			Assert.Equal(24, Count(storage));
			BoolVariable user = new BoolVariable("U", "", Guid.NewGuid(), false);
			storage.InsertVariable(user.GUID, new VariableItem(user));
			DoubleVariable hardware = new DoubleVariable("H", "", Guid.NewGuid(), 0.0);
			VariableItem hardware_item = new VariableItem(hardware, new DoubleCommunicationVariable("H", "", ValueAccess.Read, 0.0, Guid.NewGuid()));
			storage.InsertVariable(hardware.GUID, hardware_item);
			// Giving the item a communication variable makes its origin HW and sets CopyCommError
			// on the engine variable.
			Assert.Equal(VariableOrigin.HW, hardware_item.VariableOrigin);
			Assert.True(hardware.CopyCommError);

			AndGate gate = new AndGate(Guid.Empty) { NodeName = "AND1", VariableNamePrefix = "Area" };
			// The gate's single output gives three items (automatic, manual and mode), named after
			// the node and carrying its VariableNamePrefix; its inputs give none.
			storage.RegisterNodeVariables(gate);
			List<string> registered = new List<string>();
			foreach (DictionaryEntry entry in storage)
			{
				VariableItem item = (VariableItem)entry.Value;
				if (item.ParentNode == gate)
				{
					registered.Add(item.VariableOrigin + " " + item.EngineVariable.Name + " " + item.VariableNamePrefix);
					Assert.Equal(entry.Key, item.EngineVariable.GUID);
					Assert.Same(gate.Outputs["out"], VariableItem.ExtractOutputTerminal(item.EngineVariable, item.VariableOrigin));
				}
			}
			registered.Sort();
			Assert.Equal(new string[] { "OutputAutomaticValue AND1.out Area", "OutputManualValue AND1.out_man_val Area", "OutputMode AND1.out_man_mode Area" }, registered);

			storage.ClearAll(false, true);
			// Before this call there are 24 + user + hardware + 3 gate items = 29. After it there
			// are 25, so the user item and the gate's three are gone and the hardware item stays.
			Assert.Equal(25, Count(storage));
			Assert.Null(storage[user.GUID]);
			storage.ClearAll(true, false);
			// The second call removes the hardware item, leaving the 24 system entries.
			Assert.Equal(24, Count(storage));
		}

		[Fact]
		public void StorageProtectsSystemVariablesAndRefusesDuplicateOrUnknownGuids()
		{
			VariablesStorage storage = new VariablesStorage();
			// A system entry is not removed (false is returned), and the rename below leaves it as
			// "System.RTC".
			Assert.False(storage.Remove(VariablesStorage.RTC_GUID, false));
			storage.Rename(VariablesStorage.RTC_GUID, "Clock", false);
			Assert.Equal("System.RTC", storage[VariablesStorage.RTC_GUID].EngineVariable.Name);

			BoolVariable user = new BoolVariable("U", "", Guid.NewGuid(), false);
			storage.InsertVariable(user.GUID, new VariableItem(user));
			// A second insert with the same GUID throws. Removing a GUID that is no longer there
			// throws, whereas the system entry gives false.
			Assert.Throws<ArgumentException>(() => storage.InsertVariable(user.GUID, new VariableItem(new BoolVariable("U2", "", user.GUID, false))));
			storage.Rename(user.GUID, "V", false);
			Assert.Equal("V", user.Name);
			Assert.True(storage.Remove(user.GUID, false));
			Assert.Throws<ArgumentException>(() => storage.Remove(user.GUID, false));
		}
	}
}
