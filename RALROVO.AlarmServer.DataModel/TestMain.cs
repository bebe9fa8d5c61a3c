/*
 * Starts a full-screen alarm window on its own, for manual viewing. It fills an AlarmRecord with
 * sample values, wraps it in an alarm point and shows the window modally with the acknowledge
 * buttons hidden.
 */
using System;
using RALROVO.AlarmServer.Shared;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.AlarmServer.Shared.Definition;

namespace RALROVO.AlarmServer.DataModel
{
	public class TestMain
	{
		/// <summary>
		/// WPF windows need a single-threaded apartment thread, so the entry point is marked STA.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			AlarmFullscreenWindow window = new AlarmFullscreenWindow();

			AlarmRecord ar = new AlarmRecord();
			ar.ApplicationState = "Application state";
			ar.ApplicationTag = "Application tag";
			ar.Command = AlarmCommand.Open;
			ar.GenericState = State.Equipment_False_L1;
			ar.ChangeMethod = "Change method";
			ar.ClientChangeTime = DateTime.Now;
			ar.Id = "ID12345";
			ar.Importance = 6.666;
			ar.Kind = RecordKind.From_device;
			ar.LogLine = "Log line...";
			ar.RecordFlags = RecordFlags.Main;
			ar.SubmitterInstanceId = "SUBMITTERID12345";
			ar.SubmitterInstanceName = "Submitter Instance name";
			ar.SubmitterTypeId = Guid.NewGuid();
			ar.User = "User Pepa Zdepa";

			// The shared-library AlarmPoint built from the record is wrapped in the data-model
			// AlarmPoint, with null as the second constructor argument.
			Data.AlarmPoint alarmPoint = new RALROVO.AlarmServer.DataModel.Data.AlarmPoint(new AlarmPoint("Test Alarm Name that is so so long, the longest on the world", ar), null);

			window.AlarmPoint = alarmPoint;

			window.HideAckButtons = true;
			// ShowDialog blocks until the window closes, after which Main returns and the process
			// ends.
			window.ShowDialog();
		}
	}
}
