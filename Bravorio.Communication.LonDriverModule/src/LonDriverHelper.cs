/*
 * Reads and writes the LON settings (interface type, Neuron ID, license key) in the RCI_Lon
 * section of RCI.ini beside the executing assembly, and checks the license from those settings.
 */
namespace Bravorio.Communication.LonDriverModule
{

  using System;
  using System.IO;
  using System.Reflection;

  using log4net;
  using Bravorio.Common;
  using Bravorio.Communication.CommService.Contracts;

  public static class LonDriverHelper
  {

    /// <summary>
    /// Logging class
    /// </summary>
    static readonly ILog sLog = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    // RCI.ini file       

    const string cRciIniFileName = @"RCI.ini";

    const string cSectionRciLon = @"RCI_Lon";

    const string cKeyInterface = @"Interface";
    const string cKeyNeuronId = @"NeuronID";
    const string cKeyLicense = @"LicenseKey";

    /// <summary>
    /// Short-circuit: for any other interface the result is that of LicenseCheckerInterface for the
    /// Neuron ID, program version and key.
    /// </summary>
    public static Boolean CheckLicense(RciLonConfigData rciLonConfigData, String prgVersion)
    {
      //license check deactivated for USB com port
      return rciLonConfigData.LonInterface == LonInterfaceType.ITU_RF_USB_Interface
             || LicenseCheckerInterface.CheckLicense(
               rciLonConfigData.NeuronId,
               prgVersion,
               rciLonConfigData.LicenseKey);
    }

    public static RciLonConfigData ReadConfigData()
    {
      String filePath = GetRciIniFilePath();

      if (File.Exists(filePath))
      {
        IniFile iniFile = new IniFile(filePath);

        // The interface is stored as the integer value of LonInterfaceType; a non-numeric value
        // makes Convert.ToInt32 throw.
        return new RciLonConfigData
          {
            LonInterface = (LonInterfaceType)Convert.ToInt32(iniFile.ReadValue(cSectionRciLon, cKeyInterface)),
            NeuronId = iniFile.ReadValue(cSectionRciLon, cKeyNeuronId),
            LicenseKey = iniFile.ReadValue(cSectionRciLon, cKeyLicense)
          };
      }

      if (sLog.IsErrorEnabled)
      {
        // The exception is built only for its message and is never thrown; a missing file yields
        // default settings.
        FileNotFoundException fnfe = new FileNotFoundException(filePath);
        sLog.Error(fnfe.Message);
      }

      return new RciLonConfigData();
    }

    public static void WriteLicense(string license)
    {
      IniFile iniFile = new IniFile(GetRciIniFilePath());
      iniFile.WriteValue(cSectionRciLon, cKeyLicense, license);
    }

    public static void WriteLonInterface(string lonInterface)
    {
      IniFile iniFile = new IniFile(GetRciIniFilePath());
      iniFile.WriteValue(cSectionRciLon, cKeyInterface, lonInterface);
    }

    public static string GetRciIniFilePath()
    {
      // Uses the assembly's folder, not the working directory, so reads and writes reach the same
      // file wherever the process was started.
      return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), cRciIniFileName);
    }
  }
}
