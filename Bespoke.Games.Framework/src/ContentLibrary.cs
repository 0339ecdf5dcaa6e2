/*
 * The content items known to an editing session, grouped by content type and keyed by asset
 * name. The type converters offer them as choices in a property grid.
 */
using System.Collections.Generic;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Content items grouped by content type.
    /// </summary>
    public class ContentLibrary
    {
        private Dictionary<ContentType, SortedList<string, ContentItem>> mContentItems;

        /// <summary>
        /// Gets the content items of each content type, keyed by asset name.
        /// </summary>
        public Dictionary<ContentType, SortedList<string, ContentItem>> ContentItems
        {
            get { return mContentItems; }
        }
    }
}
