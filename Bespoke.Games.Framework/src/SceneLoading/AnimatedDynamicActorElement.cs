/*
 * Holds one animated dynamic actor entry of a scene: a dynamic actor entry
 * ("animatedDynamicActor" element) naming the animation clip that plays from the start.
 */
using System;
using System.Xml;
using Bespoke.Common;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework.SceneLoading
{
    /// <summary>
    /// Represents the Xml element "animatedDynamicActor".
    /// </summary>
    public class AnimatedDynamicActorElement : DynamicActorElement
    {
        /// <summary>
        /// Element name, "animatedDynamicActor".
        /// </summary>
        public new const string ELEMENT_NAME = "animatedDynamicActor";
        private const string ANIMATION_ATTRIBUTE = "animation";

        #region Fields

        private string mAnimation;

        #endregion

        #region Properties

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
        /// Initializes a new instance from an animatedDynamicActor element; a malformed node
        /// throws.
        /// </summary>
        public AnimatedDynamicActorElement(XmlNode configNode)
            : base(configNode)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the animated actor, loading its model (content type SkinnedModel, whose
        /// processor keeps the clips), and starts its clip.
        /// </summary>
        public AnimatedDynamicActor ToAnimatedDynamicActor(GraphicsDevice graphicsDevice, ICamera camera)
        {
            ContentItem contentItem = new ContentItem(SceneManager.ContentPipelines[ContentType.SkinnedModel], Model, Model);
            AnimatedDynamicActor actor = new AnimatedDynamicActor(contentItem, Name, LoadModel(), camera);
            ApplyTo(actor);
            actor.Speed = Speed;
            if (!String.IsNullOrEmpty(mAnimation))
            {
                actor.CurrentAnimation = mAnimation;
            }
            return actor;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Writes the dynamic actor attributes and the clip name.
        /// </summary>
        protected override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            writer.WriteAttributeString(ANIMATION_ATTRIBUTE, mAnimation);
        }

        /// <summary>
        /// Reads the dynamic actor attributes and the clip name, which may be left out.
        /// </summary>
        protected override void ParseConfig(XmlNode configNode)
        {
            base.ParseConfig(configNode);
            mAnimation = XmlHelper.GetAttribute<string>(configNode, ANIMATION_ATTRIBUTE, false, string.Empty);
        }

        #endregion
    }
}
