/*
 * Holds one content asset's pipeline, runtime name and source file, which are all fixed at
 * construction except the name, plus a built flag that callers set. The type converter lets a
 * property grid show the item as an expandable node.
 */
using System.IO;
using System.ComponentModel;
using Bespoke.Common;

namespace Bespoke.Games.Framework
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ContentItem
    {
        ContentPipeline mContentPipeline;
        string mName;
        FileInfo mFileInfo;
        bool mIsBuilt;

        [Description("The content pipeline used to process this asset.")]
        public ContentPipeline ContentPipeline
        {
            get { return mContentPipeline; }
        }

        [DisplayName("Asset Name")]
        [Description("The name that will be used to reference this content at runtime.")]
        public string Name
        {
            get { return mName; }
            set
            {
                if (mName != value)
                {
                    // After construction mName is never null, so a null value always differs and
                    // reaches this check, while assigning the current name does nothing.
                    Assert.ParamIsNotNull("Name", value);
                    mName = value;
                }
            }
        }

        [Browsable(false)]
        public FileInfo FileInfo
        {
            get { return mFileInfo; }
        }

        [Description("Location of this asset's source file.")]
        public string FileName
        {
            // FullName gives the absolute path, even when the item was built from a relative file
            // name.
            get { return mFileInfo.FullName; }
        }

        [Browsable(false)]
        public bool IsBuilt
        {
            get { return mIsBuilt; }
            set { mIsBuilt = value; }
        }

        public ContentItem(ContentPipeline contentPipeline, string name, string fileName)
            : this(contentPipeline, name, new FileInfo(fileName))
        {
        }

        public ContentItem(ContentPipeline contentPipeline, string name, FileInfo fileInfo)
        {
            Assert.ParamIsNotNull("contentPipeline", contentPipeline);
            Assert.ParamIsNotNull("name", name);
            Assert.ParamIsNotNull("fileInfo", fileInfo);

            mContentPipeline = contentPipeline;
            mName = name;
            mFileInfo = fileInfo;
        }

        public override string ToString()
        {
            // The property grid shows this name as the collapsed node's label.
            return mName;
        }
    }
}
