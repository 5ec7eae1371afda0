/*
 * RunningDevice exposes platform details from a PlatformInfo supplied by a subclass. The most
 * recently constructed instance becomes the static Current, which the static KillApplication
 * relies on. Factory resolves services from an IIoc kernel, logs any resolution failure, and
 * rethrows it.
 */
using System;

namespace Ralsanex.Mvvm {
    public abstract class RunningDevice : IRunningDevice {
        readonly PlatformInfo _info;

        public PlatformType PlatformType => _info.PlatformType;
        public PlatformManufacturer PlatformManufacturer => _info.PlatformManufacturer;
        public PlatformOS OsVersion => _info.OsVersion;

        public string SerialNumber => _info.SerialNumber;

        public string ApplicationVersion => _info.ApplicationVersion;
        public string ApplicationBuild => _info.ApplicationBuild;

        public static IRunningDevice Current { get; private set; }

        protected RunningDevice(PlatformInfo info) {
            _info = info;
            // Current is set in the base constructor, before any subclass constructor body runs.
            Current = this;
        }

        public virtual void ForceCompaction() { }

        public abstract void KillApplication();

        public virtual T GetAppContext<T>() where T : class {
            // The base returns null for every T; platforms that have an app context override this.
            return default(T);
        }

        public static void KillApplication(string category, string eventName, string description) {
            // From the UI thread this is queued on the task runner; from any other thread it runs
            // inline. Exceptions are caught and logged by TaskResult.
            TaskRunner.Current.RunNotOnUiThread(() => {
                Log.Fatal(category, eventName, description);

                Current.KillApplication();
            });
        }

        protected class PlatformInfo {
            public PlatformType PlatformType { get; set; }
            public PlatformManufacturer PlatformManufacturer { get; set; }
            public PlatformOS OsVersion { get; set; }

            public string SerialNumber { get; set; }

            public string ApplicationVersion { get; set; }
            public string ApplicationBuild { get; set; }


            /// <summary>
            /// These defaults describe a Windows 10 PC until a subclass sets real values.
            /// </summary>
            public PlatformInfo() {
                PlatformType = PlatformType.Pc;
                PlatformManufacturer = PlatformManufacturer.Other;
                OsVersion = PlatformOS.Win10;
                SerialNumber = string.Empty;
                ApplicationVersion = "Not defined";
                ApplicationBuild = "Not defined";
            }
        }
    }

    public abstract class Factory : NotifierObject {
        protected readonly IIoc Kernel;

        protected Factory(IIoc kernel) {
            Kernel = kernel;
        }

        public T Get<T>() {
            try {
                return Kernel.Get<T>();
            } catch (Exception exc) {
                Log.LogError(this, exc);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }
    }
}
