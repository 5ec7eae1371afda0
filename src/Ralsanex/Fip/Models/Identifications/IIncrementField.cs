namespace Ralsanex.Fip.Models.Identifications
{
    /// <summary>
    /// An identification increment: its value, start, stop, step and format.
    /// </summary>
    public interface IIncrementField
    {
        /// <summary>
        /// Matches a field id. FipIdentification drops increments whose field it lacks.
        /// </summary>
        int Id { get; }

        int Value { get; }

        int Order { get; }

        int Start { get; }

        int Stop { get; }

        int Step { get; }

        int Format { get; }

        bool Active { get; }
    }
}
