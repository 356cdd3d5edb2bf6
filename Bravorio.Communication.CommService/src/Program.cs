using System;
using System.Collections;
using System.ServiceProcess;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using Bravorio.Communication.CommService.Contracts;
using Bravorio.Communication.CommService.Properties;
using log4net.Appender;
using log4net.Layout;

namespace Bravorio.Communication.CommService {
   static class Program {
      private static TcpChannel sTcpChannel;
      private static RemoteServer sRemoteServer;
      private static Service sServiceToRun;
      
      /// <summary>
      /// The main entry point for the application.
      /// </summary>
      [STAThread]
      static void Main() {

         InitializeLogger();

         sRemoteServer = new RemoteServer(Settings.Default.RemoteServerName);
         System.Runtime.Remoting.ObjRef remoteRef = null;

         sServiceToRun = new Service();
         sRemoteServer.ServiceData = sServiceToRun;
         try {
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
            IDictionary props = new Hashtable();
            props["port"] = Settings.Default.RemotePort;
            props["name"] = Constants.cServerPortName;
            props["exclusiveAddressUse"] = false;
            // only the tray manager on this machine reads and sets the service's data
            props["rejectRemoteRequests"] = true;
            sTcpChannel = new TcpChannel(props, null, serverProvider);

            ChannelServices.RegisterChannel(sTcpChannel, false);
            // Marshal below publishes the object under this URI; registering the interface type
            // as a well-known type as well makes Mono refuse the URI as already in use.
            // create a global reference to avoid re-marshalling
             remoteRef = RemotingServices.Marshal(sRemoteServer,
                                                  Constants.cServerRemotingId);

            ServiceBase.Run(sServiceToRun);

         } finally {
             if (remoteRef != null) {
                RemotingServices.Disconnect(sRemoteServer);
             }
            if (sTcpChannel != null) {
               ChannelServices.UnregisterChannel(sTcpChannel);
            }
         }
      }

      private static void InitializeLogger() {
         if (Settings.Default.DebugOutput) {
            OutputDebugStringAppender appender = new OutputDebugStringAppender();
            appender.Layout = new PatternLayout("[%date] %-5level: %logger - %message%newline");
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(appender);
         }
      }
   }
}
