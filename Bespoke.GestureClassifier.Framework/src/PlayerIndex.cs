/*
 * The players a TrainedGestureSet keeps gestures for. The classifier names players the way XNA
 * does, but it uses Bespoke.Common.LinearAlgebra.Matrix, which would clash with XNA's Matrix, so
 * the enum lives here with XNA's names and values.
 */
namespace Bespoke.GestureClassifier.Framework
{
	#region PlayerIndex Enum
	/// <summary>Identifies a player (one Wii remote each)</summary>
	public enum PlayerIndex
	{
		///<summary>The first player</summary>
		One = 0,
		///<summary>The second player</summary>
		Two = 1,
		///<summary>The third player</summary>
		Three = 2,
		///<summary>The fourth player</summary>
		Four = 3
	}
	#endregion
}
