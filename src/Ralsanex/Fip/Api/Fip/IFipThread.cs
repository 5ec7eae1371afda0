/*
 * Disposable queue that takes actions, with Wait variants, one of which returns a function's
 * value.
 */
using System;

namespace Ralsanex.Fip.Api.Fip
{
    internal interface IFipThread : IDisposable
    {
        void Enqueue(Action action);
        void EnqueueWait(Action action);
        TValue EnqueueWait<TValue>(Func<TValue> func);
    }
}
