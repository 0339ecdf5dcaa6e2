namespace Bespoke.MultiTouch.Framework.Ink
{
	/// <summary>
	/// Defines the contract that gestures, symbols, command classifiers uphold
	/// </summary>
	public interface IClassifier
	{
		/// <summary>
		/// Returns the symbol chosen for the given ink segment.
		/// </summary>
		ClassifiedSymbol ClassifySymbol(InkSegment inkSegment);
	}
}
