/*
 * Holds one on-screen text entry of a scene as it moves between its XML form and a live String2D.
 * An entry can be built empty, from a parsed XML node, or from an existing String2D. Save writes
 * it back under the same attribute names that ParseConfig reads, and ToString2D turns the stored
 * values into a new String2D. The font is kept as a path string, so a String2D captured here and
 * rebuilt later passes through that path.
 */
using System.IO;
using System.Xml;
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework.SceneLoading
{
  ///<summary>
  ///Represents the Xml element "string2D" in a SceneManager configuration file.
  ///</summary>
  public class String2DElement
  {
    /// <summary>
    /// Element name, "string2D".
    /// </summary>
    /// <remarks>
    /// <para>
    /// Represents the xml element "string2D" within a Scene configuration file. This
    /// element contains the details about a 2D string used in a Scene.
    /// </para>
    /// </remarks>
    public const string ELEMENT_NAME = "string2D";
    /// <summary>
    /// Save and ParseConfig share these attribute names, so changing one changes the file format,
    /// and existing files would no longer supply that attribute.
    /// </summary>
    private const string NAME_ATTRIBUTE = "name";
    private const string TEXT_ATTRIBUTE = "text";
    private const string FONT_ATTRIBUTE = "font";
    private const string POSITION_ATTRIBUTE = "position";
    private const string COLOR_ATTRIBUTE = "color";


    /// <summary>
    /// Whichever constructor runs sets all of these fields. The XmlNode constructor fills them only
    /// through ParseConfig, without calling Clear first.
    /// </summary>
    private string mName;
    private string mText;
    private string mFont;
    private Vector2 mPosition;
    private Color mColor;

    /// <summary>
    /// Gets or sets the name of the 2D string.
    /// </summary>
    /// <value>The name of the 2D string.</value>
    public string Name
    {
      get { return mName; }
      set { mName = value; }
    }

    /// <summary>
    /// Gets or sets the text to display.
    /// </summary>
    /// <value>
    /// The text to display.
    /// </value>
    public string Text
    {
      get { return mText; }
      set { mText = value; }
    }

    /// <summary>
    /// Gets or sets the font.
    /// </summary>
    /// <value>
    /// The font.
    /// </value>
    public string Font
    {
      get { return mFont; }
      set { mFont = value; }
    }

    /// <summary>
    /// Gets or sets the position.
    /// </summary>
    /// <value>
    /// The position.
    /// </value>
    public Vector2 Position
    {
      get { return mPosition; }
      set { mPosition = value; }
    }

    /// <summary>
    /// Gets or sets the color.
    /// </summary>
    /// <value>
    /// The color.
    /// </value>
    public Color Color
    {
      get { return mColor; }
      set { mColor = value; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="String2DElement" /> class.
    /// </summary>
    public String2DElement()
    {
      Clear();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="String2DElement"/> class.
    /// </summary>
    /// <param name="configNode">The config node.</param>
    public String2DElement(XmlNode configNode)
    {
      ParseConfig(configNode);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="String2DElement"/> class.
    /// </summary>
    /// <param name="string2D">The 2D string.</param>
    public String2DElement(String2D string2D)
    {
      mName = string2D.Name;
      mText = string2D.Text;
      // The font is stored as the content item's directory joined with its name. For example,
      // directory Content\Fonts and name Arial give Content\Fonts\Arial. ToString2D later hands
      // this string to String2D.Create.
      mFont = Path.Combine(string2D.ContentItem.FileInfo.DirectoryName, string2D.ContentItem.Name);
      mPosition = string2D.Position;
      mColor = string2D.Color;
    }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public void Clear()
    {
      mName = string.Empty;
      mText = string.Empty;
      mFont = string.Empty;
      mPosition = Vector2.Zero;
      // The parameterless constructor starts from these values, and a failed parse also leaves the
      // entry with them.
      mColor = Color.White;
    }

    /// <summary>
    /// Save this instance to the specified xml writer instance.
    /// </summary>
    public void Save(XmlWriter writer)
    {
      writer.WriteStartElement(ELEMENT_NAME);
      writer.WriteAttributeString(NAME_ATTRIBUTE, mName);
      writer.WriteAttributeString(TEXT_ATTRIBUTE, mText);
      writer.WriteAttributeString(FONT_ATTRIBUTE, mFont);
      // Vector2 and Color have no plain attribute form, so both are written through XmlHelper, the
      // same helper ParseConfig uses to read them.
      writer.WriteAttributeString(POSITION_ATTRIBUTE, XmlHelper.ToString(mPosition));
      writer.WriteAttributeString(COLOR_ATTRIBUTE, XmlHelper.ToString(mColor));
      writer.WriteEndElement();
    }

    public String2D ToString2D()
    {
      String2D string2D = String2D.Create(mFont, mText, mPosition, mColor);
      // The name is assigned after creation because String2D.Create takes no name argument.
      string2D.Name = mName;
      return string2D;
    }

    #region Parse Config
    /// <summary>
    /// Parses the config.
    /// </summary>
    /// <param name="configNode">The config node.</param>
    private void ParseConfig(XmlNode configNode)
    {
      try
      {
        mName = XmlHelper.GetAttribute<string>(configNode, NAME_ATTRIBUTE);
        mText = XmlHelper.GetAttribute<string>(configNode, TEXT_ATTRIBUTE);
        mFont = XmlHelper.GetAttribute<string>(configNode, FONT_ATTRIBUTE);
        mPosition = XmlHelper.GetAttribute<Vector2>(configNode, POSITION_ATTRIBUTE);
        mColor = XmlHelper.GetAttribute<Color>(configNode, COLOR_ATTRIBUTE);
      }
      catch
      {
        // Values read before the failing attribute are dropped. The bare throw rethrows the
        // original exception with its stack trace.
        Clear();
        throw;
      }
    }
    #endregion
  }
}
