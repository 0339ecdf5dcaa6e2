/*
 * Holds a sky box's name, five face texture names (front, back, left, right, top; there is no
 * bottom face) and a boundary size, and moves them between an XML skyBox element, a property grid
 * and a SkyBoxComponent. An element is filled either by Clear with defaults or by ParseConfig from
 * a configuration node. Save writes the same seven attributes under ELEMENT_NAME, so its output is
 * the node shape ParseConfig reads. ToSkyBox passes the fields to SkyBoxComponent.Create, either
 * unchanged or each joined to a base folder first, and copies the name onto the result.
 */
namespace Bespoke.Games.Framework.SceneLoading
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Xml;
    using Bespoke.Common;

    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Sky box model. Primarily designed for serialization support.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SkyBoxElement
    {
        /// <summary>
        /// The name of the configuration node for this element
        /// </summary>
        public const string ELEMENT_NAME = "skyBox";

        #region XML Attribute Names
        /// <summary>
        /// Save and ParseConfig both use these names, so renaming one changes the file format in
        /// both directions at once.
        /// </summary>
        private const string NAME_ATTRIBUTE = "name";
        private const string FRONT_ATTRIBUTE = "front";
        private const string BACK_ATTRIBUTE = "back";
        private const string LEFT_ATTRIBUTE = "left";
        private const string RIGHT_ATTRIBUTE = "right";
        private const string TOP_ATTRIBUTE = "top";
        private const string BOUNDARY_ATTRIBUTE = "boundary";
        #endregion

        #region Fields
        /// <summary>
        /// The five face fields hold texture asset names or relative paths, not loaded textures;
        /// nothing is loaded until ToSkyBox.
        /// </summary>
        private string mName;
        private string mFront;
        private string mBack;
        private string mLeft;
        private string mRight;
        private string mTop;
        /// <summary>
        /// Passed straight to SkyBoxComponent.Create as its size; defaults to 100 in Clear.
        /// </summary>
        private float mBoundary;
        #endregion

        #region Properties

        /// <summary>
        /// Skybox Name
        /// </summary>
        [DisplayName("(Name)")]
        [Description("The name of the sky box.")]
        public string Name
        {
            set { mName = value; }
            get { return mName; }
        }

        /// <summary>
        /// Front Texture
        /// </summary>
        [TypeConverter(typeof(TextureTypeConverter))]
        [Description("The asset name for the front face of the sky box.")]
        public string Front
        {
            set { mFront = value; }
            get { return mFront; }
        }

        /// <summary>
        /// Back Texture
        /// </summary>
        [Description("The asset name for the back face of the sky box.")]
        [TypeConverter(typeof(TextureTypeConverter))]
        public string Back
        {
            set { mBack = value; }
            get { return mBack; }
        }

        /// <summary>
        /// Left Texture
        /// </summary>
        [Description("The asset name for the left face of the sky box.")]
        [TypeConverter(typeof(TextureTypeConverter))]
        public string Left
        {
            set { mLeft = value; }
            get { return mLeft; }
        }

        /// <summary>
        /// Right Texture
        /// </summary>
        [Description("The asset name for the right face of the sky box.")]
        [TypeConverter(typeof(TextureTypeConverter))]
        public string Right
        {
            set { mRight = value; }
            get { return mRight; }
        }

        /// <summary>
        /// Top Texture
        /// </summary>
        [Description("The asset name for the top face of the sky box.")]
        [TypeConverter(typeof(TextureTypeConverter))]
        public string Top
        {
            set { mTop = value; }
            get { return mTop; }
        }

        /// <summary>
        /// Boundary
        /// </summary>
        [Description("The size of the sky box.")]
        public float Boundary
        {
            set { mBoundary = value; }
            get { return mBoundary; }
        }

        #endregion

        #region CTOR
        /// <summary>
        /// Default CTOR
        /// </summary>
        public SkyBoxElement()
        {
            // Without this call the face fields would be null, and Save and ToSkyBox would pass
            // null names on.
            this.Clear();
        }

        /// <summary>
        /// CTOR
        /// </summary>
        public SkyBoxElement(XmlNode configNode)
        {
            // ParseConfig either fills every field or resets them and rethrows, so this
            // constructor throws on a malformed node.
            ParseConfig(configNode);
        }

        #endregion

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            // The default name "SkyBox" matches the fallback ParseConfig passes for a missing
            // name, so a cleared element and one read without a name agree.
            mName = "SkyBox";
            mFront = string.Empty;
            mBack = string.Empty;
            mLeft = string.Empty;
            mRight = string.Empty;
            mTop = string.Empty;
            mBoundary = 100f;
        }

        /// <summary>
        /// Saves (this object) to XML configuration file format
        /// </summary>
        public void Save(XmlWriter writer)
        {
            // Every attribute is written even when empty, so a freshly cleared element saves empty
            // face names and a boundary of 100.
            writer.WriteStartElement(ELEMENT_NAME);
            writer.WriteAttributeString(NAME_ATTRIBUTE, mName);
            writer.WriteAttributeString(FRONT_ATTRIBUTE, mFront);
            writer.WriteAttributeString(BACK_ATTRIBUTE, mBack);
            writer.WriteAttributeString(LEFT_ATTRIBUTE, mLeft);
            writer.WriteAttributeString(RIGHT_ATTRIBUTE, mRight);
            writer.WriteAttributeString(TOP_ATTRIBUTE, mTop);
            writer.WriteAttributeString(BOUNDARY_ATTRIBUTE, XmlHelper.ToString(mBoundary));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates a sky box component, resolving the textures relative to the base path
        /// </summary>
        public SkyBoxComponent ToSkyBox(IServiceProvider serviceProvider, GraphicsDevice graphicsDevice, ICamera camera, string basePath)
        {
            // Path.Combine returns basePath unchanged when the face name is empty, and returns the
            // face name unchanged when it is already a rooted path; for example, on Windows a base
            // of "Content" and a face of "sky_front" give "Content\sky_front".
            string fileFront = Path.Combine(basePath, mFront);
            string fileBack = Path.Combine(basePath, mBack);
            string fileLeft = Path.Combine(basePath, mLeft);
            string fileRight = Path.Combine(basePath, mRight);
            string fileTop = Path.Combine(basePath, mTop);

            // The argument order is front, back, left, right, top, then boundary and camera;
            // swapping two names would put the wrong texture on a face.
            var skyBox = SkyBoxComponent.Create(serviceProvider, graphicsDevice, fileFront, fileBack, fileLeft, fileRight, fileTop, mBoundary, camera);
            // Create does not receive the name, so it is set on the returned component afterwards.
            skyBox.Name = mName;
            return skyBox;
        }

        public SkyBoxComponent ToSkyBox(IServiceProvider serviceProvider, GraphicsDevice graphicsDevice, ICamera camera)
        {
            // Unlike the other overload, the face names go to Create exactly as stored, so they
            // must already resolve on their own.
            var skyBox = SkyBoxComponent.Create(serviceProvider, graphicsDevice, mFront, mBack, mLeft, mRight, mTop, mBoundary, camera);
            skyBox.Name = mName;
            return skyBox;
        }

        /// <summary>
        /// Parses the configuration.
        /// </summary>
        /// <param name="configNode">The config node.</param>
        /// <exception cref="XmlException">If invalid XML formatting is encountered.</exception>
        private void ParseConfig(XmlNode configNode)
        {
            // The attributes are read in order, so a failure part way through would otherwise
            // leave earlier fields set from the node and later ones untouched.
            try
            {
                // Only the name read passes false and a "SkyBox" fallback; the face and boundary
                // reads use the plain overload.
                mName = XmlHelper.GetAttribute<string>(configNode, NAME_ATTRIBUTE, false, "SkyBox");
                mFront = XmlHelper.GetAttribute<string>(configNode, FRONT_ATTRIBUTE);
                mBack = XmlHelper.GetAttribute<string>(configNode, BACK_ATTRIBUTE);
                mLeft = XmlHelper.GetAttribute<string>(configNode, LEFT_ATTRIBUTE);
                mRight = XmlHelper.GetAttribute<string>(configNode, RIGHT_ATTRIBUTE);
                mTop = XmlHelper.GetAttribute<string>(configNode, TOP_ATTRIBUTE);
                // The boundary is read as a float, so an attribute that cannot be parsed as a
                // number ends up in the catch below.
                mBoundary = XmlHelper.GetAttribute<float>(configNode, BOUNDARY_ATTRIBUTE);
            }
            catch
            {
                // Restoring the defaults before the bare throw keeps the fields consistent, and
                // throw without an argument keeps the original exception and its stack trace.
                this.Clear();
                throw;
            }
        }
    }
}
