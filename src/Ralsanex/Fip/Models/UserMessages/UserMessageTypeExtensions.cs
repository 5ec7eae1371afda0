/*
 * IsPositive treats a MessageType answer as positive only when it is Ok or Yes; every other value
 * gives false.
 */
namespace Ralsanex.Fip.Models.UserMessages
{
    public static class UserMessageTypeExtensions
    {

        public static bool IsPositive( this MessageType messageType )
        {
            if ( ( messageType == MessageType.Ok ) || ( messageType == MessageType.Yes ) )
            {
                return true;
            }

            return false;
        }
    }
}
