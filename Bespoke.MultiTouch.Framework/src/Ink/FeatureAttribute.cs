using System;
using Bespoke.MultiTouch.Framework.Ink;

namespace Bespoke.MultiTouch.Framework.Ink
{
	/// <summary>
	/// Feature that an ink segment has
	/// </summary>
	public class FeatureAttribute : Attribute
	{
		/// <summary>
		/// Gets the feature being defined
		/// </summary>
		public InkSegment.Features Feature
		{
			// The feature this property supplies; InkSegment uses it to build its feature lookup.
			get { return mFeature; }
		}

		/// <summary>
		/// Initializes an instance of the FeatureAttribute class
		/// </summary>
		/// <param name="feature"></param>
		public FeatureAttribute(InkSegment.Features feature)
		{
			mFeature = feature;
		}

		#region Private fields
		private InkSegment.Features mFeature;
		#endregion
	}
}
