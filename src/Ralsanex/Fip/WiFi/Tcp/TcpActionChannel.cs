namespace Ralsanex.Fip.WiFi.Tcp
{
    /// <summary>
    /// Канал действия.
    /// </summary>
    internal enum TcpActionChannel
    {
        /// <summary>
        /// Основной.
        /// </summary>
        Primary,

        /// <summary>
        /// Видеопоток.
        /// </summary>
        LiveVideo,

        /// <summary>
        /// Дополнительный.
        /// </summary>
        Secondary
    }
}
