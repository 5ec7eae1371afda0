using System.Drawing;

namespace Ralsanex.Fip.Images
{
    /// <summary>
    /// On Android a drawing context is a <see cref="DrawingContext"/>.
    /// </summary>
    public partial class DrawingContextBase
    {
        /// <summary>
        /// Fills in the context, so Create gives the Android type instead of the base type.
        /// </summary>
        static partial void CreatePlatformContext(Size size, bool clear, ref DrawingContextBase context)
        {
            context = new DrawingContext(size, clear);
        }
    }
}
