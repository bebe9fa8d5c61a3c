/*
 * Drives GroupWorkItem with Job children that finish during Start, finish later when the test
 * calls Finish, or report an error first. The tests check that group status and progress follow
 * the children. A child error fails the group unless the group is made to pass errors. Cancelling
 * a started group leaves a running child in Cancelling until that child finishes.
 */
using System;
using RALROVO.ApplicationModel;
using Xunit;

namespace RALROVO.Tests.DataModel
{
    /// <summary>
    /// Groups of work items finishing, failing and cancelling, as the alarm server's upload and
    /// download workers run in them.
    /// </summary>
    public class WorkItemTests
    {
        private class Job : WorkItemBase
        {
            private readonly bool m_FinishAtOnce;
            private readonly Exception m_Error;
            /// <summary>
            /// The count lets the tests check that AfterCancelOrFinish runs once per job, even when
            /// Finish is called twice.
            /// </summary>
            public int AfterCancelOrFinishCalls;

            public Job(bool finishAtOnce, Exception error = null)
            {
                m_FinishAtOnce = finishAtOnce;
                m_Error = error;
            }

            /// <summary>
            /// The error is reported before Finish, so it is already recorded when the job
            /// completes.
            /// </summary>
            protected override void StartCore()
            {
                if (m_Error != null)
                {
                    ReportError(m_Error);
                }
                if (m_FinishAtOnce)
                {
                    Finish();
                }
            }

            public void Finish()
            {
                // Progress is set to 1 before completing; with one child at 1 and one not yet
                // finished, the group is expected at 0.5.
                Progress = 1;
                DoCancelOrFinish();
            }

            protected override void AfterCancelOrFinish()
            {
                AfterCancelOrFinishCalls++;
            }
        }

        [Fact]
        public void GroupFinishesWhenItsLastChildDoes()
        {
            Job atOnce = new Job(true);
            Job later = new Job(false);
            // The first argument builds WorkItemStateDescription from the group's status and
            // progress, which gives "Finished 1" at the end.
            GroupWorkItem group = new GroupWorkItem(g => g.WorkStatus + " " + g.Progress, false, atOnce, later);

            group.Start();
            Assert.Equal(WorkItemStatus.Running, group.WorkStatus);
            // atOnce finished inside Start while later has not, so the group is still Running at
            // 0.5.
            Assert.Equal(0.5, group.Progress);
            later.Finish();
            Assert.Equal(WorkItemStatus.Finished, group.WorkStatus);
            Assert.Equal("Finished 1", group.WorkItemStateDescription);
            Assert.Equal(1, later.AfterCancelOrFinishCalls);

            // Children that all finish while starting finish the group too.
            GroupWorkItem quick = new GroupWorkItem(new Job(true), new Job(true));
            quick.Start();
            Assert.Equal(WorkItemStatus.Finished, quick.WorkStatus);
        }

        [Fact]
        public void ChildErrorFailsTheGroupUnlessPassed()
        {
            Exception error = new InvalidOperationException("upload failed");
            GroupWorkItem group = new GroupWorkItem(new Job(true, error), new Job(true));
            group.Start();
            Assert.Equal(WorkItemStatus.FinishedWithError, group.WorkStatus);
            // The group's Error wraps the child's exception as its InnerException instead of being
            // that exception.
            Assert.Same(error, group.Error.InnerException);

            GroupWorkItem passing = new GroupWorkItem(true, new Job(true, error));
            passing.Start();
            Assert.Equal(WorkItemStatus.Finished, passing.WorkStatus);
            Assert.Null(passing.Error);
        }

        [Fact]
        public void CancelReachesRunningChildren()
        {
            Job child = new Job(false);
            GroupWorkItem group = new GroupWorkItem(child);
            // Cancel before Start is expected to change nothing, so the group stays NotStarted.
            group.Cancel();
            Assert.Equal(WorkItemStatus.NotStarted, group.WorkStatus);

            group.Start();
            group.Cancel();
            Assert.Equal(WorkItemStatus.Cancelled, group.WorkStatus);
            // The group reports Cancelled at once, while the child stays Cancelling until its own
            // Finish.
            Assert.Equal(WorkItemStatus.Cancelling, child.WorkStatus);
            child.Finish();
            Assert.Equal(WorkItemStatus.Cancelled, child.WorkStatus);
            Assert.Equal(WorkItemStatus.Cancelled, group.WorkStatus);
            // A second Finish after cancellation must not call AfterCancelOrFinish again, so the
            // count stays 1.
            child.Finish();
            Assert.Equal(1, child.AfterCancelOrFinishCalls);
        }
    }
}
