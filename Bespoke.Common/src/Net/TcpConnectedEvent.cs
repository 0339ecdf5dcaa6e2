namespace Bespoke.Common.Net
{
    /// <summary>
    /// Connected Event handler
    /// </summary>
    public delegate void TcpConnectedHandler(object sender, TcpConnectedEventArgs e);
}
