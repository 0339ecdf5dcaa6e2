/*
 * A sky box: five textured faces (front, back, left, right, top; no bottom) of a cube of the given
 * boundary size, centred on the camera every frame so it never comes nearer. It is drawn first,
 * without depth writes, so everything else of the scene lies in front of it.
 */
using System;
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// A sky box around the camera.
    /// </summary>
    public class SkyBoxComponent : SceneObjectBase
    {
        #region Fields

        private GraphicsDevice mGraphicsDevice;
        private ICamera mCamera;
        private Texture2D[] mTextures;
        private VertexPositionTexture[][] mFaces;
        private BasicEffect mEffect;

        #endregion

        private SkyBoxComponent(GraphicsDevice graphicsDevice, Texture2D[] textures, float boundary, ICamera camera)
            : base("SkyBox", null)
        {
            mSceneObjectType = SceneObjectType.SkyBox;
            mGraphicsDevice = graphicsDevice;
            mTextures = textures;
            mCamera = camera;
            mEffect = new BasicEffect(graphicsDevice);
            mEffect.TextureEnabled = true;
            mEffect.LightingEnabled = false;

            float b = boundary;
            // Each face is seen from inside the cube; corners run top-left, top-right,
            // bottom-left, bottom-right as seen from the centre.
            mFaces = new VertexPositionTexture[][]
            {
                CreateFace(new Vector3(-b, b, -b), new Vector3(b, b, -b), new Vector3(-b, -b, -b), new Vector3(b, -b, -b)),
                CreateFace(new Vector3(b, b, b), new Vector3(-b, b, b), new Vector3(b, -b, b), new Vector3(-b, -b, b)),
                CreateFace(new Vector3(-b, b, b), new Vector3(-b, b, -b), new Vector3(-b, -b, b), new Vector3(-b, -b, -b)),
                CreateFace(new Vector3(b, b, -b), new Vector3(b, b, b), new Vector3(b, -b, -b), new Vector3(b, -b, b)),
                CreateFace(new Vector3(-b, b, b), new Vector3(b, b, b), new Vector3(-b, b, -b), new Vector3(b, b, -b))
            };
        }

        #region Public Methods

        /// <summary>
        /// Creates a sky box from the textures of its five faces (image files or content assets).
        /// </summary>
        public static SkyBoxComponent Create(IServiceProvider serviceProvider, GraphicsDevice graphicsDevice,
            string front, string back, string left, string right, string top, float boundary, ICamera camera)
        {
            Assert.ParamIsNotNull("serviceProvider", serviceProvider);
            Assert.ParamIsNotNull("graphicsDevice", graphicsDevice);

            ContentManager contentManager = new ContentManager(serviceProvider);
            Texture2D[] textures = new Texture2D[]
            {
                TextureLoader.Load(contentManager, graphicsDevice, front),
                TextureLoader.Load(contentManager, graphicsDevice, back),
                TextureLoader.Load(contentManager, graphicsDevice, left),
                TextureLoader.Load(contentManager, graphicsDevice, right),
                TextureLoader.Load(contentManager, graphicsDevice, top)
            };
            return new SkyBoxComponent(graphicsDevice, textures, boundary, camera);
        }

        /// <summary>
        /// Draws the five faces around the camera without writing depth.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            if (mCamera == null)
            {
                return;
            }

            mGraphicsDevice.BlendState = BlendState.Opaque;
            mGraphicsDevice.DepthStencilState = DepthStencilState.None;
            mGraphicsDevice.RasterizerState = RasterizerState.CullNone;
            mGraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

            mEffect.World = Matrix.CreateTranslation(mCamera.Position);
            mEffect.View = mCamera.ViewMatrix;
            mEffect.Projection = mCamera.ProjectionMatrix;

            for (int i = 0; i < mFaces.Length; i++)
            {
                mEffect.Texture = mTextures[i];
                foreach (EffectPass pass in mEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    mGraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, mFaces[i], 0, 2);
                }
            }

            mGraphicsDevice.DepthStencilState = DepthStencilState.Default;
            mGraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        #endregion

        private static VertexPositionTexture[] CreateFace(Vector3 topLeft, Vector3 topRight, Vector3 bottomLeft, Vector3 bottomRight)
        {
            return new VertexPositionTexture[]
            {
                new VertexPositionTexture(topLeft, new Vector2(0, 0)),
                new VertexPositionTexture(topRight, new Vector2(1, 0)),
                new VertexPositionTexture(bottomLeft, new Vector2(0, 1)),
                new VertexPositionTexture(bottomRight, new Vector2(1, 1))
            };
        }
    }
}
