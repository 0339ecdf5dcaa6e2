/*
 * Carries one content item entry of a scene as it moves between its XML form and a live
 * ContentItem. An entry can be built empty, from a parsed XML node, or from an existing
 * ContentItem. Save writes the three attributes that ParseConfig reads. ToContentItem builds a
 * ContentItem using the pipeline that SceneManager keeps for the stored content type.
 */
using System.Xml;
using Bespoke.Common;

namespace Bespoke.Games.Framework.SceneLoading
{
  /// <summary>
  /// Represents the Xml element "contentItem".
  /// </summary>
  public class ContentItemElement
  {
    /// <summary>
    /// Element name, "contentItem".
    /// </summary>
    /// <remarks>
    /// <para>
    /// Represents the xml element "contentItem" within a Scene configuration file. This
    /// element contains the details about a content item used in a Scene.
    /// </para>
    /// </remarks>
    public const string ELEMENT_NAME = "contentItem";
    /// <summary>
    /// Save and ParseConfig share these attribute names, which keeps both sides of the file format
    /// in step.
    /// </summary>
    private const string CONTENT_TYPE_ATTRIBUTE = "contentType";
    private const string NAME_ATTRIBUTE = "name";
    private const string FILENAME_ATTRIBUTE = "fileName";

    private ContentType mContentType;
    private string mName;
    private string mFileName;

    /// <summary>
    /// Gets or sets the type of the content.
    /// </summary>
    /// <value>The type of the content.</value>
    public ContentType ContentType
    {
      get { return mContentType; }
      set { mContentType = value; }
    }
    
    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
      get { return mName; }
      set { mName = value; }
    }

    /// <summary>
    /// Gets or sets the name of the file.
    /// </summary>
    /// <value>The name of the file.</value>
    public string FileName
    {
      get { return mFileName; }
      set { mFileName = value; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ContentItemElement" /> class.
    /// </summary>
    public ContentItemElement()
    {
      Clear();
    }
    
    /// <summary>
    /// Initializes a new instance of the <see cref="ContentItemElement" /> class.
    /// </summary>
    /// <param name="configNode">The config node.</param>
    public ContentItemElement(XmlNode configNode)
    {
      ParseConfig(configNode);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ContentItemElement" /> class.
    /// </summary>
    /// <param name="contentItem">The content item.</param>
    public ContentItemElement(ContentItem contentItem)
    {
      // The content type is taken from the item's pipeline. This is the reverse of ToContentItem,
      // which finds the pipeline from the content type.
      mContentType = contentItem.ContentPipeline.ContentType;
      mName = contentItem.Name;
      mFileName = contentItem.FileName;
    }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public void Clear()
    {
      // An emptied entry still names a type, Model, alongside an empty name and file name. A
      // failed parse leaves these same values.
      mContentType = ContentType.Model;
      mName = string.Empty;
      mFileName = string.Empty;
    }

    /// <summary>
    /// Save this instance to the specified xml writer instance.
    /// </summary>
    public void Save(XmlWriter writer)
    {
      writer.WriteStartElement(ELEMENT_NAME);
      // The type is saved by its enum name, so ContentType.Model is written as Model. Renaming an
      // enum member changes what files contain and what ParseConfig must read.
      writer.WriteAttributeString(CONTENT_TYPE_ATTRIBUTE, mContentType.ToString());
      writer.WriteAttributeString(NAME_ATTRIBUTE, mName);
      writer.WriteAttributeString(FILENAME_ATTRIBUTE, mFileName);
      writer.WriteEndElement();
    }

    /// <summary>
    /// Creates a content item instance for the specified element.
    /// </summary>
    /// <returns></returns>
    public virtual ContentItem ToContentItem()
    {
      // This method is virtual so a derived element can build a different ContentItem. The
      // pipeline is looked up in SceneManager.ContentPipelines by the stored content type.
      return new ContentItem(SceneManager.ContentPipelines[mContentType], mName, mFileName);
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
        // The content type is read first. If that read fails, the name and file name are not read,
        // and the catch resets all three.
        mContentType = XmlHelper.GetAttribute<ContentType>(configNode, CONTENT_TYPE_ATTRIBUTE);
        mName = XmlHelper.GetAttribute<string>(configNode, NAME_ATTRIBUTE);
        mFileName = XmlHelper.GetAttribute<string>(configNode, FILENAME_ATTRIBUTE);
      }
      catch
      {
        Clear();
        throw;
      }
    }
    #endregion
  }
}
