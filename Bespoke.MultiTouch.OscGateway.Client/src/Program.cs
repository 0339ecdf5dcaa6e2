/*
 * Console client that reads an optional port, transmitter address and transmission type from the
 * command line, falling back to the transmitter's default port, loopback and Both. It starts a
 * Receiver with those settings. Each time the receiver raises its alive event, the console is
 * cleared and the current FtirPoints count is printed. A key press stops the receiver.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Bespoke.Common;
using Bespoke.Common.Net;
using Bespoke.MultiTouch.Framework.Gateway.Osc;

namespace Bespoke.MultiTouch.OscGateway.Client
{
    public class Program
    {
        private static readonly string PORT_ARGUMENT = "port";
        private static readonly string TRANSMITTER_ADDRESS_ARGUMENT = "transmitterAddress";
        private static readonly string TRANSMISSION_TYPE_ARGUMENT = "transmissionType";

        private static Receiver sReceiver;

        static void Main(string[] args)
        {
            CommandLineParser commandLineArgs = new CommandLineParser(args);

            // int.Parse throws on a non-numeric value, so a bad port ends the program before any
            // receiver exists.
            int port = commandLineArgs.ContainsKey(PORT_ARGUMENT)
                ? int.Parse(commandLineArgs[PORT_ARGUMENT])
                : Transmitter.DefaultTransmissionPort;

            IPAddress transmitterAddress = commandLineArgs.ContainsKey(TRANSMITTER_ADDRESS_ARGUMENT)
                                       ? IPAddress.Parse(commandLineArgs[TRANSMITTER_ADDRESS_ARGUMENT])
                                       : IPAddress.Loopback;

            // Parsing ignores case, so "both" matches Both, while an unknown name throws.
            TransmissionType transmissionType = commandLineArgs.ContainsKey(TRANSMISSION_TYPE_ARGUMENT)
                            ? (TransmissionType)Enum.Parse(typeof(TransmissionType), commandLineArgs[TRANSMISSION_TYPE_ARGUMENT], true)
                            : TransmissionType.Both;

            sReceiver = new Receiver(transmitterAddress, port, transmissionType);
            // Subscribing before Start puts the handler in place before the receiver starts.
            sReceiver.AliveMessageReceived += new Receiver.AliveMessageReceivedHandler(sReceiver_AliveMessageReceived);
            sReceiver.Start();

            Console.WriteLine("Subscriber\nPress any key to exit.");

            Console.ReadKey();
            sReceiver.Stop();
        }

        private static void sReceiver_AliveMessageReceived(object sender, EventArgs e)
        {
            // Clearing erases the banner, so it is printed again.
            Console.Clear();
            Console.WriteLine("Subscriber\nPress any key to exit.");
            // The count is read through the static field; the sender argument is not used.
            Console.WriteLine("\nFtirPoints " + sReceiver.CurrentFtirPoints.Count);
        }
    }
}
