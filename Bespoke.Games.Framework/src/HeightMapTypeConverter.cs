/*
 * Turns a string property in a property grid into a drop-down of terrain content items whenever
 * SceneManager has a content library loaded, and leaves normal string editing otherwise.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Bespoke.Games.Framework
{
    public class HeightMapTypeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            if (SceneManager.ContentLibrary != null)
            {
                return true;
            }

            return base.GetPropertiesSupported(context);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // This is the same check as in GetStandardValuesSupported, so values are listed only
            // when support was reported.
            if (SceneManager.ContentLibrary != null)
            {
                // The terrain items are copied into a list, so each choice in the drop-down is a
                // ContentItem object.
                List<ContentItem> heightMaps = new List<ContentItem>(SceneManager.ContentLibrary.ContentItems[ContentType.Terrain].Values);
                return new StandardValuesCollection(heightMaps);
            }

            return base.GetStandardValues(context);
        }        
    }
}
