/*
 * Holds byte arrays first in, first out across threads. A manual-reset event stays signaled while
 * the list is non-empty, so a consumer waits on DataAvailable and then calls Dequeue until it
 * returns null. Every change to the list and the event happens under the same lock, which keeps
 * the event's state in step with the count.
 */
using System.Collections.Generic;
using System.Threading;

namespace Bravorio.Communication.CommService {
   public class LogEventQueue {
      List<byte[]> mLogEventList;
      ManualResetEvent mDataAvailable;

      public LogEventQueue() {
         mLogEventList = new List<byte[]>();
         mDataAvailable = new ManualResetEvent(false);
      }

      public ManualResetEvent DataAvailable {
         get { return mDataAvailable; }
      }

      public void Enqueue(byte[] logEvent) {
         lock (mLogEventList) {
            mLogEventList.Add(logEvent);
            mDataAvailable.Set();
         }
      }

      public byte[] Dequeue() {
         lock (mLogEventList) {
            byte[] item = null;
            if (mLogEventList.Count == 0) {
               return item;
            }
            item = mLogEventList[0];
            mLogEventList.RemoveAt(0);
            // The event is reset only when the last item is removed, so a waiting consumer keeps
            // waking while items remain.
            if (mLogEventList.Count == 0) {
               mDataAvailable.Reset();
            }
            return item;
         }
      }

      public void Clear() {
         lock (mLogEventList) {
            mLogEventList.Clear();
            mDataAvailable.Reset();
         }
      }
   }
}
