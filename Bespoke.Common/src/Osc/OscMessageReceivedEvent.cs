/*
 * Handler for the message-received event of an OSC server.
 */
namespace Bespoke.Common.Osc
{
    /// <summary>
    /// Handles a message received by an <see cref="OscServer"/>.
    /// </summary>
    public delegate void OscMessageReceivedHandler(object sender, OscMessageReceivedEventArgs e);
}
