/*
 * Holds the terrain values a scene file stores, reads them from one terrain XML element and writes
 * them back to it, and shows them in a property grid, where the height map and texture use their
 * own type converters. ToTerrain turns the stored values into a TerrainComponent. One overload
 * joins the file names to a base path and leaves out the grid size, while the other passes the
 * names, width and height as they are. Either way the component gets this element's name. Values
 * flow one way, from element to component, and nothing here reads them back from a built terrain.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework.SceneLoading
{
    /// <summary>
    /// Used to load/save level layouts.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TerrainElement
    {
        /// <summary>
        /// Public tag name for the element Save writes; the attribute names below are private to
        /// this class.
        /// </summary>
        public const string ELEMENT_NAME = "terrain";
        const string NAME_ATTRIBUTE = "name";
        const string HEIGHT_MAP_ATTRIBUTE = "heightMap";
        const string WIDTH_ATTRIBUTE = "width";
        const string HEIGHT_ATTRIBUTE = "height";
        const string SCALE_ATTRIBUTE = "scale";
        const string BOUNDARY_ATTRIBUTE = "boundary";
        const string COLOR_ATTRIBUTE = "color";
        const string VERTICAL_OFFSET_ATTRIBUTE = "verticalOffset";
        const string TEXTURE_ATTRIBUTE = "texture";

        
        /// <summary>
        /// Backing fields; Clear and ParseConfig each assign all nine.
        /// </summary>
        private string mName;
        private string mHeightMap;
        private int mWidth;
        private int mHeight;
        private float mScale;
        private float mBoundary;
        private Color mColor;
        private float mVerticalOffset;
        private string mTexture;

        /// <summary>
        /// The parentheses make a property grid, which sorts entries alphabetically, list this one
        /// ahead of the others.
        /// </summary>
        [DisplayName("(Name)")]
        [Description("The name of the terrain.")]
        public string Name
        {
            get { return this.mName; }
            set { this.mName = value; }
        }

        [Description("The asset name for the terrain's heightmap.")]
        [TypeConverter(typeof(HeightMapTypeConverter))]
        public string HeightMap
        {
            get { return this.mHeightMap; }
            set { this.mHeightMap = value; }
        }

        /// <summary>
        /// Width and Height reach only the ToTerrain overload without a base path; the base-path
        /// overload passes neither.
        /// </summary>
        [Description("Gets or sets the width of the heightmap (number of columns).")]
        public int Width
        {
            get { return this.mWidth; }
            set { this.mWidth = value; }
        }

        [Description("Gets or sets the height of the heightmap (number of rows).")]
        public int Height
        {
            get { return this.mHeight; }
            set { this.mHeight = value; }
        }

        [Description("The scaling factor used to modulate the values within the heightmap.")]
        public float Scale
        {
            get { return this.mScale; }
            set { this.mScale = value; }
        }

        [Description("The extents of the generated terrain.)")]
        public float Boundary
        {
            get { return this.mBoundary; }
            set { this.mBoundary = value; }
        }

        /// <summary>
        /// No setter: only Clear and ParseConfig change the color, so a property grid shows it
        /// read-only.
        /// </summary>
        [Description("The color to apply to the terrain texture.")]
        public Color Color
        {
            get { return this.mColor; }
        }

        [Description("The texture asset for the terrain.")]
        [TypeConverter(typeof(TextureTypeConverter))]
        public string Texture
        {
            get { return this.mTexture; }
            set { this.mTexture = value; }
        }

        [Description("The vertical offset of the terrain.")]
        public float VerticalOffset
        {
            get { return this.mVerticalOffset; }
            set { this.mVerticalOffset = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TerrainElement"/> class.
        /// </summary>
        public TerrainElement()
        {
            this.Clear();
        }

        /// <summary>
        /// Reads every field from the node; if parsing fails the exception leaves the constructor
        /// and no instance is returned.
        /// </summary>
        public TerrainElement(XmlNode configNode)
        {
            this.ParseConfig(configNode);            
        }

        /// <summary>
        /// Clears this instance to its default values.
        /// </summary>
        public void Clear()
        {
            // Defaults are the name "Terrain", empty height map and texture names, a 0 by 0 grid,
            // scale 1, boundary 0, white color and no vertical offset; the name, scale, color and
            // offset match the ParseConfig fallbacks.
            this.mName = "Terrain";
            this.mHeightMap = string.Empty;
            this.mWidth = 0;
            this.mHeight = 0;
            this.mScale = 1f;
            this.mBoundary = 0;
            this.mColor = Color.White;
            this.mVerticalOffset = 0;
            this.mTexture = string.Empty;
        }

        /// <summary>
        /// Writes one terrain element holding all nine attributes, numbers through their own
        /// ToString and the color through XmlHelper.ToString, so each attribute ParseConfig reads
        /// is present.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_NAME);
            writer.WriteAttributeString(NAME_ATTRIBUTE, this.mName);
            writer.WriteAttributeString(HEIGHT_MAP_ATTRIBUTE, this.mHeightMap);
            writer.WriteAttributeString(WIDTH_ATTRIBUTE, this.mWidth.ToString());
            writer.WriteAttributeString(HEIGHT_ATTRIBUTE, this.mHeight.ToString());
            writer.WriteAttributeString(SCALE_ATTRIBUTE, XmlHelper.ToString(this.mScale));
            writer.WriteAttributeString(BOUNDARY_ATTRIBUTE, XmlHelper.ToString(this.mBoundary));
            writer.WriteAttributeString(COLOR_ATTRIBUTE, XmlHelper.ToString(this.mColor));
            writer.WriteAttributeString(VERTICAL_OFFSET_ATTRIBUTE, XmlHelper.ToString(this.mVerticalOffset));
            writer.WriteAttributeString(TEXTURE_ATTRIBUTE, this.mTexture);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Converts to terrain.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="graphicsDevice">The graphics device.</param>
        public TerrainComponent ToTerrain(IServiceProvider serviceProvider, GraphicsDevice graphicsDevice, ICamera camera, string basePath)
        {
            // Path.Combine joins each name to basePath: basePath "Levels" and height map
            // "hills.png" give "Levels\hills.png" on Windows, a rooted name comes back unchanged,
            // and an empty name gives basePath itself.
            string heightMapFilePath = Path.Combine(basePath, this.mHeightMap);
            string textureFilePath = Path.Combine(basePath, this.mTexture);

            // Passes the joined file paths, and not the stored width and height, to
            // TerrainComponent.Create; the component's Name is then set from this element.
            var terrain = TerrainComponent.Create(serviceProvider, graphicsDevice, heightMapFilePath, textureFilePath,
                this.mScale, this.mBoundary, this.mColor, this.mVerticalOffset, camera);
            terrain.Name = this.mName;
            return terrain;
        }

        public TerrainComponent ToTerrain(IServiceProvider serviceProvider, GraphicsDevice graphicsDevice, ICamera camera)
        {
            // Passes the stored height map and texture names without a base path, together with
            // Width and Height, to the other TerrainComponent.Create overload, then copies the
            // element's name onto the component.
            var terrain = TerrainComponent.Create(serviceProvider, graphicsDevice, this.mHeightMap, this.mTexture,
                this.mWidth, this.mHeight,
                this.mScale, this.mBoundary, this.mColor, this.mVerticalOffset, camera);
            terrain.Name = this.mName;
            return terrain;
        }

        /// <summary>
        /// Parses the config.
        /// </summary>
        /// <param name="configNode">The config node.</param>
        private void ParseConfig(XmlNode configNode)
        {
            try
            {
                // Name, scale, color and vertical offset pass false and a fallback equal to their
                // Clear default; height map, width, height, boundary and texture are read with no
                // fallback.
                this.mName = XmlHelper.GetAttribute<string>(configNode, NAME_ATTRIBUTE, false, "Terrain");
                this.mHeightMap = XmlHelper.GetAttribute<string>(configNode, HEIGHT_MAP_ATTRIBUTE);
                this.mWidth = XmlHelper.GetAttribute<int>(configNode, WIDTH_ATTRIBUTE);
                this.mHeight = XmlHelper.GetAttribute<int>(configNode, HEIGHT_ATTRIBUTE);
                this.mScale = XmlHelper.GetAttribute<float>(configNode, SCALE_ATTRIBUTE,
                    false, 1f);
                this.mBoundary = XmlHelper.GetAttribute<float>(configNode, BOUNDARY_ATTRIBUTE);
                this.mColor = XmlHelper.GetAttribute<Color>(configNode, COLOR_ATTRIBUTE, false, Color.White);
                this.mVerticalOffset = XmlHelper.GetAttribute<float>(configNode, VERTICAL_OFFSET_ATTRIBUTE, false, 0);
                this.mTexture = XmlHelper.GetAttribute<string>(configNode, TEXTURE_ATTRIBUTE);

            }
            catch
            {
                // On failure every field is reset to its Clear default, and the bare throw passes
                // the same exception on with its stack trace intact.
                this.Clear();
                throw;
            }
        }
    }
}
