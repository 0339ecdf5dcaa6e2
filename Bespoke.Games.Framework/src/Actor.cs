/*
 * A model placed in the scene: position, forward direction, up vector (Orientation) and a uniform
 * scale give its world matrix, and the camera's view and projection matrices draw it with default
 * lighting. The bounding sphere, used for picking, is the model's mesh spheres merged and moved
 * into world space.
 */
using System.ComponentModel;
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// A model in the scene.
    /// </summary>
    public class Actor : SceneObjectBase
    {
        #region Fields

        /// <summary>The model drawn.</summary>
        protected Model mModel;
        /// <summary>The camera whose matrices draw the model.</summary>
        private ICamera mCamera;
        /// <summary>Position in world space.</summary>
        protected Vector3 mPosition;
        /// <summary>Forward direction.</summary>
        protected Vector3 mDirection;
        /// <summary>Up vector.</summary>
        private Vector3 mOrientation;
        /// <summary>Uniform scale.</summary>
        private float mScale;
        /// <summary>Absolute transforms of the model's bones.</summary>
        protected Matrix[] mBoneTransforms;

        private BoundingSphere mModelBoundingSphere;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the position in world space.
        /// </summary>
        public Vector3 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        /// <summary>
        /// Gets or sets the forward direction.
        /// </summary>
        public Vector3 Direction
        {
            get { return mDirection; }
            set { mDirection = value; }
        }

        /// <summary>
        /// Gets or sets the up vector.
        /// </summary>
        public Vector3 Orientation
        {
            get { return mOrientation; }
            set { mOrientation = value; }
        }

        /// <summary>
        /// Gets or sets the uniform scale.
        /// </summary>
        public float Scale
        {
            get { return mScale; }
            set { mScale = value; }
        }

        /// <summary>
        /// Gets the world matrix: scale, then the frame of direction and up, then the position.
        /// </summary>
        [Browsable(false)]
        public Matrix World
        {
            get
            {
                Vector3 forward = (mDirection.LengthSquared() > 0.0f) ? Vector3.Normalize(mDirection) : Vector3.Forward;
                Vector3 up = (mOrientation.LengthSquared() > 0.0f) ? Vector3.Normalize(mOrientation) : Vector3.Up;
                if (Vector3.Cross(forward, up).LengthSquared() == 0.0f)
                {
                    up = (forward.Y == 0.0f) ? Vector3.Up : Vector3.Backward;
                }
                return Matrix.CreateScale(mScale) * Matrix.CreateWorld(mPosition, forward, up);
            }
        }

        /// <summary>
        /// Gets the bounding sphere of the model in world space.
        /// </summary>
        [Browsable(false)]
        public BoundingSphere BoundingSphere
        {
            get
            {
                return new BoundingSphere(mPosition + mModelBoundingSphere.Center * mScale, mModelBoundingSphere.Radius * mScale);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Actor"/> class facing -Z with Y up.
        /// </summary>
        /// <param name="contentItem">The content item of the model, or null.</param>
        /// <param name="name">The name of the actor.</param>
        /// <param name="model">The model drawn.</param>
        /// <param name="camera">The camera whose matrices draw the model.</param>
        public Actor(ContentItem contentItem, string name, Model model, ICamera camera)
            : base(name, contentItem)
        {
            Assert.ParamIsNotNull("model", model);

            mSceneObjectType = SceneObjectType.Actor;
            mModel = model;
            mCamera = camera;
            mPosition = Vector3.Zero;
            mDirection = Vector3.Forward;
            mOrientation = Vector3.Up;
            mScale = 1.0f;

            mBoneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(mBoneTransforms);

            mModelBoundingSphere = new BoundingSphere();
            bool first = true;
            foreach (ModelMesh mesh in model.Meshes)
            {
                BoundingSphere meshSphere = mesh.BoundingSphere.Transform(mBoneTransforms[mesh.ParentBone.Index]);
                mModelBoundingSphere = first ? meshSphere : BoundingSphere.CreateMerged(mModelBoundingSphere, meshSphere);
                first = false;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the actor; a plain actor stays where it is.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Draws the model with the camera's matrices, depth tested and lit.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            if (mCamera == null)
            {
                return;
            }

            GraphicsDevice graphicsDevice = mModel.Meshes.Count > 0 && mModel.Meshes[0].MeshParts.Count > 0 ?
                mModel.Meshes[0].MeshParts[0].VertexBuffer.GraphicsDevice : null;
            if (graphicsDevice != null)
            {
                graphicsDevice.BlendState = BlendState.Opaque;
                graphicsDevice.DepthStencilState = DepthStencilState.Default;
                graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                graphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            }

            Matrix world = World;
            foreach (ModelMesh mesh in mModel.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    IEffectMatrices matrices = effect as IEffectMatrices;
                    if (matrices != null)
                    {
                        matrices.World = mBoneTransforms[mesh.ParentBone.Index] * world;
                        matrices.View = mCamera.ViewMatrix;
                        matrices.Projection = mCamera.ProjectionMatrix;
                    }
                    IEffectLights lights = effect as IEffectLights;
                    if (lights != null)
                    {
                        lights.EnableDefaultLighting();
                    }
                }
                mesh.Draw();
            }
        }

        #endregion
    }
}
