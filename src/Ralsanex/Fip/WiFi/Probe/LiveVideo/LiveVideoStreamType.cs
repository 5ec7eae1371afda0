namespace Ralsanex.Fip.WiFi.Probe.LiveVideo
{
    /// <summary>
    /// Тип данных для потока Live Video.
    /// </summary>
    public enum LiveVideoStreamType
    {
        /// <summary>
        /// Данные передаются в формате RAW.
        /// </summary>
        Raw = 1,

        /// <summary>
        /// Данные передаются в формате JPG.
        /// </summary>
        Jpg = 2,
    }
}
