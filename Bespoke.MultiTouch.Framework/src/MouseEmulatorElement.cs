/*
 * Holds the mouse-emulation settings that are read from and written to a "mouseEmulator" XML
 * element. The XML constructor parses four attributes from a config node, passing the
 * MouseEmulator defaults as fallback values, and Save writes the same four attribute names back.
 * The copy constructor copies each of another instance's four fields. If parsing throws, Clear
 * resets every setting to its default before the exception propagates.
 */
using System;
using System.Xml;
using Bespoke.Common;

namespace Bespoke.MultiTouch.Framework
{
	public class MouseEmulatorElement
	{
		public const string ELEMENT_NAME = "mouseEmulator";
    const string SINGLE_POINT_CLICK_ENABLED_ATTRIBUTE = "singlePointClickEnabled";
		const string SINGLE_POINT_CLICK_TIME_THRESHOLD_ATTRIBUTE = "singlePointClickTimeThreshold";
		const string CLICK_DISTANCE_THRESHOLD_ATTRIBUTE = "clickDistanceThreshold";
		const string SCROLL_SPEED_THRESHOLD_ATTRIBUTE = "scrollSpeedThreshold";
		bool mSinglePointClickEnabled;
		TimeSpan mSinglePointClickTimeThreshold;
		float mClickDistanceThreshold;
		float mScrollSpeedThreshold;

    public bool SinglePointClickEnabled
    {
      get { return mSinglePointClickEnabled; }
      set { mSinglePointClickEnabled = value; }
    }

    public TimeSpan SinglePointClickTimeThreshold
    {
      get { return mSinglePointClickTimeThreshold; }
      set { mSinglePointClickTimeThreshold = value; }
    }

    public float ClickDistanceThreshold
    {
      get { return mClickDistanceThreshold; }
      set { mClickDistanceThreshold = value; }
    }

    public float ScrollSpeedThreshold
    {
      get { return mScrollSpeedThreshold; }
      set { mScrollSpeedThreshold = value; }
    }

    public MouseEmulatorElement(XmlNode configNode)
		{
      ParseConfig(configNode);
		}

		/// <summary>
		/// Copies field by field; TimeSpan and the primitives are value types, so the two instances
		/// share no state afterwards.
		/// </summary>
		public MouseEmulatorElement(MouseEmulatorElement other)
		{
			mSinglePointClickEnabled = other.mSinglePointClickEnabled;
			mSinglePointClickTimeThreshold = other.mSinglePointClickTimeThreshold;
			mClickDistanceThreshold = other.mClickDistanceThreshold;
			mScrollSpeedThreshold = other.mScrollSpeedThreshold;
		}
    
		public void Clear()
		{
			// Single-point click defaults to enabled, the same fallback that ParseConfig passes
			// for that attribute.
			mSinglePointClickEnabled = true;
			mSinglePointClickTimeThreshold = MouseEmulator.DefaultSinglePointClickTimeThreshold;
			mClickDistanceThreshold = MouseEmulator.DefaultClickDistanceThreshold;
			mScrollSpeedThreshold = MouseEmulator.DefaultScrollSpeedThreshold;
		}

    public void Save(XmlWriter writer)
    {
			writer.WriteStartElement(ELEMENT_NAME);
			writer.WriteAttributeString(SINGLE_POINT_CLICK_ENABLED_ATTRIBUTE, mSinglePointClickEnabled.ToString());
			// The time threshold is stored as total milliseconds, the unit ParseConfig reads it
			// back with; a 250 ms TimeSpan is written as "250".
			writer.WriteAttributeString(SINGLE_POINT_CLICK_TIME_THRESHOLD_ATTRIBUTE, mSinglePointClickTimeThreshold.TotalMilliseconds.ToString());
			writer.WriteAttributeString(CLICK_DISTANCE_THRESHOLD_ATTRIBUTE, mClickDistanceThreshold.ToString());
			writer.WriteAttributeString(SCROLL_SPEED_THRESHOLD_ATTRIBUTE, mScrollSpeedThreshold.ToString());
			writer.WriteEndElement();
    }

		void ParseConfig(XmlNode configNode)
		{
			try
			{
				mSinglePointClickEnabled = XmlHelper.GetAttribute<bool>(configNode, SINGLE_POINT_CLICK_ENABLED_ATTRIBUTE, false, true);
				// The attribute is read as a float millisecond count and converted to a TimeSpan,
				// so the default TimeSpan is converted to float milliseconds to serve as the
				// fallback.
				mSinglePointClickTimeThreshold = TimeSpan.FromMilliseconds(XmlHelper.GetAttribute<float>(configNode, SINGLE_POINT_CLICK_TIME_THRESHOLD_ATTRIBUTE, false, (float)MouseEmulator.DefaultSinglePointClickTimeThreshold.TotalMilliseconds));
				mClickDistanceThreshold = XmlHelper.GetAttribute<float>(configNode, CLICK_DISTANCE_THRESHOLD_ATTRIBUTE, false, MouseEmulator.DefaultClickDistanceThreshold);
				mScrollSpeedThreshold = XmlHelper.GetAttribute<float>(configNode, SCROLL_SPEED_THRESHOLD_ATTRIBUTE, false, MouseEmulator.DefaultScrollSpeedThreshold);
			}
			catch
			{
				// Resets to defaults so no field keeps a partly parsed value, then rethrows the
				// original exception.
				this.Clear();
				throw;
			}
		}
	}
}
