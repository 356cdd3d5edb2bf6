/*
 * Finds, creates and controls the communication drivers as one process-wide instance. LoadAll
 * loads every "*DriverModule.dll" below the application directory, then creates one object for
 * each public concrete type in the loaded assemblies that implements IDriver. StartAll and StopAll
 * call each driver in turn, logging failures so that one driver cannot stop the others. The
 * remaining methods look up a driver by name and forward the license, interface and information
 * calls to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using Bravorio.Communication.CommService.Contracts;
using Bravorio.Communication.CommService.Properties;
using log4net;

namespace Bravorio.Communication.CommService {
   public class DriverLoader {
      private static DriverLoader sDriverLoader;
      private static readonly ILog sLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
      /// <summary>
      /// Parsed once, when the type initializes; an invalid address setting therefore makes the
      /// first use of DriverLoader throw.
      /// </summary>
      private static readonly IPEndPoint cIpEndpoint = new IPEndPoint(IPAddress.Parse(Settings.Default.ServerIPAddress), Settings.Default.ServerTcpPort);

      private DriverList mDriverList;

      /// <summary>
      /// Created on first access, with no locking.
      /// </summary>
      public static DriverLoader Instance {
         get {
            if (sDriverLoader == null) {
               sDriverLoader = new DriverLoader();
            }
            return sDriverLoader;
         }
      }

      private DriverLoader() {
         mDriverList = new DriverList();
      }

      public IDriver[] DriverList {
         get { return mDriverList.ToArray(); }
      }

      public void LoadAll() {
         Type[] types = GetDriverTypes();
         foreach (Type type in types) {
            try {
               // The type needs a public parameterless constructor. A constructor that throws
               // arrives wrapped, so the log uses the inner message.
               IDriver driver = (IDriver)Activator.CreateInstance(type);
               if (driver != null) {
                  mDriverList.Add(driver);
               }
            }
            catch (Exception ex) {
               if (sLog.IsErrorEnabled) {
                  sLog.ErrorFormat("Exception when creating driver '{0}'.\r\nException: '{1}'", type.FullName, (ex.InnerException ?? ex).Message);
               }
            }
         }
      }

      private Type[] GetDriverTypes() {
         // Searches subdirectories too, and a file that fails to load is logged and skipped.
         string[] files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*DriverModule.dll", SearchOption.AllDirectories);
         foreach (string file in files) {
            try {
               Assembly.LoadFile(file);
            } catch (Exception ex) {
               if (sLog.IsErrorEnabled) {
                  sLog.ErrorFormat("Exception when loading driver module '{0}'.\r\nException: '{1}'", file, ex.Message);
               }
            }
         }
         // Scans every assembly in the domain, including those loaded before this call, not just
         // the driver modules.
         Assembly[] myAssemblies = AppDomain.CurrentDomain.GetAssemblies();
         List<Type> myTypes = new List<Type>();
         foreach (Assembly myAssembly in myAssemblies) {
            // Dynamic assemblies do not support GetExportedTypes, so they are skipped.
            if (myAssembly is System.Reflection.Emit.AssemblyBuilder) continue;
            Type[] types;
            try {
               types = myAssembly.GetExportedTypes();
            } catch (Exception ex) {
               // a module whose dependency is missing loads, but its types do not
               if (sLog.IsErrorEnabled) {
                  sLog.ErrorFormat("Exception when reading the types of '{0}'.\r\nException: '{1}'", myAssembly.FullName, ex.Message);
               }
               continue;
            }
            foreach (Type type in types) {
               // Only public concrete implementations can be created; interfaces and abstract
               // bases are left out.
               if (typeof(IDriver).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface) {
                  myTypes.Add(type);
               }
            }
         }
         return myTypes.ToArray();
      }

      internal void StartAll() {
         foreach (IDriver driver in mDriverList) {
            try {
               // If StartCommunication throws, SearchDevices is skipped for that driver, and the
               // loop moves on to the next one.
               driver.StartCommunication(cIpEndpoint);
               driver.SearchDevices();
            } catch (Exception ex) {
               if (sLog.IsErrorEnabled) {
                  sLog.ErrorFormat("Exception when starting communication of driver '{0}'.\r\nException: '{1}'", driver.DriverName, ex.Message); 
               }
            }
         }
      }

      internal void StopAll() {
         foreach (IDriver driver in mDriverList) {
            try {
               driver.StopCommunication();
            } catch (Exception ex) {
               if (sLog.IsErrorEnabled) {
                  sLog.ErrorFormat("Exception when stopping communication of driver '{0}'.\r\nException: '{1}'", driver.DriverName, ex.Message); 
               }
            }
         }
      }

      public object GetDriverInformation(string driverName) {
         try {
            IDriver driver = mDriverList[driverName];
            if (driver != null) {
               return driver.GetDriverInformation();
            }
         } catch (Exception ex) {
            if (sLog.IsErrorEnabled) {
               sLog.ErrorFormat("Exception when getting information from driver '{0}'.\r\nException: '{1}'", driverName, ex.Message); 
            }
         }
         // Null means either that no driver has this name or that the driver threw.
         return null;
      }

      /// <summary>
      /// Unlike the lookups above, this has no catch, so a driver's exception reaches the remote
      /// caller.
      /// </summary>
      internal void SetDriverLicense(string driverName, string licenseKey) {
         IDriver driver = mDriverList[driverName];
         if (driver != null) {
            driver.SetLicense(licenseKey);
         }
      }

      internal void SetDriverInterface(string driverName, string driverInterface) {
         IDriver driver = mDriverList[driverName];
         if (driver != null) {
            driver.SetDriverInterface(driverInterface);
         }
      }

      /// <summary>
      /// Names are compared ordinally and case-sensitively, and the first match decides the result.
      /// False covers both an unknown name and a driver whose check threw.
      /// </summary>
      internal bool IsLicensed(string driverName) {
         foreach(IDriver driver in mDriverList) {
            try {
               if (driver.DriverName.Equals(driverName)) {
                  return driver.IsLicensed;
               }
            } catch (Exception ex) {
               if (sLog.IsErrorEnabled) {
                  sLog.ErrorFormat("Exception when checking if driver '{0}' is licensed.\r\nException: '{1}'", driver.DriverName, ex.Message); 
               }
            }
         }
         return false;
      }
   }
}
