/*
 * Runs the gateway service end to end: built from port and transmission-type arguments, it must
 * deliver two shown blobs to a loopback receiver, send nothing on its port after Stop, and log its
 * start. The event log is pointed at an emptied folder and the camera at a dark frame before the
 * service exists.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using Bespoke.Common.Net;
using Bespoke.MultiTouch.Framework.Gateway.Osc;
using Bespoke.MultiTouch.OscGateway.Server;
using Xunit;

namespace GatewayTests
{
    public class GatewayServiceTests
    {
        private const int Port = 15121;

        [Fact]
        public void ServiceParsesArgumentsRunsTransmitterLogsStartAndStopsOnStop()
        {
            // Emptying the log folder keeps entries of earlier runs from satisfying the final
            // check.
            string eventLogFolder = Path.Combine(Path.GetTempPath(), "Gateway.Server.Tests", "eventlog");
            if (Directory.Exists(eventLogFolder))
            {
                Directory.Delete(eventLogFolder, true);
            }
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLogFolder);
            GatewayFrames frames = new GatewayFrames("service");

            GatewayService service = new GatewayService(new[] { "-port", Port.ToString(), "-transmissionType", "local" });
            Receiver receiver = new Receiver(IPAddress.Loopback, Port, TransmissionType.Local);
            receiver.Start();
            try
            {
                service.Run();
                // The surface takes its background from the dark frames of its first seconds.
                System.Threading.Thread.Sleep(5000);
                frames.ShowAndExpect(receiver, GatewayFrames.Two);
            }
            finally
            {
                service.Stop();
                receiver.Stop();
            }

            // A listener on the same port must get nothing while three blobs show, which proves
            // Stop ended the sending.
            frames.ShowAndExpectSilence(Port, GatewayFrames.Three);
            EventLog eventLog = new EventLog("Application");
            // The message echoes the parsed arguments and ends in Port:15121 here.
            Assert.Contains(eventLog.Entries.Cast<EventLogEntry>(), entry => entry.Source == GatewayService.SERVICE_NAME
                && entry.Message == GatewayService.SERVICE_NAME + " started - TransmissionType:Local MulticastAddress:<none> Port:" + Port);
        }
    }
}
