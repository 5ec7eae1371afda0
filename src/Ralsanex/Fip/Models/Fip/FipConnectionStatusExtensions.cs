/*
 * Maps a probe connection status to the kind of user message that reports it.
 */
using Ralsanex.Fip.Models.UserMessages;

namespace Ralsanex.Fip.Models.Fip
{
  public static class FipConnectionStatusExtensions
  {
    public static UserMessageType Convert(this FipConnectionStatus status)
    {
      switch (status)
      {
        case FipConnectionStatus.CriticalError:
          return UserMessageType.FipCriticalError;
        case FipConnectionStatus.AlreadyInUse:
        // A dual-mode status is reported with the same message as a probe already in use.
        case FipConnectionStatus.DualMode:
          return UserMessageType.FipAlreadyInUse;
        case FipConnectionStatus.TemperatureTooHigh:
          return UserMessageType.FipTemperatureTooHigh;
        case FipConnectionStatus.ProtectionViolation:
          return UserMessageType.FipProtectionViolation;
        case FipConnectionStatus.NetworkConnectionFailed:
          return UserMessageType.FipConnectError;
        // These statuses produce no user message.
        case FipConnectionStatus.None:
        case FipConnectionStatus.Cancelled:
          return UserMessageType.None;

        // Every status not listed above, Connected included, maps to the connection-lost message.
        default:
          return UserMessageType.FipConnectionLost;
      }
    }
  }
}
