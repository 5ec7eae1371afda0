/*
 * Describes a job by its id, a list of identifier key/value pairs and a due date. The id and the
 * list reference are fixed by the constructor, but the due date stays settable.
 */
using System;
using System.Collections.Generic;

namespace FipApp.TestFlow
{
    sealed class JobProperties
    {
        public JobProperties(Guid jobId, List<KeyValuePair<string, string>> identifiers, DateTime dueDate)
        {
            JobId = jobId;
            Identifiers = identifiers;
            DueDate = dueDate;
        }
        public DateTime DueDate { get; set; }
        public List<KeyValuePair<string, string>> Identifiers { get; private set; }
        public Guid JobId { get; private set; }
    }
}
