/*
 * Throttles an action to at most one scheduled run per window of the given milliseconds. In
 * delayed mode it sleeps the window on the task runner and then runs whichever action was stored
 * last. For example, with 500 ms and calls at 0, 100 and 300 ms, the last two return false but
 * replace the stored action, so the 300 ms action runs at about 500 ms.
 */
using System;

namespace Ralsanex.Mvvm {
    public class Debounce {
        private readonly int _debounceMilliseconds;
        private readonly bool _useDebounceTimeBeforeExecute;

        private DateTime _debounceTime;
        private volatile Action _debounceAction;
        private readonly object _lock;


        public Debounce(int debounceMilliseconds, bool useDebounceTimeBeforeExecute) {
            _debounceMilliseconds = debounceMilliseconds;
            _useDebounceTimeBeforeExecute = useDebounceTimeBeforeExecute;
            _debounceTime = DateTime.MinValue;
            _lock = new object();
        }

        public bool Set(Action debounceAction) {
            lock (_lock) {
                _debounceAction = debounceAction;
            }

            // The action is stored before this check, so a rejected call still replaces the one
            // that a pending delayed run will pick up.
            if (!IsReady()) {
                return false;
            }

            _debounceTime = DateTime.Now;

            TaskRunner.Current.Run(() => {
                if (_useDebounceTimeBeforeExecute) {
                    TaskRunner.Current.Sleep(_debounceMilliseconds);
                }

                // In delayed mode this reads the latest stored action; otherwise it runs the
                // action passed to this accepted call.
                lock (_lock) {
                    if (_debounceAction != null ) {
                        (_useDebounceTimeBeforeExecute ? _debounceAction : debounceAction)();
                    }
                }
            });

            return true;
        }

        public bool IsReady()
        {
            return (DateTime.Now - _debounceTime).TotalMilliseconds > _debounceMilliseconds;
        }
    }
}
