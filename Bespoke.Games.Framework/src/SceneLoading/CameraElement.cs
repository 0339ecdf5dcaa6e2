/*
 * Holds the camera values a scene file stores, writes them as the attributes of one camera
 * element, reads them back from such a node, and shows them as an expandable object in a property
 * grid. Values come either from Clear, through the parameterless constructor, or from ParseConfig,
 * through the node constructor. Save writes every field, so a saved element carries each attribute
 * that ParseConfig reads. Clear and the parse fallbacks share the same defaults for field of view
 * and aspect ratio.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework.SceneLoading
{
    /// <summary>
    /// Array of camera properties used for loading and saving camera properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CameraElement
    {
        /// <summary>
        /// Public tag name for the element Save writes; the attribute names below are private to
        /// this class.
        /// </summary>
        public const string ELEMENT_NAME = "camera";
        const string POSITION_ATTRIBUTE = "position";
        const string ORIENTATION_ATTRIBUTE = "orientation";
        const string DIRECTION_ATTRIBUTE = "direction";
        const string FOV_ATTRIBUTE = "fov";
        const string ASPECT_RATIO_ATTRIBUTE = "aspectRatio";
        const string NEAR_PLANE_ATTRIBUTE = "nearPlaneDistance";
        const string FAR_PLANE_ATTRIBUTE = "farPlaneDistance";
        const string LOOK_AT_OFFSET_ATTRIBUTE = "lookAtOffset";

        /// <summary>
        /// Backing fields; Clear and ParseConfig each assign all eight, so neither call leaves an
        /// earlier value behind.
        /// </summary>
        private Vector3 mPosition;
        private Vector3 mOrientation;
        private Vector3 mDirection;
        private float mAspectRatio;
        private float mFOV;
        private float mNearPlaneDistance;
        private float mFarPlaneDistance;
        private Vector3 mLookAtOffset;

        [Description("The position of the camera in world space.")]
        public Vector3 Position
        {
            get { return this.mPosition; }
            set { this.mPosition = value; }
        }

        [Description("The orientation of the camera in world space (which way is up).")]
        public Vector3 Orientation
        {
            get { return this.mOrientation; }
            set { this.mOrientation = value; }
        }

        [Description("The direction the camera is facing.")]
        public Vector3 Direction
        {
            get { return this.mDirection; }
            set { this.mDirection = value; }
        }

        [Description("The camera's field of view.")]
        public float FOV
        {
            get { return this.mFOV; }
            set { this.mFOV = value; }
        }

        [Description("The camera's aspect ratio.")]
        public float AspectRatio
        {
            get { return this.mAspectRatio; }
            set { this.mAspectRatio = value; }
        }

        [Description("The camera's near plane distance.")]
        public float NearPlaneDistance
        {
            get { return this.mNearPlaneDistance; }
            set { this.mNearPlaneDistance = value; }
        }

        [Description("The camera's near far distance.")]
        public float FarPlaneDistance
        {
            get { return this.mFarPlaneDistance; }
            set { this.mFarPlaneDistance = value; }
        }

        /// <summary>
        /// No setter: only Clear and ParseConfig change this value, so a property grid shows it
        /// read-only.
        /// </summary>
        [Description("An offset for where the camera is looking.")]
        public Vector3 LookAtOffset
        {
            get { return this.mLookAtOffset; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraElement"/> class.
        /// </summary>
        public CameraElement()
        {
            this.Clear();
        }

        /// <summary>
        /// Reads every field from the node; if parsing fails the exception leaves the constructor
        /// and no instance is returned.
        /// </summary>
        public CameraElement(XmlNode configNode)
        {
            this.ParseConfig(configNode);            
        }

        /// <summary>
        /// Clears this instance to its default values.
        /// </summary>
        public void Clear()
        {
            // Position, orientation, direction and both plane distances start at zero; only field
            // of view and aspect ratio get nonzero defaults, and these match the fallbacks in
            // ParseConfig.
            this.mPosition = Vector3.Zero;
            this.mOrientation = Vector3.Zero;
            this.mDirection = Vector3.Zero;
            // PiOver4 is a 45-degree field of view in radians, and 4/3 gives an aspect ratio of
            // about 1.333.
            this.mFOV = MathHelper.PiOver4;
            this.mAspectRatio = 4.0f / 3.0f;
            this.mNearPlaneDistance = 0f;
            this.mFarPlaneDistance = 0f;
            this.mLookAtOffset = Vector3.Zero;
        }

        /// <summary>
        /// Writes one camera element holding all eight attributes, vectors through
        /// XmlHelper.ToString and floats through their own ToString, and closes the element before
        /// returning.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_NAME);

            writer.WriteAttributeString(POSITION_ATTRIBUTE, XmlHelper.ToString(this.mPosition));
            writer.WriteAttributeString(ORIENTATION_ATTRIBUTE, XmlHelper.ToString(this.mOrientation));
            writer.WriteAttributeString(DIRECTION_ATTRIBUTE, XmlHelper.ToString(this.mDirection));
            writer.WriteAttributeString(FOV_ATTRIBUTE, XmlHelper.ToString(this.mFOV));
            writer.WriteAttributeString(ASPECT_RATIO_ATTRIBUTE, XmlHelper.ToString(this.mAspectRatio));
            writer.WriteAttributeString(NEAR_PLANE_ATTRIBUTE, XmlHelper.ToString(this.mNearPlaneDistance));
            writer.WriteAttributeString(FAR_PLANE_ATTRIBUTE, XmlHelper.ToString(this.mFarPlaneDistance));
            writer.WriteAttributeString(LOOK_AT_OFFSET_ATTRIBUTE, XmlHelper.ToString(this.mLookAtOffset));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Parses the config.
        /// </summary>
        /// <param name="configNode">The config node.</param>
        private void ParseConfig(XmlNode configNode)
        {
            // Position, orientation, direction and the plane distances are read with no fallback,
            // while field of view, aspect ratio and look-at offset pass false and a fallback equal
            // to their Clear default.
            try
            {
                this.mPosition = XmlHelper.GetAttribute<Vector3>(configNode, POSITION_ATTRIBUTE);
                this.mOrientation = XmlHelper.GetAttribute<Vector3>(configNode, ORIENTATION_ATTRIBUTE);
                this.mDirection = XmlHelper.GetAttribute<Vector3>(configNode, DIRECTION_ATTRIBUTE);
                this.mFOV = XmlHelper.GetAttribute<float>(configNode, FOV_ATTRIBUTE, false, MathHelper.PiOver4);
                this.mAspectRatio = XmlHelper.GetAttribute<float>(configNode, ASPECT_RATIO_ATTRIBUTE, false, 4.0f / 3.0f);
                this.mNearPlaneDistance = XmlHelper.GetAttribute<float>(configNode, NEAR_PLANE_ATTRIBUTE);
                this.mFarPlaneDistance = XmlHelper.GetAttribute<float>(configNode, FAR_PLANE_ATTRIBUTE);
                this.mLookAtOffset = XmlHelper.GetAttribute<Vector3>(configNode, LOOK_AT_OFFSET_ATTRIBUTE, false, Vector3.Zero);
            }
            catch
            {
                // On any failure the fields already read are reset to the Clear defaults, and the
                // bare throw passes the original exception on with its stack trace.
                this.Clear();
                throw;
            }
        }
    }
}
