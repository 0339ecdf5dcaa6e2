/*
 * Runs the gateway as a Windows service: the constructor reads port, multicast address and
 * transmission type from the arguments, and Run creates and starts a Transmitter from them, then
 * logs the settings to the event log. OnStart calls Run, and OnStop stops the transmitter only if
 * Run has created one.
 */
using System.Diagnostics;
using System.Net;
using System.ServiceProcess;
using Bespoke.Common;
using Bespoke.Common.Net;
using Bespoke.MultiTouch.Framework.Gateway.Osc;

namespace Bespoke.MultiTouch.OscGateway.Server
{
  public class GatewayService : ServiceBase
  {
     public static readonly string SERVICE_NAME = "Bespoke.MultiTouch.OscGateway.Service";
     public static readonly string PORT_ARGUMENT = "port";
     public static readonly string MULTICAST_ADDRESS_ARGUMENT = "multicastAddress";
     public static readonly string TRANSMISSION_TYPE_ARGUMENT = "transmissionType";

    /// <summary>
    /// Static, so all instances share these, and constructing another GatewayService overwrites the
    /// settings.
    /// </summary>
    private static Transmitter sTransmitter;
    private static int sPort;
    private static IPAddress sMulticastAddress;
    private static TransmissionType sTransmissionType;

    public GatewayService(string[] args)
    {
      var lParser = new CommandLineParser(args);
      // Malformed input throws here, not at start: int.Parse on a bad port, IPAddress.Parse on a
      // bad address, Enum.Parse on an unknown name (matched case-insensitively).
      sPort = lParser.ContainsKey(PORT_ARGUMENT) ? int.Parse(lParser[PORT_ARGUMENT]) : Transmitter.DefaultTransmissionPort;
      sMulticastAddress = lParser.ContainsKey(MULTICAST_ADDRESS_ARGUMENT) ? IPAddress.Parse(lParser[MULTICAST_ADDRESS_ARGUMENT]) : null;
      sTransmissionType = lParser.ContainsKey(TRANSMISSION_TYPE_ARGUMENT) ? (TransmissionType) System.Enum.Parse(typeof(TransmissionType), lParser[TRANSMISSION_TYPE_ARGUMENT], true) : TransmissionType.LocalBroadcast;
    }

    protected override void OnStart(string[] args)
    {
      Run();
    }

    protected override void OnStop()
    {
      if (sTransmitter != null)
        sTransmitter.Stop();
    }

    public void Run()
    {
      sTransmitter = new Transmitter(sPort, sMulticastAddress, sTransmissionType);
      sTransmitter.Start();

      var lEventLog = new EventLog(string.Empty, System.Environment.MachineName, SERVICE_NAME);
      lEventLog.WriteEntry(string.Format("{0} started - TransmissionType:{1} MulticastAddress:{2} Port:{3}",
        SERVICE_NAME, sTransmissionType, sMulticastAddress == null ? "<none>" : sMulticastAddress.ToString(), sPort));
      lEventLog.Close();
    }
  }
}
