/*
 * The contract of a gesture classifier: given a recorded Gesture, name the trained gestures it
 * matches. StatisticalClassifier implements it.
 */
namespace Bespoke.GestureClassifier.Framework
{
	#region IClassifier Interface
	/// <summary>Defines the contract that gesture classifiers uphold</summary>
	public interface IClassifier
	{
		/// <summary>Classifies a gesture against the trained gestures</summary>
		/// <param name="gesture">The Gesture to classify</param>
		/// <returns>A ClassifiedGestureCollection holding the matching trained gestures, best first</returns>
		ClassifiedGestureCollection ClassifyGesture(Gesture gesture);
	}
	#endregion
}
