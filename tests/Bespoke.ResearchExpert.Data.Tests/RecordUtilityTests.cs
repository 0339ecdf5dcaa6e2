/*
 * RecordUtility.Equals: records are equal when every property is, arrays element by element.
 */
using System;
using Bespoke.ResearchExpert.Data;
using Xunit;

namespace Bespoke.ResearchExpert.Data.Tests
{
    public class RecordUtilityTests
    {
        /// <summary>
        /// Builds reviews that differ only in rating and byte array, so each assertion below varies
        /// one property.
        /// </summary>
        private static ReviewRecord Review(int rating, byte[] data)
        {
            return new ReviewRecord(7, 3, new DateTime(2009, 1, 2), 5, rating, "Fine.", data);
        }

        [Fact]
        public void EqualsComparesEveryPropertyAndArrayElements()
        {
            Assert.True(RecordUtility.Equals(Review(4, new byte[] { 1, 2 }), Review(4, new byte[] { 1, 2 })));
            // Two null arrays count as equal.
            Assert.True(RecordUtility.Equals(Review(4, null), Review(4, null)));
            Assert.False(RecordUtility.Equals(Review(4, null), Review(5, null)));
            Assert.False(RecordUtility.Equals(Review(4, new byte[] { 1, 2 }), Review(4, new byte[] { 1, 3 })));
            // A longer array is unequal even when its first elements match, as with {1, 2} against
            // {1, 2, 3}.
            Assert.False(RecordUtility.Equals(Review(4, new byte[] { 1, 2 }), Review(4, new byte[] { 1, 2, 3 })));
            // A null array against a filled one is unequal in either order.
            Assert.False(RecordUtility.Equals(Review(4, new byte[] { 1, 2 }), Review(4, null)));
            Assert.False(RecordUtility.Equals(Review(4, null), Review(4, new byte[] { 1, 2 })));
        }

        [Fact]
        public void EqualsOfNullRecordsIsReferenceEquality()
        {
            // Two null records are equal, but a record against null is not.
            Assert.True(RecordUtility.Equals<UserRecord>(null, null));
            Assert.False(RecordUtility.Equals(new UserRecord(), null));
            Assert.False(new UserRecord() == null);
        }
    }
}
