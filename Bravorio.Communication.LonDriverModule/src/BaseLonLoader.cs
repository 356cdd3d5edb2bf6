/*
 * Base class for LON download jobs. It holds the targets and descriptor settings of one download,
 * and a shared LoaderStatus that subclasses update and publish through StatusChanged. It also
 * holds the abort and dispose logic. Subclasses start their work on mLoaderThread from startLoad,
 * check mAborted while running and report the final status themselves. abortLoad reports Aborted
 * directly only when no such thread is running, and Dispose aborts first and then waits for the
 * thread.
 */
namespace Bravorio.Communication.LonDriverModule
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    using Bravorio.Communication.Common;


    public class BaseLonLoader : ILoader
    {
        public DownloadObjectType ObjectType { get; set; }

        public ushort DownloadIdent { get; set; }

        public string LoaderID { get; set; }

        public string ResourceName { get; set; }

        public DownloadResourceType ResourceType { get; set; }

        public LoaderStatus LoaderStatus { get; protected set; }

        public bool SendViaNeuronID { get; set; }

        /// <summary>
        /// Each interface maps to the devices to load through it; the broadcast loader uses only
        /// the keys.
        /// </summary>
        public Dictionary<LonInterface, List<LonDevice>> DownloadTargets { get; set; }

        /// <summary>
        /// Set by abortLoad and read by the loader thread at its own check points, where it stops.
        /// </summary>
        protected bool mAborted;
        protected Thread mLoaderThread;

        /// <summary>
        /// Signalled by a loader thread at the end of a run that was aborted.
        /// </summary>
        protected AutoResetEvent AbortFinishedEvent;

        private EventHandler<LoaderStatus> _statusChanged;

        public event EventHandler<LoaderStatus> StatusChanged
        {
            // Lock-free subscribe: delegates are immutable, so a combined copy is built and
            // swapped in only if the field still holds the value it was built from; otherwise
            // another thread changed it in between and the loop retries with the new value.
            add
            {
                EventHandler<LoaderStatus> original;
                EventHandler<LoaderStatus> previous = _statusChanged;
                do
                {
                    original = previous;
                    EventHandler<LoaderStatus> modified = (EventHandler<LoaderStatus>)System.Delegate.Combine(original, value);
                    previous = System.Threading.Interlocked.CompareExchange(ref _statusChanged, modified, original);
                } while (previous != original);
            }
            // Same retry loop as add, removing the handler instead.
            remove
            {
                EventHandler<LoaderStatus> original;
                EventHandler<LoaderStatus> previous = _statusChanged;
                do
                {
                    original = previous;
                    EventHandler<LoaderStatus> modified = (EventHandler<LoaderStatus>)System.Delegate.Remove(original, value);
                    previous = System.Threading.Interlocked.CompareExchange(ref _statusChanged, modified, original);
                } while (previous != original);
            }
        }

        public BaseLonLoader(Dictionary<LonInterface, List<LonDevice>> downloadTargets, LoaderDescriptor descriptor, ushort downloadIdent)
        {
            AbortFinishedEvent = new AutoResetEvent(false);

            DownloadTargets = downloadTargets;
            ResourceType = (DownloadResourceType)descriptor.ResourceType;
            ResourceName = descriptor.ResourceName;
            SendViaNeuronID = descriptor.ViaNeuronID;
            ObjectType = (DownloadObjectType)descriptor.ObjectType;

            DownloadIdent = downloadIdent;

            // A new job starts Queued at 0 % with no node selected.
            LoaderStatus = new LoaderStatus();
            LoaderStatus.Status = LoaderStatusType.Queued;
            LoaderStatus.Progress = 0;
            LoaderStatus.NeuronString = string.Empty;
            LoaderStatus.Subnet = 0;
            LoaderStatus.Node = 0;
        }

        public virtual void startLoad()
        {
        }

        public virtual void abortLoad()
        {
            mAborted = true;
            // With no thread running nothing else would report the abort, so it is reported here;
            // a running loader thread reports it when it stops.
            if ((mLoaderThread == null) || (!mLoaderThread.IsAlive))
            {
                LoaderStatus.Status = LoaderStatusType.Aborted;
                FireStatusChanged();
            }
        }

        protected virtual void FireStatusChanged()
        {
            // Copied to a local so an unsubscribe on another thread between the null check and the
            // call cannot leave a null delegate to invoke. Handlers get the shared LoaderStatus
            // object, which the loader keeps changing after the call.
            EventHandler<LoaderStatus> handler = _statusChanged;
            if (handler != null)
            {
                handler(this, LoaderStatus);
            }
        }

        protected virtual void FireStatusChangedSpecific(LoaderStatus loaderStatus)
        {
            EventHandler<LoaderStatus> handler = _statusChanged;
            if (handler != null)
            {
                handler(this, loaderStatus);
            }
        }

        public virtual void ProcessLonMessage(LonDevice sender, byte[] msg, bool isResponse)
        {
        }

        public virtual void ProcessMessageCompletion(LonDevice sender, bool success)
        {
        }

        /// <summary>
        /// Waits up to 2000 ms for the thread to finish after the abort, then aborts the thread
        /// outright; called on the loader thread itself, by a handler of its final status, it
        /// does neither.
        /// </summary>
        public virtual void Dispose()
        {
            if (!mAborted)
            {
                abortLoad();
            }
            if ((mLoaderThread != null) && (mLoaderThread.IsAlive) && (mLoaderThread != Thread.CurrentThread))
            {
                if (!(mLoaderThread.Join(2000)))
                {
                    mLoaderThread.Abort();
                }
            }
        }
    }
}
