/*
 * Lets the framework's tests drive the internal input seams (keyboard, mouse and screen input
 * states) without a real keyboard or mouse.
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Bespoke.Games.Framework.Tests")]
