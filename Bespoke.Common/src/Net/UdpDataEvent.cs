namespace Bespoke.Common.Net
{
    /// <summary>
    /// Data Received Event handler for Udp Server
    /// </summary>
    public delegate void UdpDataReceivedHandler(object sender, UdpDataReceivedEventArgs e);
}
