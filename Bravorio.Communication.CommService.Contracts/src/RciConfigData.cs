using System;
using System.Globalization;

namespace Bravorio.Communication.CommService.Contracts
{
   /// <summary>
   /// Enummaration of available lon interface types.
   /// </summary>
   public enum LonInterfaceType
   {
      /// <summary>
      ///  PC LTA 20 USB/EIA852
      /// </summary>
      PCLTA20 = 4,

      /// <summary>
      /// eXtendet LON USB
      /// </summary>
      XLONUSB,

      /// <summary>
      /// Ethernet Interface
      /// </summary>
      SNI210,

      /// <summary>
      /// Direct connection, no external module
      /// </summary>
      DirectSelectNoneIfModule
   };


   /// <summary>
   /// Serializable LON interface settings; the neuron ID and licence key are stored as text.
   /// </summary>
   [Serializable]
   public class RciLonConfigData
   {
      private bool mIsLicenseOk;

      // initialize into xLonUsb mode
      private LonInterfaceType mLonInterface = LonInterfaceType.XLONUSB;

      private string mNeuronId = string.Empty;
      private string mLicenseKey = string.Empty;



      public RciLonConfigData()
      {
      }

      public RciLonConfigData(LonInterfaceType lonInterface, string neuronId, string licenseKey, bool isLicenseOk)
      {
         mLonInterface = lonInterface;
         mNeuronId = neuronId;
         mLicenseKey = licenseKey;
         mIsLicenseOk = isLicenseOk;
      }

      public LonInterfaceType LonInterface
      {
         get
         {
            return mLonInterface;
         }
         set
         {
            mLonInterface = value;
         }
      }

      public string NeuronId
      {
         get
         {
            return mNeuronId;
         }
         set
         {
            mNeuronId = value;
         }
      }

      public string LicenseKey
      {
         get
         {
            return mLicenseKey;
         }
         set
         {
            mLicenseKey = value;
         }
      }

      public bool IsLicenseOk
      {
         get
         {
            return mIsLicenseOk;
         }
         set
         {
            mIsLicenseOk = value;
         }
      }


      /// <summary>
      /// Comma-separated as "neuronId,licenseKey,interface", with the interface written as its enum
      /// name, e.g. "XLONUSB".
      /// </summary>
      public string GetDataString()
      {
         return String.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", mNeuronId, mLicenseKey, mLonInterface);
      }

      /// <summary>
      /// Expects at least three comma-separated fields; fewer throw IndexOutOfRangeException.
      /// Commas inside a value shift the fields.
      /// </summary>
      public void SetDataFromString(string data)
      {
         string[] settings = data.Split(',');
         mNeuronId = settings[0];
         mLicenseKey = settings[1];
         // Parses the third field as the enum name written by GetDataString or as its integer,
         // e.g. "XLONUSB" or "5" give XLONUSB.
         mLonInterface = (LonInterfaceType)Enum.Parse(typeof(LonInterfaceType), settings[2]);
      }

      /// <summary>
      /// Equality covers interface, licence key and neuron ID; IsLicenseOk is ignored.
      /// </summary>
      public override bool Equals(Object obj)
      {
         // If parameter is null return false.
         if (obj == null)
         {
            return false;
         }

         // If parameter is of another type return false.
         if (GetType() != obj.GetType())
         {
            return false;
         }
         var p = (RciLonConfigData)obj;
         if ((mLonInterface != p.LonInterface) || (mLicenseKey != p.LicenseKey) || (mNeuronId != p.NeuronId))
         {
            return false;
         }
         return true;
      }

      public override int GetHashCode()
      {
         // Throws when the licence key or neuron ID is null, which the four-argument constructor
         // and the setters allow.
         return mLonInterface.GetHashCode() ^ mLicenseKey.GetHashCode() ^ mNeuronId.GetHashCode();
      }

   }
}
