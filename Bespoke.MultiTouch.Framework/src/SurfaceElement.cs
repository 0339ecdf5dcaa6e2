using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Bespoke.Common;

namespace Bespoke.MultiTouch.Framework
{
    /// <summary>
    /// Represents a configuration element which can be included in the Bespoke.MultiTouch.Framework.config configuration file
    /// </summary>
    public class SurfaceElement
    {
        // Element/attribute names
        public const String ELEMENT_NAME = "surface";
        private const String CALIBRATION_TABLE_ATTRIBUTE = "calibrationTable";
        private const String USE_LOCAL_SURFACE_ATTRIBUTE = "useLocalSurface";
        private const String PERFORM_BACKGROUND_FILTERING_ATTRIBUTE = "performBackgroundFiltering";
        private const String FILTERED_POINTS_ELEMENT_NAME = "filteredPoints";

        // Element values
        private String mCalibrationTable;
        private Boolean mUseLocalSurface;
        private Boolean mPerformBackgroundFiltering;

        // Sub-elements
        private VideoElement mVideoElement;
        private ImagingElement mImagingElement;
        private MouseEmulatorElement mMouseEmulatorElement;
        private GatewayElement mGatewayElement;
        private List<FilteredPointElement> mFilteredPointElements;

        /// <summary>
        /// Gets or sets the calibration table for this surface element.
        /// </summary>
        public String CalibrationTable
        {
            get { return mCalibrationTable; }
            set { mCalibrationTable = value; }
        }

        /// <summary>
        /// Gets or sets whether this SurfaceElement uses a local surface calibration table or the shared global calibration table.
        /// </summary>
        public Boolean UseLocalSurface
        {
            get { return mUseLocalSurface; }
            set { mUseLocalSurface = value; }
        }

        /// <summary>
        /// Gets or sets whether this SurfaceElement should perform background filtering to remove static blobs on the surface.
        /// </summary>
        public Boolean PerformBackgroundFiltering
        {
            get { return mPerformBackgroundFiltering; }
            set { mPerformBackgroundFiltering = value; }
        }

        /// <summary>
        /// Gets the configuration information for the video component of the Surface.
        /// </summary>
        public VideoElement Video { get { return mVideoElement; } }

        /// <summary>
        /// Gets the configuration information for the imaging component of the Surface.
        /// </summary>
        public ImagingElement Imaging { get { return mImagingElement; } }

        /// <summary>
        /// Gets the configuration information for the MouseEmulator component of the Surface.
        /// </summary>
        public MouseEmulatorElement MouseEmulator { get { return mMouseEmulatorElement; } }

        /// <summary>
        /// Gets the configuration information for the Gateway component of the Surface.
        /// </summary>
        public GatewayElement Gateway { get { return mGatewayElement; } }

        /// <summary>
        /// Gets the configuration information for the Filtered locations to ignore on the Surface.
        /// </summary>
        public List<FilteredPointElement> FilteredPoints { get { return mFilteredPointElements; } }

        /// <summary>
        /// Initializes a new <see cref="SurfaceElement"/> instance.
        /// </summary>
        /// <param name="configNode">The configuration node to parse for settings.</param>
        public SurfaceElement(XmlNode configNode)
        {
            // The list is created before parsing because ParseFilteredPointElements appends to it
            // and Clear empties it.
            mFilteredPointElements = new List<FilteredPointElement>();
            ParseConfig(configNode);
        }

        /// <summary>
        /// Clears all of the config options.
        /// </summary>
        public void Clear()
        {
            mCalibrationTable = String.Empty;
            // After Clear, both flags go back to true, matching the defaults used when their
            // attributes are absent.
            mUseLocalSurface = true;
            mPerformBackgroundFiltering = true;
            mVideoElement = null;
            mImagingElement = null;
            mMouseEmulatorElement = null;
            mGatewayElement = null;
            mFilteredPointElements.Clear();
        }

        /// <summary>
        /// Saves the element and its sub-elements to the given <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> to which the element and its sub-items will be saved</param>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_NAME);
            {
                writer.WriteAttributeString(CALIBRATION_TABLE_ATTRIBUTE, mCalibrationTable);
                writer.WriteAttributeString(USE_LOCAL_SURFACE_ATTRIBUTE, mUseLocalSurface.ToString());
                writer.WriteAttributeString(PERFORM_BACKGROUND_FILTERING_ATTRIBUTE, mPerformBackgroundFiltering.ToString());

                // Every sub-element must have been present in the file; a missing one is null here
                // and makes Save throw.
                mVideoElement.Save(writer);
                mImagingElement.Save(writer);
                mMouseEmulatorElement.Save(writer);
                mGatewayElement.Save(writer);

                // The filteredPoints wrapper is always written, even when the list is empty.
                writer.WriteStartElement(FILTERED_POINTS_ELEMENT_NAME);
                {
                    foreach (FilteredPointElement filteredPoint in mFilteredPointElements)
                        filteredPoint.Save(writer);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void ParseConfig(XmlNode configNode)
        {
            try
            {
                // Read the attribute if configured, otherwise store empty string
                String calibrationTable = configNode.GetAttribute<String>(CALIBRATION_TABLE_ATTRIBUTE, false, String.Empty);

                // Set the calibration table property
                mCalibrationTable = ((!String.IsNullOrEmpty(calibrationTable)) && (!Path.IsPathRooted(calibrationTable))) ? Path.Combine(Configuration.BasePath, calibrationTable) : calibrationTable;

                mUseLocalSurface = configNode.GetAttribute<Boolean>(USE_LOCAL_SURFACE_ATTRIBUTE, false, true);
                mPerformBackgroundFiltering = configNode.GetAttribute<Boolean>(PERFORM_BACKGROUND_FILTERING_ATTRIBUTE, false, true);

                // Matching is by exact, case-sensitive node name and unknown children are ignored;
                // if a name repeats, the last occurrence wins, except filteredPoints, whose
                // entries accumulate.
                foreach (XmlNode node in configNode.ChildNodes)
                {
                    switch (node.Name)
                    {
                        case VideoElement.ELEMENT_NAME:
                            mVideoElement = new VideoElement(node);
                            break;
                        case ImagingElement.ELEMENT_NAME:
                            mImagingElement = new ImagingElement(node);
                            break;    
                        case MouseEmulatorElement.ELEMENT_NAME:
                            mMouseEmulatorElement = new MouseEmulatorElement(node);
                            break;
                        case GatewayElement.ELEMENT_NAME:
                            mGatewayElement = new GatewayElement(node);
                            break;
                        case FILTERED_POINTS_ELEMENT_NAME:
                            {
                                ParseFilteredPointElements(node);
                                break;
                            }
                    }
                }
            }
            catch
            {
                // The element is reset before the exception is rethrown, so it is never left
                // half-populated.
                Clear();
                throw;
            }
        }

        private void ParseFilteredPointElements(XmlNode filteredPointElementsNode)
        {
            foreach (XmlNode node in filteredPointElementsNode.ChildNodes)
            {
                switch (node.Name)
                {
                    // Only filteredPoint children are read; any other node inside filteredPoints
                    // is skipped.
                    case FilteredPointElement.ELEMENT_NAME:
                        mFilteredPointElements.Add(new FilteredPointElement(node));
                        break;
                }
            }
        }
    }
}
