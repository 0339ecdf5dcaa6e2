/*
 * Turns a string property in a property grid into a drop-down of texture content items whenever
 * SceneManager has a content library loaded, and leaves normal string editing otherwise.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Offers the textures of the content library as standard values.
    /// </summary>
    public class TextureTypeConverter : StringConverter
    {
        /// <summary>
        /// Standard values are offered while a content library is loaded.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            if (SceneManager.ContentLibrary != null)
            {
                return true;
            }

            return base.GetStandardValuesSupported(context);
        }

        /// <summary>
        /// Lists the texture content items of the content library.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (SceneManager.ContentLibrary != null)
            {
                List<ContentItem> textures = new List<ContentItem>(SceneManager.ContentLibrary.ContentItems[ContentType.Texture].Values);
                return new StandardValuesCollection(textures);
            }

            return base.GetStandardValues(context);
        }
    }
}
