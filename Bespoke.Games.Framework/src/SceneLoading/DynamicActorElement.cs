/*
 * Holds one dynamic actor entry of a scene: an actor entry ("dynamicActor" element) with the
 * speed the actor travels its waypoints at.
 */
using System.ComponentModel;
using System.Xml;
using Bespoke.Common;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework.SceneLoading
{
    /// <summary>
    /// Represents the Xml element "dynamicActor".
    /// </summary>
    public class DynamicActorElement : ActorElement
    {
        /// <summary>
        /// Element name, "dynamicActor".
        /// </summary>
        public new const string ELEMENT_NAME = "dynamicActor";
        private const string SPEED_ATTRIBUTE = "speed";

        #region Fields

        private float mSpeed;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the speed in world units per second.
        /// </summary>
        [Description("The speed of the actor in world units per second.")]
        public float Speed
        {
            get { return mSpeed; }
            set { mSpeed = value; }
        }

        /// <summary>
        /// Gets the name of the element Save writes.
        /// </summary>
        protected override string ElementName
        {
            get { return ELEMENT_NAME; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance from a dynamicActor element; a malformed node throws.
        /// </summary>
        public DynamicActorElement(XmlNode configNode)
            : base(configNode)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the dynamic actor, loading its model.
        /// </summary>
        public DynamicActor ToDynamicActor(GraphicsDevice graphicsDevice, ICamera camera)
        {
            DynamicActor actor = new DynamicActor(CreateContentItem(), Name, LoadModel(), camera);
            ApplyTo(actor);
            actor.Speed = mSpeed;
            return actor;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Writes the actor attributes and the speed.
        /// </summary>
        protected override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            writer.WriteAttributeString(SPEED_ATTRIBUTE, XmlHelper.ToString(mSpeed));
        }

        /// <summary>
        /// Reads the actor attributes and the speed, which may be left out.
        /// </summary>
        protected override void ParseConfig(XmlNode configNode)
        {
            base.ParseConfig(configNode);
            mSpeed = XmlHelper.GetAttribute<float>(configNode, SPEED_ATTRIBUTE, false, DynamicActor.DefaultSpeed);
        }

        #endregion
    }
}
