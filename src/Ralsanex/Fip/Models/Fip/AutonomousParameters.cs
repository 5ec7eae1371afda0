/*
 * Carries a request to turn autonomous mode on or off and records its outcome. The requester reads
 * SetAutonomous, and the handler calls Complete, which sets Success and raises the Completed
 * notification.
 */
using Ralsanex.Fip.Device;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Fip
{
    public class AutonomousParameters : NotifierObject
    {
        private bool _completed;

        public static readonly string PropertyCompleted = "Completed";

        public AutonomousParameters(bool setAutonomous)
        {
            SetAutonomous = setAutonomous;
            Completed = false;
        }

        public bool SetAutonomous { get; private set; }
        public bool Success { get; private set; }
        public bool Completed
        {
            get { return _completed; }
            private set { ChangeProperty(PropertyCompleted, value, ref _completed); }
        }

        /// <summary>
        /// Success is assigned before Completed so that observers reacting to the Completed
        /// notification already read the final Success value.
        /// </summary>
        public void Complete(bool success)
        {
            Success = success;
            Completed = true;
        }
    }
}
