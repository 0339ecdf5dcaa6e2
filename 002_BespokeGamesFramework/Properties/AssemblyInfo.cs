/*
 * Lets the head tracking tests drive KeyboardComponent's state (SetState) instead of a keyboard.
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Bespoke.Games.Framework.TrackIR.Tests")]
