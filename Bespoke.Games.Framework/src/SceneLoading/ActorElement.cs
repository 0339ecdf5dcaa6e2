/*
 * Holds one actor entry of a scene as it moves between its XML form (an "actor" element with
 * name, model, position, direction, orientation and scale) and a live Actor. The dynamic and
 * animated actor elements extend it with their own attributes. The model is loaded through
 * SceneManager's content manager, so ToActor runs while the scene is being built.
 */
using System.ComponentModel;
using System.Xml;
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework.SceneLoading
{
    /// <summary>
    /// Represents the Xml element "actor".
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ActorElement
    {
        /// <summary>
        /// Element name, "actor".
        /// </summary>
        public const string ELEMENT_NAME = "actor";
        private const string NAME_ATTRIBUTE = "name";
        private const string MODEL_ATTRIBUTE = "model";
        private const string POSITION_ATTRIBUTE = "position";
        private const string DIRECTION_ATTRIBUTE = "direction";
        private const string ORIENTATION_ATTRIBUTE = "orientation";
        private const string SCALE_ATTRIBUTE = "scale";

        #region Fields

        private string mName;
        private string mModel;
        private Vector3 mPosition;
        private Vector3 mDirection;
        private Vector3 mOrientation;
        private float mScale;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the actor.
        /// </summary>
        [DisplayName("(Name)")]
        [Description("The name of the actor.")]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// Gets or sets the asset name of the model.
        /// </summary>
        [Description("The asset name of the actor's model.")]
        public string Model
        {
            get { return mModel; }
            set { mModel = value; }
        }

        /// <summary>
        /// Gets the name of the element Save writes.
        /// </summary>
        protected virtual string ElementName
        {
            get { return ELEMENT_NAME; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance from an actor element; a malformed node throws.
        /// </summary>
        public ActorElement(XmlNode configNode)
        {
            ParseConfig(configNode);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the element with all its attributes.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement(ElementName);
            WriteAttributes(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates the actor, loading its model.
        /// </summary>
        public Actor ToActor(GraphicsDevice graphicsDevice, ICamera camera)
        {
            Actor actor = new Actor(CreateContentItem(), mName, LoadModel(), camera);
            ApplyTo(actor);
            return actor;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Writes this element's attributes.
        /// </summary>
        protected virtual void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString(NAME_ATTRIBUTE, mName);
            writer.WriteAttributeString(MODEL_ATTRIBUTE, mModel);
            writer.WriteAttributeString(POSITION_ATTRIBUTE, XmlHelper.ToString(mPosition));
            writer.WriteAttributeString(DIRECTION_ATTRIBUTE, XmlHelper.ToString(mDirection));
            writer.WriteAttributeString(ORIENTATION_ATTRIBUTE, XmlHelper.ToString(mOrientation));
            writer.WriteAttributeString(SCALE_ATTRIBUTE, XmlHelper.ToString(mScale));
        }

        /// <summary>
        /// Reads this element's attributes; direction, orientation and scale may be left out.
        /// </summary>
        protected virtual void ParseConfig(XmlNode configNode)
        {
            mName = XmlHelper.GetAttribute<string>(configNode, NAME_ATTRIBUTE);
            mModel = XmlHelper.GetAttribute<string>(configNode, MODEL_ATTRIBUTE);
            mPosition = XmlHelper.GetAttribute<Vector3>(configNode, POSITION_ATTRIBUTE);
            mDirection = XmlHelper.GetAttribute<Vector3>(configNode, DIRECTION_ATTRIBUTE, false, Vector3.Forward);
            mOrientation = XmlHelper.GetAttribute<Vector3>(configNode, ORIENTATION_ATTRIBUTE, false, Vector3.Up);
            mScale = XmlHelper.GetAttribute<float>(configNode, SCALE_ATTRIBUTE, false, 1.0f);
        }

        /// <summary>
        /// Loads the model through SceneManager's content manager.
        /// </summary>
        protected Model LoadModel()
        {
            return SceneManager.Content.Load<Model>(mModel);
        }

        /// <summary>
        /// Creates the content item of the model.
        /// </summary>
        protected ContentItem CreateContentItem()
        {
            return new ContentItem(SceneManager.ContentPipelines[ContentType.Model], mModel, mModel);
        }

        /// <summary>
        /// Copies the placement onto an actor.
        /// </summary>
        protected void ApplyTo(Actor actor)
        {
            actor.Position = mPosition;
            actor.Direction = mDirection;
            actor.Orientation = mOrientation;
            actor.Scale = mScale;
        }

        #endregion
    }
}
