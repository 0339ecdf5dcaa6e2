namespace Bespoke.Common.Net
{
    /// <summary>
    /// Data Send eventhandler
    /// </summary>
    public delegate void TcpDataSentHandler(object sender, TcpDataSentEventArgs e);

    /// <summary>
    /// Data Received Event handler
    /// </summary>
    public delegate void TcpDataReceivedHandler(object sender, TcpDataReceivedEventArgs e);
}
