/*
 * A disposable image object that also exposes a parameterless Preload step.
 */
using System;

namespace Ralsanex.Fip.Models.Tests
{
    public interface ICmaxDrawable : IDisposable
    {
        void Preload();
    }
}
