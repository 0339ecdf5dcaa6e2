/*
 * The content items known to an editing session, grouped by content type and keyed by asset
 * name. The type converters offer them as choices in a property grid.
 */
using System;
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
        /// Gets the content items of each content type, keyed by asset name. Every content type
        /// has a list.
        /// </summary>
        public Dictionary<ContentType, SortedList<string, ContentItem>> ContentItems
        {
            get { return mContentItems; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentLibrary"/> class with an empty list
        /// for every content type.
        /// </summary>
        public ContentLibrary()
        {
            mContentItems = new Dictionary<ContentType, SortedList<string, ContentItem>>();
            foreach (ContentType contentType in Enum.GetValues(typeof(ContentType)))
            {
                mContentItems.Add(contentType, new SortedList<string, ContentItem>());
            }
        }
    }
}
