/*
 * A terrain built from a height map: a grid of vertices spanning -boundary to +boundary on X and
 * Z, each raised by its height-map brightness (0 to 1) times the scale, plus the vertical offset.
 * The texture is stretched over the whole grid and tinted with the colour; the mesh is lit by
 * default lighting with normals taken from the height differences. GroundPlane is the horizontal
 * plane at the vertical offset, used to pick ground positions.
 */
using System;
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// A height-mapped terrain.
    /// </summary>
    public class TerrainComponent : SceneObjectBase
    {
        /// <summary>
        /// Most vertices along one side, which keeps the indices 16 bits wide.
        /// </summary>
        private static readonly int MaximumGridSize = 256;

        #region Fields

        private GraphicsDevice mGraphicsDevice;
        private ICamera mCamera;
        private int mColumns;
        private int mRows;
        /// <summary>
        /// Heights indexed [column, row], that is [x, z], already including the vertical offset, so
        /// BuildMesh uses them directly as Y.
        /// </summary>
        private float[,] mHeights;
        private float mBoundary;
        private VertexBuffer mVertexBuffer;
        private IndexBuffer mIndexBuffer;
        private BasicEffect mEffect;
        private Plane mGroundPlane;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the horizontal plane at the terrain's vertical offset.
        /// </summary>
        public Plane GroundPlane
        {
            get { return mGroundPlane; }
        }

        #endregion

        private TerrainComponent(GraphicsDevice graphicsDevice, Texture2D heightMap, Texture2D texture, int width, int height,
            float scale, float boundary, Color color, float verticalOffset, ICamera camera)
            : base("Terrain", null)
        {
            mSceneObjectType = SceneObjectType.Terrain;
            mGraphicsDevice = graphicsDevice;
            mCamera = camera;
            mBoundary = boundary;
            // A plane stores n·p + d = 0, so an up normal with d = -verticalOffset is the plane y
            // = verticalOffset.
            mGroundPlane = new Plane(Vector3.Up, -verticalOffset);

            // A requested size above 1 is used; otherwise the height map's own size is. Either is
            // clamped to 2..256, so (mColumns - 1) is never zero as a divisor. For example, width
            // 0 with a 512-pixel-wide map gives 256 columns.
            mColumns = MathHelper.Clamp(width > 1 ? width : heightMap.Width, 2, MaximumGridSize);
            mRows = MathHelper.Clamp(height > 1 ? height : heightMap.Height, 2, MaximumGridSize);

            Color[] pixels = new Color[heightMap.Width * heightMap.Height];
            heightMap.GetData(pixels);
            mHeights = new float[mColumns, mRows];
            for (int z = 0; z < mRows; z++)
            {
                for (int x = 0; x < mColumns; x++)
                {
                    // Nearest-pixel sampling that maps the first and last vertex onto the first
                    // and last pixel. Integer division floors: with a 512-wide map and 256
                    // columns, x = 1 gives 511 / 255 = 2, and x = 255 gives 511.
                    int pixelX = x * (heightMap.Width - 1) / (mColumns - 1);
                    int pixelY = z * (heightMap.Height - 1) / (mRows - 1);
                    // GetData fills the pixel array row by row, so a pixel's index is row times
                    // map width plus column.
                    Color pixel = pixels[pixelY * heightMap.Width + pixelX];
                    // The mean of R, G and B, from 0 to 1. For example, (255, 255, 0) gives 510 /
                    // 765 ≈ 0.667, while white gives 1, which puts the vertex at scale +
                    // verticalOffset.
                    float brightness = (pixel.R + pixel.G + pixel.B) / (3.0f * 255.0f);
                    mHeights[x, z] = brightness * scale + verticalOffset;
                }
            }

            // BuildMesh reads mHeights, mColumns, mRows and mBoundary, so it must follow the
            // sampling above.
            BuildMesh();

            mEffect = new BasicEffect(graphicsDevice);
            // Without a texture, texturing is off and the mesh shows only the lit diffuse colour.
            mEffect.TextureEnabled = (texture != null);
            mEffect.Texture = texture;
            mEffect.DiffuseColor = color.ToVector3();
            mEffect.EnableDefaultLighting();
        }

        #region Public Methods

        /// <summary>
        /// Creates a terrain whose grid has one vertex per height-map pixel.
        /// </summary>
        public static TerrainComponent Create(IServiceProvider serviceProvider, GraphicsDevice graphicsDevice, string heightMap, string texture,
            float scale, float boundary, Color color, float verticalOffset, ICamera camera)
        {
            // Passing 0 for width and height falls through to the height map's size, since neither
            // is above 1.
            return Create(serviceProvider, graphicsDevice, heightMap, texture, 0, 0, scale, boundary, color, verticalOffset, camera);
        }

        /// <summary>
        /// Creates a terrain whose grid is width by height vertices, sampled from the height map
        /// (0 for either takes the height map's own size).
        /// </summary>
        public static TerrainComponent Create(IServiceProvider serviceProvider, GraphicsDevice graphicsDevice, string heightMap, string texture,
            int width, int height, float scale, float boundary, Color color, float verticalOffset, ICamera camera)
        {
            Assert.ParamIsNotNull("serviceProvider", serviceProvider);
            Assert.ParamIsNotNull("graphicsDevice", graphicsDevice);
            Assert.ParamIsNotNull("heightMap", heightMap);

            ContentManager contentManager = new ContentManager(serviceProvider);
            Texture2D heightMapTexture = TextureLoader.Load(contentManager, graphicsDevice, heightMap);
            // A null or empty texture name yields an untextured terrain rather than a load.
            Texture2D terrainTexture = String.IsNullOrEmpty(texture) ? null : TextureLoader.Load(contentManager, graphicsDevice, texture);
            return new TerrainComponent(graphicsDevice, heightMapTexture, terrainTexture, width, height, scale, boundary, color, verticalOffset, camera);
        }

        /// <summary>
        /// Draws the terrain with the camera's matrices.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            // With no camera there are no matrices to draw with, so nothing is drawn.
            if (mCamera == null)
            {
                return;
            }

            mGraphicsDevice.BlendState = BlendState.Opaque;
            mGraphicsDevice.DepthStencilState = DepthStencilState.Default;
            // Culling is off so the terrain also shows from below. Afterwards it is set to
            // CullCounterClockwise, not back to whatever state came before.
            mGraphicsDevice.RasterizerState = RasterizerState.CullNone;
            // Wrap addressing; the texture coordinates stay within 0..1 across the grid.
            mGraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            mEffect.World = Matrix.Identity;
            mEffect.View = mCamera.ViewMatrix;
            mEffect.Projection = mCamera.ProjectionMatrix;

            mGraphicsDevice.SetVertexBuffer(mVertexBuffer);
            mGraphicsDevice.Indices = mIndexBuffer;
            foreach (EffectPass pass in mEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Two triangles per grid cell. A 3 by 3 grid has 4 cells, so 8 triangles are
                // drawn.
                mGraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, (mColumns - 1) * (mRows - 1) * 2);
            }
            mGraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        #endregion

        private void BuildMesh()
        {
            // Spacing that spreads the vertices evenly from -boundary to +boundary. With boundary
            // 100 and 3 columns, the step is 100, giving X positions of -100, 0 and 100.
            float stepX = 2.0f * mBoundary / (mColumns - 1);
            float stepZ = 2.0f * mBoundary / (mRows - 1);

            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[mColumns * mRows];
            for (int z = 0; z < mRows; z++)
            {
                for (int x = 0; x < mColumns; x++)
                {
                    // Central differences of the neighbouring heights give the slope on each axis,
                    // and the normal tilts away from the higher side. At the grid's edges the
                    // missing neighbour is replaced by the vertex's own height.
                    float left = mHeights[Math.Max(x - 1, 0), z];
                    float right = mHeights[Math.Min(x + 1, mColumns - 1), z];
                    float near = mHeights[x, Math.Max(z - 1, 0)];
                    float far = mHeights[x, Math.Min(z + 1, mRows - 1)];
                    Vector3 normal = Vector3.Normalize(new Vector3((left - right) / (2.0f * stepX), 1.0f, (near - far) / (2.0f * stepZ)));

                    // The vertex index z * mColumns + x is the same layout the index loop below
                    // assumes. The texture coordinates run from 0 to 1 over the whole grid.
                    vertices[z * mColumns + x] = new VertexPositionNormalTexture(
                        new Vector3(-mBoundary + x * stepX, mHeights[x, z], -mBoundary + z * stepZ),
                        normal,
                        new Vector2(x / (float)(mColumns - 1), z / (float)(mRows - 1)));
                }
            }

            // Six indices per cell, making two triangles of three.
            short[] indices = new short[(mColumns - 1) * (mRows - 1) * 6];
            int index = 0;
            for (int z = 0; z < mRows - 1; z++)
            {
                for (int x = 0; x < mColumns - 1; x++)
                {
                    // Each cell becomes the triangles (topLeft, topLeft+1, bottomLeft) and
                    // (bottomLeft, topLeft+1, bottomLeft+1). With 3 columns, cell (0,0) gives the
                    // indices 0, 1, 3 and 3, 1, 4.
                    int topLeft = z * mColumns + x;
                    int bottomLeft = (z + 1) * mColumns + x;
                    indices[index++] = (short)topLeft;
                    indices[index++] = (short)(topLeft + 1);
                    indices[index++] = (short)bottomLeft;
                    indices[index++] = (short)bottomLeft;
                    indices[index++] = (short)(topLeft + 1);
                    indices[index++] = (short)(bottomLeft + 1);
                }
            }

            // The buffers are write-only; the vertex and index arrays are not kept after upload,
            // so a rebuild has to run BuildMesh again.
            mVertexBuffer = new VertexBuffer(mGraphicsDevice, typeof(VertexPositionNormalTexture), vertices.Length, BufferUsage.WriteOnly);
            mVertexBuffer.SetData(vertices);
            mIndexBuffer = new IndexBuffer(mGraphicsDevice, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            mIndexBuffer.SetData(indices);
        }
    }
}
