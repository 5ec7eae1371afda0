namespace FipMobile.Droid
{
    /// <summary>
    /// The Forms application of FipMobile.
    /// </summary>
    class FipMobileApp : CmaxMobileApp
    {
        /// <summary>
        /// Hands the shared application and its container to CmaxMobileApp unchanged.
        /// </summary>
        public FipMobileApp(FipApplicationMobile fipApplication)
            : base(fipApplication)
        {
        }
    }
}
