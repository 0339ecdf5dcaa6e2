namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Defines the custom update event handler
    /// </summary>
    public delegate void CustomUpdateHandler(object sender, CustomUpdateEventArgs e);
}
