/*
 * Moves commands between peers as the XML text of an RcData record of six strings. Incoming bytes
 * go through CommandsFromStream, which cuts out each complete <RcData>…</RcData> piece. Each piece
 * then goes through FromStream, which yields a RemoteCommand or null. Outgoing commands are built
 * by the constructors, often from the nested string constants. ToStream turns them back into
 * bytes, dropping the XML declaration and namespace attributes so the text starts with the begin
 * tag that CommandsFromStream looks for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Bravorio.Communication.Common
{
  using System.Reflection;
  using log4net;

  /// <summary>
  /// XmlSerializer writes each public field as an element of the same name; a null field is left
  /// out and reads back as null.
  /// </summary>
  public sealed class RcData
  {
    public string mDst;
    public string mSrc;
    public string mCmd;
    public string mSnT;
    public string mSbS;
    public string mPrm;
  }

  public class RemoteCommand
  {
    private static readonly ILog sLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private static readonly string cXmlHeaderPart1 = "<?xml version=\"1.0\"?>" + Environment.NewLine;
    private const string cXmlHeaderPart2 = " xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"";
    private const string cCommandEndTag = "</RcData>";
    private const string cCommandBeginTag = "<RcData>";

    #region public types

    /// <summary>
    /// Values for Command; they are matched as exact strings, so both ends must spell them the same
    /// way.
    /// </summary>
    public class CommandType
    {
      public const string cRoutingTable = "RoutingTable";
      public const string cConfig = "Config";

      public const string cRequestClientInfo = "RequestClientInfo";
      public const string cAnswerClientInfo = "AnswerClientInfo";
      public const string cConnectionRejected = "ConnectionRejectedClientNameInUse";
      public const string cConnectionAccepted = "ConnectionAccepted";

      public const string cGetConnectedDevices = "GetConnectedDevices";
      public const string cGetConnectedDevicesAnswer = "GetConnectedDevicesAnswer";

      public const string cLicenseInfo = "LicenseInfo";
      public const string cUsbBoardCommand = "USBBoardCommand";
      public const string cSearchDevices = "SearchDevices";
      public const string cDriverStatus = "DriverStatus";
      public const string cRCICommand = "RCICommand";

      public const string cBinary = "Binary";
      public const string cLonBinary = "LonBinary";
      public const string cLonCommand = "LonCommand";
      public const string cLocalServicePin = "LocalServicePin";

      public const string cLoaderDescriptor = "LoaderDescriptor";
      public const string cLoaderDescriptorResponse = "LoaderDescriptorResponse";
      public const string cLoaderStart = "LoaderStart";
      public const string cLoaderAbort = "LoaderAbort";
      public const string cLoaderStatusRequest = "LoaderStatusRequest";
      public const string cLoaderStatus = "LoaderStatus";
    }

    /// <summary>
    /// Values for SendType; both constructors that take a send type default to cSingleNode.
    /// </summary>
    public class SendTypes
    {
      public const string cSingleNode = "SingleNode";
      public const string cBroadCast = "BroadCast";
      public const string cLocal = "Local";
      public const string cAllNonRoutetTraffic = "AllNonRoutetTraffic";
    }

    public class DriverStatus
    {
      public const string cStatusSearching = "StatusSearching";
      public const string cStatusReady = "StatusReady";
      public const string cStatusInitializing = "StatusInitializing";
      public const string cStatusDownloading = "StatusDownloading";
    }

    public class RemoteCommands
    {
      public const string cResetConnections = "ResetConnections";
    }
    #endregion

    #region public methods

    /// <summary>
    /// Returns null instead of throwing when the bytes are not a valid RcData document, since
    /// XmlSerializer reports that as InvalidOperationException; other exceptions still propagate.
    /// </summary>
    public static RemoteCommand FromStream(byte[] stream)
    {
      RcData resultData = null;

      XmlSerializer ser = new XmlSerializer(typeof(RcData));

      MemoryStream memStream = new MemoryStream(stream);

      try
      {
        resultData = (RcData)ser.Deserialize(memStream);
      }
      catch (InvalidOperationException)
      {
        if (sLog.IsErrorEnabled)
        {
          sLog.ErrorFormat("Invalid command stream received: '{0}'", System.Text.Encoding.ASCII.GetString(stream));
        }
      }
      if (resultData != null)
      {
        return new RemoteCommand(resultData);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Splits at each end tag. For "&lt;RcData&gt;A&lt;/RcData&gt;xy&lt;/RcData&gt;&lt;RcD" it
    /// returns one command, logs and drops "xy&lt;/RcData&gt;" because the begin tag is not at its
    /// very start, and hands back "&lt;RcD" in incomplete. The round trip through ASCII turns every
    /// non-ASCII byte into '?'.
    /// </summary>
    public static byte[][] CommandsFromStream(byte[] stream, out byte[] incomplete)
    {
      List<byte[]> resultList = new List<byte[]>();
      string sStream = System.Text.Encoding.ASCII.GetString(stream);
      while (sStream.Contains(RemoteCommand.cCommandEndTag))
      {
        string newCommand = sStream.Substring(0, sStream.IndexOf(RemoteCommand.cCommandEndTag) + RemoteCommand.cCommandEndTag.Length);
        // A piece with anything before the begin tag, even whitespace or an XML declaration, is
        // discarded.
        if (newCommand.StartsWith(RemoteCommand.cCommandBeginTag))
        {
          resultList.Add(System.Text.Encoding.ASCII.GetBytes(newCommand));
        }
        else
        {
          if (sLog.IsErrorEnabled)
          {
            sLog.ErrorFormat("Incomplete data packet received: '{0}'", newCommand);
          }
        }
        sStream = sStream.Remove(0, sStream.IndexOf(RemoteCommand.cCommandEndTag) + RemoteCommand.cCommandEndTag.Length);
      }
      // With no end tag in the buffer, the whole input comes back here unchanged apart from the
      // ASCII conversion.
      incomplete = System.Text.Encoding.ASCII.GetBytes(sStream);
      return resultList.ToArray();
    }

    /// <summary>
    /// Fills a fixed byte template, writes the address into bytes 8 and 9, and sends it locally
    /// with no source. The casts keep only the low 8 bits: subnet 3 with node 5 gives 0x03 and
    /// 0x85, while node 200 gives 0x80 + 200 = 328, which wraps to 0x48.
    /// </summary>
    public static RemoteCommand GetLonInterfaceConfigurationCommand(string destination, UInt16 subnet, UInt16 node)
    {
      byte[] parameter = new byte[] { 0x63, 0x01, 0x55, 0x00, 0x00,
                                  0x00, 0x00, 0x00, 0x00, 0x00, 0x01,
                                  0xff, 0xff, 0xff, 0xff, 0xff, 0xff };

      parameter[8] = (byte)subnet;
      parameter[9] = (byte)(0x80 + node);
      return new RemoteCommand(destination, String.Empty, CommandType.cLonBinary, parameter, SendTypes.cLocal);
    }

    /// <summary>
    /// The field order differs from the target constructor's parameters: mPrm goes fourth and mSnT
    /// fifth.
    /// </summary>
    public RemoteCommand(RcData data)
      : this(data.mDst, data.mSrc, data.mCmd, data.mPrm, data.mSnT, data.mSbS)
    {
    }

    public RemoteCommand(string destination, string source, string commandType, string parameter, string sendType = SendTypes.cSingleNode, string subSegment = "")
    {
      mData = new RcData();
      mData.mDst = destination;
      mData.mSrc = source;
      mData.mCmd = commandType;
      mData.mPrm = parameter;
      mData.mSnT = sendType;
      mData.mSbS = subSegment;
    }

    /// <summary>
    /// The bytes become upper-case hex pairs separated by spaces, so { 0x0A, 0xFF } is sent as "0A
    /// FF" and an empty array as an empty string.
    /// </summary>
    public RemoteCommand(string destination, string source, string commandType, byte[] parameter,
                         string sendType = SendTypes.cSingleNode, string subSegment = "")
      : this(destination, source, commandType, BitConverter.ToString(parameter).Replace("-", " "), sendType, subSegment)
    {
    }

    /// <summary>
    /// These read and write the shared mData record directly, so changes show up in later ToXml and
    /// ToStream output.
    /// </summary>
    public string LogicalDestination { get { return mData == null ? String.Empty : mData.mDst; } set { mData.mDst = value; } }
    public string LogicalSource { get { return mData == null ? String.Empty : mData.mSrc; } set { mData.mSrc = value; } }
    public string Command { get { return mData == null ? String.Empty : mData.mCmd; } }
    public string Parameter { get { return mData == null ? String.Empty : mData.mPrm; } }
    public string SendType { get { return mData == null ? String.Empty : mData.mSnT; } }
    public string SubSegment { get { return mData == null ? String.Empty : mData.mSbS; } set { mData.mSbS = value; } }

    /// <summary>
    /// Replaces both addresses at once; the argument order is source then destination, the reverse
    /// of the constructors.
    /// </summary>
    public void ChangeRoutingInfo(string source, string destination)
    {
      if (mData != null)
      {
        mData.mSrc = source;
        mData.mDst = destination;
      }
    }

    /// <summary>
    /// Passing a namespace list holding only the empty name keeps XmlSerializer from adding the xsi
    /// and xsd attributes, so the root is written as the bare &lt;RcData&gt; tag.
    /// </summary>
    public string ToXml()
    {
      XmlSerializer ser = new XmlSerializer(typeof(RcData));
      MemoryStream memStream = new MemoryStream();
      XmlSerializerNamespaces nmspcs = new XmlSerializerNamespaces(
        new[] { XmlQualifiedName.Empty });
      ser.Serialize(memStream, mData, nmspcs);
      return RemoveXmlHeader(memStream);

    }

    /// <summary>
    /// Produces the same text as ToXml, returned as ASCII bytes that CommandsFromStream and
    /// FromStream can read back.
    /// </summary>
    public byte[] ToStream()
    {
      XmlSerializer ser = new XmlSerializer(typeof(RcData));
      MemoryStream memStream = new MemoryStream();
      XmlSerializerNamespaces nmspcs = new XmlSerializerNamespaces(
        new[] { XmlQualifiedName.Empty });
      ser.Serialize(memStream, mData, nmspcs);

      return System.Text.Encoding.ASCII.GetBytes(RemoveXmlHeader(memStream));
    }

    #endregion

    #region private methods
    /// <summary>
    /// The declaration is removed only when it matches cXmlHeaderPart1 exactly, including the line
    /// break the platform writes after it; any other form stays in the text.
    /// </summary>
    private string RemoveXmlHeader(MemoryStream memStream)
    {

      string s = System.Text.Encoding.ASCII.GetString(memStream.ToArray());
      s = s.Replace(RemoteCommand.cXmlHeaderPart1, "");
      return s;
    } //RemoveXmlHeader()
    #endregion

    /// <summary>
    /// The record that every accessor and serializer works on; each constructor assigns it.
    /// </summary>
    private RcData mData;
  } // class RemoteCommand
} // Namespace
