/*
 * Reads a scene description from an XML settings file, holds it for editing in a property grid,
 * and writes it back out. Load turns the file's root element into a new instance through the XML
 * constructor, and ParseConfig copies the root's attributes and hands each known child element to
 * the matching element type's constructor. Save writes the same structure back through one
 * XmlWriter, and each nested element writes its own part into that writer. The collection fields
 * are created once in the constructors and are only cleared afterwards. The camera, sky box and
 * terrain can be null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Bespoke.Common;
using Bespoke.Games.Framework.UI.Configuration;

namespace Bespoke.Games.Framework.SceneLoading
{
    /// <summary>
    /// ExpandableObjectConverter lets a property grid show a SceneElement as a node that opens into
    /// its own properties when it is itself the value of a property.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SceneElement
    {
        /// <summary>
        /// Save writes this as the root element name. Load never checks the root name, so any root
        /// element is parsed.
        /// </summary>
        public const string ELEMENT_NAME = "scene";

        /// <summary>
        /// These names are the two container elements. Child elements of any other name inside them
        /// are skipped when parsing.
        /// </summary>
        private const string UI_ELEMENTS_NAME = "uiElements";
        private const string SCENE_OBJECTS_ELEMENT_NAME = "sceneObjects";

        private const string NAME_ATTRIBUTE = "name";
        private const string WINDOW_TITLE_ATTRIBUTE = "windowTitle";
        private const string AUTO_RELOAD_ATTRIBUTE = "autoReload";
        private const string FULL_SCREEN_ATTRIBUTE = "fullScreen";
        private const string WIDTH_ATTRIBUTE = "width";
        private const string HEIGHT_ATTRIBUTE = "height";

        #region Private Members

        private string mName;
        private string mWindowTitle;
        private bool mAutoReload;
        private bool mFullScreen;
        private int mWidth;
        private int mHeight;

        /// <summary>
        /// These stay null after the XML constructor unless the file has the matching child
        /// element, and Clear sets them back to null. Code that uses them must check for null, as
        /// Save does.
        /// </summary>
        private CameraElement mCameraElement;
        private SkyBoxElement mSkyBoxElement;
        private TerrainElement mTerrainElement;
        /// <summary>
        /// Each list is created in both constructors and never reassigned, so the list properties
        /// are never null.
        /// </summary>
        private List<ButtonElement> mButtonElements;

        private List<ActorElement> mActorElements;
        private List<DynamicActorElement> mDynamicActorElements;
        private List<AnimatedDynamicActorElement> mAnimatedDynamicActorElements;
        private List<SpriteElement> mSpriteElements;
        private List<String2DElement> mString2DElements;

        #endregion

        #region Public Properties

        /// <summary>
        /// The parentheses make the property sort ahead of the alphabetical entries in a property
        /// grid.
        /// </summary>
        [DisplayName("(Name)")]
        [Description("The name of the scene.")]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        [Description("The title displayed in the main game window.")]
        public string WindowTitle
        {
            get { return mWindowTitle; }
            set { mWindowTitle = value; }
        }

        [Description("Specifies whether changes to the scene file are automatically reloaded at runtime.")]
        public bool AutoReload
        {
            get { return mAutoReload; }
            set { mAutoReload = value; }
        }

        [Description("Determines if the game should run in fullscreen or windowed mode.")]
        public bool FullScreen
        {
            get { return mFullScreen; }
            set { mFullScreen = value; }
        }

        [Description("The width of the display (horizontal resolution).")]
        public int Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        [Description("The height of the display (vertical resolution).")]
        public int Height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }

        /// <summary>
        /// There is no setter, so the camera can only be changed by editing the returned object.
        /// The object itself is replaced only by parsing or by Clear.
        /// </summary>
        [Description("The camera to be used within the scene.")]
        public CameraElement Camera
        {
            get { return mCameraElement; }
        }

        [Description("The sky box to be used within the scene.")]
        public SkyBoxElement SkyBox
        {
            get { return mSkyBoxElement; }
        }

        [Description("The terrain to be used within the scene.")]
        public TerrainElement Terrain
        {
            get { return mTerrainElement; }
        }

        /// <summary>
        /// The lists are hidden from the property grid and can only be changed through code.
        /// </summary>
        [Browsable(false)]
        public List<UI.Configuration.ButtonElement> ButtonElements
        {
            get { return mButtonElements; }
        }

        [Browsable(false)]
        public List<ActorElement> Actors
        {
            get { return mActorElements; }
        }

        [Browsable(false)]
        public List<DynamicActorElement> DynamicActors
        {
            get { return mDynamicActorElements; }
        }

        [Browsable(false)]
        public List<AnimatedDynamicActorElement> AnimatedDynamicActors
        {
            get { return mAnimatedDynamicActorElements; }
        }

        [Browsable(false)]
        public List<SpriteElement> Sprites
        {
            get { return mSpriteElements; }
        }

        [Browsable(false)]
        public List<String2DElement> String2Ds
        {
            get { return mString2DElements; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Unlike the XML constructor, this one also creates empty camera, sky box and terrain
        /// objects, so a new scene saves all three.
        /// </summary>
        public SceneElement()
        {
            mButtonElements = new List<ButtonElement>();
            mActorElements = new List<ActorElement>();
            mDynamicActorElements = new List<DynamicActorElement>();
            mAnimatedDynamicActorElements = new List<AnimatedDynamicActorElement>();
            mSpriteElements = new List<SpriteElement>();
            mString2DElements = new List<String2DElement>();

            mCameraElement = new CameraElement();
            mSkyBoxElement = new SkyBoxElement();
            mTerrainElement = new TerrainElement();
        }

        /// <summary>
        /// Builds the lists before ParseConfig runs, because ParseUIElements and
        /// ParseSceneObjectsElement add to them.
        /// </summary>
        public SceneElement(XmlNode configNode)
        {
            mButtonElements = new List<ButtonElement>();
            mActorElements = new List<ActorElement>();
            mDynamicActorElements = new List<DynamicActorElement>();
            mAnimatedDynamicActorElements = new List<AnimatedDynamicActorElement>();
            mSpriteElements = new List<SpriteElement>();
            mString2DElements = new List<String2DElement>();

            ParseConfig(configNode);
        }

        #endregion

        /// <summary>
        /// Resets the scalar values and empties the lists while keeping the same list instances, so
        /// references callers already hold remain valid.
        /// </summary>
        public void Clear()
        {
            mName = string.Empty;
            mWindowTitle = string.Empty;
            mAutoReload = false;
            mFullScreen = false;
            mWidth = 0;
            mHeight = 0;

            // After this, Save omits the camera, skyBox and terrain elements entirely.
            mCameraElement = null;
            mSkyBoxElement = null;
            mTerrainElement = null;
            mButtonElements.Clear();

            mActorElements.Clear();
            mDynamicActorElements.Clear();
            mAnimatedDynamicActorElements.Clear();
            mSpriteElements.Clear();
            mString2DElements.Clear();
        }

        #region Load

        /// <summary>
        /// Creates a new SceneElement based on the contents of the specified 
        /// settings file.
        /// </summary>
        /// <param name="fileName">The settings file to load.</param>
        /// <returns>
        /// a new SceneElement based on the contents of the specified 
        /// settings file.
        /// </returns>
        public static SceneElement Load(string fileName)
        {
            var document = new XmlDocument();
            // With no resolver set, external resources that the file refers to are not fetched
            // while loading.
            document.XmlResolver = null;
            document.Load(fileName);

            // Parses the root element. Any error thrown by ParseConfig propagates out of Load.
            return new SceneElement(document.DocumentElement);
        }

        #endregion

        #region Save

        /// <summary>
        /// Save the contents of this SceneElement to the specified
        /// XML file.
        /// </summary>
        /// <param name="fileName">The XML file to save to.</param>
        public void Save(string fileName)
        {
            // With NewLineOnAttributes set, each attribute is written on its own indented line.
            // XmlWriter.Create replaces an existing file of the same name.
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineOnAttributes = true;
            settings.Encoding = Encoding.UTF8;

            // use System.Xml.XmlWriter to write our output; the using closes the file also when
            // a part's Save throws.
            using XmlWriter xml = XmlWriter.Create(fileName, settings);

            // start config element
            xml.WriteStartElement(ELEMENT_NAME);

            // <scene name="Scene1" windowTitle="Scene 1" autoReload="True" fullScreen="False" width="640" height="480">
            xml.WriteAttributeString(NAME_ATTRIBUTE, mName);
            xml.WriteAttributeString(WINDOW_TITLE_ATTRIBUTE, mWindowTitle);
            // bool.ToString writes "True" or "False", the same form shown in the sample tag above.
            xml.WriteAttributeString(AUTO_RELOAD_ATTRIBUTE, mAutoReload.ToString());
            xml.WriteAttributeString(FULL_SCREEN_ATTRIBUTE, mFullScreen.ToString());
            xml.WriteAttributeString(WIDTH_ATTRIBUTE, mWidth.ToString());
            xml.WriteAttributeString(HEIGHT_ATTRIBUTE, mHeight.ToString());

            // Each optional part is written only when it is set. It then appears in a fixed order
            // ahead of uiElements, whatever its position was in the loaded file.
            if (mCameraElement != null)
            {
                mCameraElement.Save(xml);
            }

            if (mSkyBoxElement != null)
            {
                mSkyBoxElement.Save(xml);
            }

            if (mTerrainElement != null)
            {
                mTerrainElement.Save(xml);
            }

            // save button elements
            xml.WriteStartElement(UI_ELEMENTS_NAME);

            // The uiElements container is always written, even when there are no buttons, so an
            // empty scene still saves the element.
            foreach (ButtonElement element in mButtonElements)
            {
                element.Save(xml);
            }

            xml.WriteEndElement();

            // save scene objects
            xml.WriteStartElement(SCENE_OBJECTS_ELEMENT_NAME);

            // save actor elements
            foreach (ActorElement element in mActorElements)
            {
                element.Save(xml);
            }

            // save dynamic actor elements
            foreach (DynamicActorElement element in mDynamicActorElements)
            {
                element.Save(xml);
            }

            // save animated dynamic actor elements
            foreach (AnimatedDynamicActorElement element in mAnimatedDynamicActorElements)
            {
                element.Save(xml);
            }

            // save sprite elements
            foreach (SpriteElement element in mSpriteElements)
            {
                element.Save(xml);
            }

            // save string 2d elements
            foreach (String2DElement element in mString2DElements)
            {
                element.Save(xml);
            }

            // Scene objects are written grouped by kind: actors, then dynamic actors, animated
            // dynamic actors, sprites and 2D strings. An interleaved order in the loaded file is
            // lost, although the order within each kind is kept.
            xml.WriteEndElement();

            // end config element
            xml.WriteEndElement();

            // close XmlWriter
            xml.Close();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Parses the configuration for this sceneElement from the passed 
        /// XmlNode.
        /// </summary>
        /// <param name="configNode">Node containing scene element settings.</param>
        private void ParseConfig(XmlNode configNode)
        {
            // Any failure while parsing resets this object before the exception is rethrown.
            // Partly filled lists therefore do not survive.
            try
            {
                // parse scene element attributes
                mName = XmlHelper.GetAttribute<string>(configNode, NAME_ATTRIBUTE, false, string.Empty);
                mWindowTitle = XmlHelper.GetAttribute<string>(configNode, WINDOW_TITLE_ATTRIBUTE, false, string.Empty);
                // Unlike name and title, these four reads pass no flag and no default to
                // XmlHelper. How a missing attribute is handled depends on that helper.
                mAutoReload = XmlHelper.GetAttribute<bool>(configNode, AUTO_RELOAD_ATTRIBUTE);
                mFullScreen = XmlHelper.GetAttribute<bool>(configNode, FULL_SCREEN_ATTRIBUTE);
                mWidth = XmlHelper.GetAttribute<int>(configNode, WIDTH_ATTRIBUTE);
                mHeight = XmlHelper.GetAttribute<int>(configNode, HEIGHT_ATTRIBUTE);

                // parse scene element child elements
                foreach (XmlNode child in configNode.ChildNodes)
                {
                    // Child nodes are matched on their Name. Comments and text nodes have names
                    // such as "#comment" or "#text", so they match no case and are skipped. A
                    // second camera, skyBox or terrain element replaces the earlier one.
                    switch (child.Name)
                    {
                        case "camera":
                            mCameraElement = new CameraElement(child);
                            continue;
                        case "skyBox":
                            mSkyBoxElement = new SkyBoxElement(child);
                            continue;
                        case "terrain":
                            mTerrainElement = new TerrainElement(child);
                            continue;
                        case UI_ELEMENTS_NAME:
                            ParseUIElements(child);
                            continue;
                        case SCENE_OBJECTS_ELEMENT_NAME:
                            ParseSceneObjectsElement(child);
                            continue;
                    }
                }
            }
            catch
            {
                // Clear nulls the camera, sky box and terrain and empties the lists before the
                // same exception is rethrown.
                Clear();
                throw;
            }
        }

        /// <summary>
        /// Parses the user interface elements.
        /// </summary>
        /// <param name="uiElementsNode">The UI elements node.</param>
        private void ParseUIElements(XmlNode uiElementsNode)
        {
            // Repeated uiElements containers all add to the same list. For example, two containers
            // with one button each give two buttons.
            foreach (XmlNode child in uiElementsNode.ChildNodes)
            {
                switch (child.Name)
                {
                    case "button":
                        mButtonElements.Add(new ButtonElement(child));
                        continue;
                }
            }
        }

        /// <summary>
        /// Parses the scene objects element.
        /// </summary>
        /// <param name="sceneObjectsNode">The scene objects element node.</param>
        private void ParseSceneObjectsElement(XmlNode sceneObjectsNode)
        {
            // Each recognised child is added to its own list in document order, so sceneObjects
            // with actor, sprite, actor yields two actors and one sprite. The relative order
            // between different kinds is not recorded anywhere.
            foreach (XmlNode child in sceneObjectsNode.ChildNodes)
            {
                switch (child.Name)
                {
                    case "actor":
                        mActorElements.Add(new ActorElement(child));
                        continue;
                    case "dynamicActor":
                        mDynamicActorElements.Add(new DynamicActorElement(child));
                        continue;
                    case "animatedDynamicActor":
                        mAnimatedDynamicActorElements.Add(new AnimatedDynamicActorElement(child));
                        continue;
                    case "sprite":
                        mSpriteElements.Add(new SpriteElement(child));
                        continue;
                    case "string2D":
                        mString2DElements.Add(new String2DElement(child));
                        continue;
                }
            }
        }

        #endregion
    }
}
