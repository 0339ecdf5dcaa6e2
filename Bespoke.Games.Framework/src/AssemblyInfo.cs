/*
 * Lets the framework's tests drive the internal input seams (keyboard, mouse and screen input
 * states) without a real keyboard or mouse, and the head tracking tests drive KeyboardComponent's
 * state (SetState) instead of a keyboard.
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Bespoke.Games.Framework.Tests")]
[assembly: InternalsVisibleTo("Bespoke.Games.Framework.TrackIR.Tests")]
