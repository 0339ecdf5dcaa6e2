using Bespoke.Common;
using System.Xml;
using System.Drawing;

namespace Bespoke.MultiTouch.Framework
{
	/// <summary>
	/// The imaging settings read from and written to one XML element named by ELEMENT_NAME.
	/// </summary>
	public class ImagingElement
	{
		#region Public Constant ELEMENT_NAME
		public const string ELEMENT_NAME = "imaging";
		#endregion

		#region Private Constants
		private const string ROTATE_FLIP_ATTRIBUTE = "rotateFlip";
		private const string BINARY_FILTER_THRESHOLD_ATTRIBUTE = "binaryFilterThreshold";
		private const string MIN_BLOB_WIDTH_ATTRIBUTE = "minBlobWidth";
		private const string MIN_BLOB_HEIGHT_ATTRIBUTE = "minBlobHeight";
		private const string MEMORY_STREAM_SIZE_ATTRIBUTE = "memoryStreamSize";
		private const string VERTICAL_SCALE_ATTRIBUTE = "verticalScale";
		private const string HORIZONTAL_SCALE_ATTRIBUTE = "horizontalScale";
		#endregion

		#region Private fields
		private RotateFlipType mRotateFlip;
		private byte mBinaryFilterThreshold;
		private int mMinBlobWidth;
		private int mMinBlobHeight;
		private int mMemoryStreamSize;
		private float mVerticalScale;
		private float mHorizontalScale;
		#endregion

		/// <summary>
		/// Gets/Sets the rotate flip type for the image
		/// </summary>
		public RotateFlipType RotateFlip
		{
			get { return mRotateFlip; }
			set { mRotateFlip = value; }
		}

		/// <summary>
		/// Gets/Sets the binary filter threshold
		/// </summary>
		public byte BinaryFilterThreshold
		{
			get { return mBinaryFilterThreshold; }
			set { mBinaryFilterThreshold = value; }
		}

		/// <summary>
		/// Gets/Sets the blob filter min width
		/// </summary>
		public int MinBlobWidth
		{
			get { return mMinBlobWidth; }
			set { mMinBlobWidth = value; }
		}

		/// <summary>
		/// Gets/Sets the blob filter min height
		/// </summary>
		public int MinBlobHeight
		{
			get { return mMinBlobHeight; }
			set { mMinBlobHeight = value; }
		}

		/// <summary>
		/// Gets/Sets the memory stream size
		/// </summary>
		public int MemoryStreamSize
		{
			get { return mMemoryStreamSize; }
			set { mMemoryStreamSize = value; }
		}

		/// <summary>
		/// Gets/Sets the vertical scale
		/// </summary>
		public float VerticalScale
		{
			get { return mVerticalScale; }
			set { mVerticalScale = value; }
		}

		/// <summary>
		/// Gets/Sets the horizontal scale
		/// </summary>
		public float HorizontalScale
		{
			get { return mHorizontalScale; }
			set { mHorizontalScale = value; }
		}

		/// <summary>
		/// Initializes an instance of the ImagingElement
		/// </summary>
		/// <param name="configNode"></param>
		public ImagingElement(XmlNode configNode)
		{
			this.ParseConfig(configNode);
		}

		#region Clear
		/// <summary>
		/// Clears the settings for this config
		/// </summary>
		public void Clear()
		{
			mRotateFlip = RotateFlipType.RotateNoneFlipNone;
			mBinaryFilterThreshold = 0;
			mMinBlobWidth = 0;
			mMinBlobHeight = 0;
			mMemoryStreamSize = 0;
			// Scales reset to 1, not 0, so a cleared element leaves the image size unchanged.
			mVerticalScale = 1.0F;
			mHorizontalScale = 1.0F;
		}
		#endregion

		#region Save
		/// <summary>
		/// Saves this object as part of a document
		/// </summary>
		/// <param name="writer"></param>
		public void Save(XmlWriter writer)
		{

			writer.WriteStartElement(ELEMENT_NAME);
			writer.WriteAttributeString(ROTATE_FLIP_ATTRIBUTE, Bespoke.Common.XmlHelper.ToString<RotateFlipType>(mRotateFlip));
			writer.WriteAttributeString(BINARY_FILTER_THRESHOLD_ATTRIBUTE, mBinaryFilterThreshold.ToString());
			writer.WriteAttributeString(MIN_BLOB_WIDTH_ATTRIBUTE, mMinBlobWidth.ToString());
			writer.WriteAttributeString(MIN_BLOB_HEIGHT_ATTRIBUTE, mMinBlobHeight.ToString());
			writer.WriteAttributeString(MEMORY_STREAM_SIZE_ATTRIBUTE, mMemoryStreamSize.ToString());
			// ToString uses the current culture, so a decimal comma may be written where the
			// reader expects a point.
			writer.WriteAttributeString(VERTICAL_SCALE_ATTRIBUTE, mVerticalScale.ToString());
			writer.WriteAttributeString(HORIZONTAL_SCALE_ATTRIBUTE, mHorizontalScale.ToString());

			writer.WriteEndElement();
		}
		#endregion

		#region ParseConfig
		/// <summary>
		/// Parses a configuration
		/// </summary>
		/// <param name="configNode"></param>
		private void ParseConfig(XmlNode configNode)
		{
			try
			{
				// Rotate/flip and both scales are optional with defaults; the threshold, blob
				// sizes and memory stream size are read with no default given.
				mRotateFlip = Bespoke.Common.XmlHelper.GetAttribute<RotateFlipType>(configNode, ROTATE_FLIP_ATTRIBUTE, false, RotateFlipType.RotateNoneFlipNone);
				mBinaryFilterThreshold = Bespoke.Common.XmlHelper.GetAttribute<byte>(configNode, BINARY_FILTER_THRESHOLD_ATTRIBUTE);
				mMinBlobWidth = Bespoke.Common.XmlHelper.GetAttribute<int>(configNode, MIN_BLOB_WIDTH_ATTRIBUTE);
				mMinBlobHeight = Bespoke.Common.XmlHelper.GetAttribute<int>(configNode, MIN_BLOB_HEIGHT_ATTRIBUTE);
				mMemoryStreamSize = Bespoke.Common.XmlHelper.GetAttribute<int>(configNode, MEMORY_STREAM_SIZE_ATTRIBUTE);
				mVerticalScale = Bespoke.Common.XmlHelper.GetAttribute<float>(configNode, VERTICAL_SCALE_ATTRIBUTE, false, 1.0f);
				mHorizontalScale = Bespoke.Common.XmlHelper.GetAttribute<float>(configNode, HORIZONTAL_SCALE_ATTRIBUTE, false, 1.0f);
			}
			catch
			{
				// On any parse failure the fields are reset to defaults before the exception is
				// rethrown, so no half-parsed values remain.
				this.Clear();
				throw;
			}
		}
		#endregion
	}
}
