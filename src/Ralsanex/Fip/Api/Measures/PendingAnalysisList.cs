/*
 * Queues measures awaiting analysis and drains them on one background task, started through
 * TaskRunner when the first item arrives. The task dequeues items one at a time, runs the analyzer
 * and then the callback on each, and stops when the queue is empty or an analysis throws. A shared
 * lock guards both the queue and the running flag. It is held during each analysis and callback,
 * so adding or clearing waits for the current item to finish.
 */
using System;
using System.Collections.Generic;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Measures
{
    class PendingAnalysisList
    {
        #region Fields

        private readonly Action<PendingAnalysis> _analysisCallBack;
        private readonly Queue<PendingAnalysis> _pendingAnalysis;
        private readonly object _lock;
        private bool _threadStarted;

        #endregion

        #region Constructor

        public PendingAnalysisList(Action<PendingAnalysis> analysisCallBack)
        {
            this._analysisCallBack = analysisCallBack;
            this._pendingAnalysis = new Queue<PendingAnalysis>();
            this._lock = new object();
        }

        #endregion

        #region Thread management

        public void AddAnalysis(PendingAnalysis analysis)
        {
            lock (this._lock)
            {
                this._pendingAnalysis.Enqueue(analysis);

                // Starts the worker only when none is running; later additions are picked up by
                // the running loop.
                if (!this._threadStarted)
                {
                    this._threadStarted = true;
                    TaskRunner.Current.Run(this.UpdateThread);
                }
            }
        }

        public void Clear()
        {
            lock (this._lock)
            {
                this._pendingAnalysis.Clear();
                // Resetting the flag makes the worker leave its loop at its next check.
                this.StopThread();
            }
        }

        private void UpdateThread()
        {
            while (this.ThreadRunning())
            {
                lock (this._lock)
                {
                    if (this._pendingAnalysis.Count == 0)
                    {
                        this.StopThread();
                        break;
                    }

                    try
                    {
                        var pendingAnalysis = this._pendingAnalysis.Dequeue();
                        CmaxApi.Current.Analyzer.AnalyzeMeasure(pendingAnalysis.ResultMeasure, pendingAnalysis.CaptureParameters);

                        this._analysisCallBack(pendingAnalysis);
                    }
                    catch
                    {
                        // Clears the running flag before rethrowing so the next AddAnalysis starts
                        // a new worker; items still queued wait until then.
                        this.StopThread();
                        throw;
                    }
                }
            }
        }

        private void StopThread()
        {
            // The lock is re-entrant, so calls made while the worker or Clear already hold it do
            // not block.
            lock (this._lock)
            {
                this._threadStarted = false;
            }
        }

        public bool ThreadRunning()
        {
            lock (this._lock)
            {
                return this._threadStarted;
            }
        }

        #endregion
    }
}
