using System;
using System.Threading;

namespace Bravorio.Communication.CommServiceManager
{
  internal class SingleInstance : IDisposable
  {
    private Mutex mMutex;
    private bool mOwned;

    /// <summary>
    /// Every process given the same GUID opens the same named mutex.
    /// </summary>
    public SingleInstance(Guid guid)
    {
      mMutex = new Mutex(false, guid.ToString());
    }

    /// <summary>
    /// False means this process acquired the mutex within 10 ms.
    /// </summary>
    public bool IsRunning
    {
      get 
      {
        // A return value indicating whether the
        // current instance owns the mutex. We quit
        // immediately if the method returns false.
        mOwned = mMutex.WaitOne(10, true);
        return !mOwned;
      }
    }

    public void Dispose()
    {
      // Only the owner may release the mutex; an instance that did not get it just closes it.
      if (mOwned)
      {
        mMutex.ReleaseMutex();
      }
      mMutex.Close();
    }
  }
}
