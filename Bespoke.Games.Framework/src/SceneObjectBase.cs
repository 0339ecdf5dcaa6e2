/*
 * Common base of the objects a scene holds (sprites, text, actors, sky box and terrain): a name
 * that is unique within the scene, the content item the object was built from, and the kind of
 * scene object it is. SceneManager.Initialize calls the one public Initialize method of every
 * scene object by reflection, so derived classes override it rather than overload it.
 */
using System.ComponentModel;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Base class of the scene objects.
    /// </summary>
    public abstract class SceneObjectBase : ISceneObject
    {
        #region Fields

        /// <summary>
        /// The kind of scene object; set by the derived class's constructor.
        /// </summary>
        protected SceneObjectType mSceneObjectType;

        private string mName;
        private ContentItem mContentItem;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the scene object, which must be unique within the scene.
        /// </summary>
        [Category("Properties")]
        [Description("A user defined name.")]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// Gets the content item this scene object was built from (null when it was built from
        /// content loaded elsewhere).
        /// </summary>
        [Browsable(false)]
        public ContentItem ContentItem
        {
            get { return mContentItem; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneObjectBase"/> class.
        /// </summary>
        /// <param name="name">The name of the scene object.</param>
        /// <param name="contentItem">The content item the object was built from, or null.</param>
        protected SceneObjectBase(string name, ContentItem contentItem)
        {
            mName = name;
            mContentItem = contentItem;
            mSceneObjectType = SceneObjectType.None;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the type of the scene object.
        /// </summary>
        public SceneObjectType GetSceneObjectType()
        {
            return mSceneObjectType;
        }

        /// <summary>
        /// Called by SceneManager.Initialize once the scene has been built. Does nothing here.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Returns the name of the scene object.
        /// </summary>
        public override string ToString()
        {
            return mName;
        }

        #endregion
    }
}
