/*
 * Four kinds of user message: information, error, question and warning.
 */
namespace Ralsanex.Fip.Models.UserMessages
{
    public enum MessageSeverity
    {
        Information,

        Error,

        Question,

        Warning
    }
}
