using System.Collections.Generic;
using System.Drawing;

namespace Ralsanex.Fip.Images
{
    /// <summary>
    /// One drawing context a size, kept for reuse (callers lock it while they draw).
    /// </summary>
    public static class DrawingContextFactory
    {
        /// <summary>
        /// Entries are never removed or disposed; one context stays for each distinct size asked
        /// for.
        /// </summary>
        private static readonly Dictionary<Size, DrawingContextBase> _contexts = new Dictionary<Size, DrawingContextBase>();

        public static DrawingContextBase Get(Size size)
        {
            // The lock covers only the lookup. The returned context is shared by every caller of
            // the same size.
            lock (_contexts)
            {
                if (!_contexts.TryGetValue(size, out var context))
                {
                    context = DrawingContextBase.Create(size, true);
                    _contexts[size] = context;
                }

                return context;
            }
        }
    }
}
