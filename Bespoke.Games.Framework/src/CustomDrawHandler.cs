namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Defines the custom drawing event handler
    /// </summary>
    public delegate void CustomDrawHandler(object sender, CustomDrawEventArgs e);
}
