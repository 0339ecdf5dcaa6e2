using Bespoke.Common;

namespace Bespoke.MultiTouch.Framework.Ink
{
	/// <summary>
	/// A trained symbol paired with the probability given to it by a classification.
	/// </summary>
	public class ClassifiedSymbol
	{
		private TrainedSymbol mSymbol;
		private double mProbability;

		/// <summary>
		/// Gets the symbol
		/// </summary>
		public TrainedSymbol Symbol
		{
			get { return mSymbol; }
		}

		/// <summary>
		/// Gets the probability of the classification
		/// </summary>
		public double Probability
		{
			get { return mProbability; }
		}

		/// <summary>
		/// Initializes an instance of the ClassifiedSymbol class
		/// </summary>
		public ClassifiedSymbol(TrainedSymbol symbol, double probability)
		{
			// Symbol may not be null; probability is stored as given without range checks.
			Assert.ParamIsNotNull("symbol", symbol);

			mSymbol = symbol;
			mProbability = probability;
		}
	}
}
