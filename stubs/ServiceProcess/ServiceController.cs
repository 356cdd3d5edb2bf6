// Stands in for System.ServiceProcess.ServiceController, which Mono does not implement. A service is
// an exe run by mono-service: its path comes from the environment variable <ServiceName>_EXE or else
// from the appSettings key <ServiceName> (relative to the program's folder); its state is read from
// the lock file <temp>/<ServiceName>.lock that mono-service writes with the pid of its process.
using System.Configuration;
using System.Diagnostics;
using System.IO;

namespace System.ServiceProcess
{
  public enum ServiceControllerStatus
  {
    Stopped = 1,
    StartPending,
    StopPending,
    Running,
    ContinuePending,
    PausePending,
    Paused
  }

  public class ServiceController
  {
    private readonly string mServiceName;
    private ServiceControllerStatus? mStatus;

    public ServiceController(string name)
    {
      mServiceName = name;
    }

    public string ServiceName
    {
      get { return mServiceName; }
    }

    public string DisplayName
    {
      get { return mServiceName; }
    }

    private string LockFile
    {
      get { return Path.Combine(Path.GetTempPath(), mServiceName + ".lock"); }
    }

    /// <summary>
    /// Path of the service's exe; an unknown service throws InvalidOperationException, as on Windows.
    /// </summary>
    private string ExePath
    {
      get
      {
        string path = Environment.GetEnvironmentVariable(mServiceName + "_EXE") ?? ConfigurationManager.AppSettings[mServiceName];
        if (path != null)
        {
          path = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
        }
        if (path == null || !File.Exists(path))
        {
          throw new InvalidOperationException(string.Format("Service {0} was not found on computer.", mServiceName));
        }
        return path;
      }
    }

    /// <summary>
    /// Read once and kept until Refresh, like Windows' ServiceController.
    /// </summary>
    public ServiceControllerStatus Status
    {
      get
      {
        if (mStatus == null)
        {
          string exe = ExePath;
          mStatus = ServiceProcess() != null ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
        }
        return mStatus.Value;
      }
    }

    public void Refresh()
    {
      mStatus = null;
    }

    public void Start()
    {
      if (ServiceProcess() != null)
      {
        throw new InvalidOperationException(string.Format("Service {0} is already running.", mServiceName));
      }
      // mono-service refuses to start while a lock file is left from a process that ended abruptly.
      File.Delete(LockFile);
      // mono-service makes the working directory the service's base directory, where it finds its
      // files.
      string exe = ExePath;
      ProcessStartInfo startInfo = new ProcessStartInfo("mono-service", string.Format("-l:\"{0}\" \"{1}\"", LockFile, exe));
      startInfo.WorkingDirectory = Path.GetDirectoryName(exe);
      startInfo.UseShellExecute = false;
      using (Process.Start(startInfo))
      {
      }
    }

    public void Stop()
    {
      Process process = ServiceProcess();
      if (process == null)
      {
        throw new InvalidOperationException(string.Format("Service {0} is not running.", mServiceName));
      }
      // mono-service ends the service on SIGTERM and removes its lock file.
      using (Process.Start(new ProcessStartInfo("kill", process.Id.ToString()) { UseShellExecute = false }))
      {
      }
    }

    /// <summary>
    /// The live process whose pid the lock file holds, or null.
    /// </summary>
    private Process ServiceProcess()
    {
      int pid;
      if (!File.Exists(LockFile) || !int.TryParse(File.ReadAllText(LockFile).Trim(), out pid))
      {
        return null;
      }
      try
      {
        Process process = Process.GetProcessById(pid);
        return process.HasExited ? null : process;
      }
      catch (ArgumentException)
      {
        return null;
      }
    }
  }
}
