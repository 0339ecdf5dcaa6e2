/*
 * Immutable value that pairs a content type and a scene object type with the importer and
 * processor names used to build that content.
 */
using System.ComponentModel;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Provides specific attributes which are used during the build process to tell a specific pipeline
    /// how to handle the content and how it should be associated with a scene object at design time.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public struct ContentPipeline
    {
        /// <summary>
        /// The fields are set only by the constructor; a default-constructed value has null
        /// Importer and Processor.
        /// </summary>
        private ContentType mContentType;
        private SceneObjectType mSceneObjectType;
        private string mImporter;
        private string mProcessor;

        #region Properties

        /// <summary>
        /// A property grid shows these Description texts, and because the struct uses
        /// ExpandableObjectConverter, these read-only properties appear as nested rows under the
        /// owning property.
        /// </summary>
        [Description("The type of content associated with this pipeline.")]
        public ContentType ContentType
        {
            get { return mContentType; }
        }

        [Description("The type of scene object associated with this pipeline.")]
        public SceneObjectType SceneObjectType
        {
            get { return mSceneObjectType; }
        }

        [Description("The importer used for this type of content during the build process.")]
        public string Importer
        {
            get { return mImporter; }
        }

        [Description("The processor used for this type of content during the build process.")]
        public string Processor
        {
            get { return mProcessor; }
        }

        #endregion

        /// <summary>
        /// Constructs a new instance of the ContentPipeline struct.
        /// </summary>
        public ContentPipeline(ContentType contentType, SceneObjectType sceneObjectType,
            string importer, string processor)
        {
            mContentType = contentType;
            mSceneObjectType = sceneObjectType;
            // The names are stored as given, with no check for null or empty.
            mImporter = importer;
            mProcessor = processor;
        }
    }
}
