/*
 * Passes each non-null workflow tracking record to the Trace listeners as text; the timeout is
 * ignored.
 */
using System;
using System.ServiceModel;
using System.Activities;
using System.Activities.Tracking;
using System.Diagnostics;
using System.Activities.Statements;
using System.ServiceModel.Description;

namespace WelvaLix.WorkflowChannel
{
    public class ConsoleTrackingParticipant : TrackingParticipant
    {
        protected override void Track(TrackingRecord record, TimeSpan timeout)
        {
            if (record != null)
            {
                // Trace.WriteLine writes the record's ToString output.
                Trace.WriteLine(record);
            }
        }
    }
}
