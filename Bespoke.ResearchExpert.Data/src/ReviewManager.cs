/*
 * Stores and reads reviews of documents through stored procedures on one shared SqlDataProvider
 * set by Init. Each review holds a user key, a rating, comments, binary data and a creation date.
 * Adds send the document and user keys with the review content and read back the new key from the
 * return value and the creation date from an output parameter; updates send only the key and the
 * content. LoadReview lists the reviews for one document and RetrieveReviewByKey fetches one, both
 * through helpers that map the same seven columns onto ReviewRecord objects. Each method locks the
 * provider and resets it in a finally block after execution.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data;

using Bespoke.Common;
using Bespoke.Common.Data;


namespace Bespoke.ResearchExpert.Data
{
    /// <summary>
    /// Static review access; every member relies on Init having set the provider first.
    /// </summary>
    [DataManager("Init")]
    public static class ReviewManager
    {

        //
        // Variables
        //

        private static SqlDataProvider sDataProvider;

        /// <summary>
        /// Stores the provider that every other method asserts on and locks.
        /// </summary>
        public static void Init(SqlDataProvider dataProvider)
        {
            sDataProvider = dataProvider;
        }

        // <summary>
        // Invokes a stored procedure to add a new record to the review table
        // </summary>
        public static void AddReview(ReviewRecord review)
        {

            // Fails early if Init has not supplied a provider.
            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "AddReview";

                    // The document and user keys are set only when a review is added; UpdateReview
                    // does not send them, so they stay as they were.
                    sDataProvider.AddParameter("@DocumentKey", SqlDbType.Int, ParameterDirection.Input, DocumentRecord.KeySize, review.DocumentKey);
                    sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, review.UserKey);
                    // Rating goes as TinyInt, which SQL Server limits to 0 through 255.
                    sDataProvider.AddParameter("@Rating", SqlDbType.TinyInt, ParameterDirection.Input, ReviewRecord.RatingSize, review.Rating);
                    sDataProvider.AddParameter("@Comments", SqlDbType.Text, ParameterDirection.Input, ReviewRecord.CommentsSize, review.Comments);
                    // Data is sent as a binary Image parameter sized by ReviewRecord.DataSize.
                    sDataProvider.AddParameter("@Data", SqlDbType.Image, ParameterDirection.Input, ReviewRecord.DataSize, review.Data);

                    // Add output parameter(s)
                    SqlParameter outputCreationDate = sDataProvider.AddOutputParameter("@CreationDate", SqlDbType.DateTime, ReviewRecord.CreationDateSize);

                    // And a return value
                    SqlParameter result = sDataProvider.AddReturnValueParameter();

                    // After execution, the return value becomes the key and the output parameter
                    // becomes the creation date, so the server supplies both; for example, a
                    // return of 7 sets review.Key to 7.
                    sDataProvider.ExecuteNonQuery();

                    // Set the key
                    review.Key = (int)result.Value;

                    // The cast unboxes the output value and throws if the procedure leaves it as
                    // NULL.
                    review.CreationDate = (DateTime)outputCreationDate.Value;
                }
                finally
                {
                    // Runs even on failure, so the shared provider does not keep this command.
                    sDataProvider.ResetQuery();
                }
            }

        }

        // <summary>
        // Deletes the review.
        // </summary>
        // <param name="review">review record to delete</param>
        // <returns>true if deleted, false otherwise</returns>
        public static bool DeleteReview(ReviewRecord review)
        {

            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                try
                {

                    sDataProvider.CommandText = "DeleteReview";
                    // Only the key is sent, so it alone decides which review is deleted.
                    sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, review.Key);

                    SqlParameter result = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteNonQuery();

                    // Zero reads as false, and any other value reads as true.
                    return Convert.ToBoolean(result.Value);
                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }
        }

        // <summary>
        // Invokes a stored procedure to view the list of Reviews
        // </summary>
        // output parameter - list of reviews
        public static ReviewRecordList LoadReview(int documentKey)
        {

            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                sDataProvider.CommandText = "LoadReview";
                // Filters to one document's reviews; the helper runs the query and resets the
                // provider.
                sDataProvider.AddParameter("@DocumentKey", SqlDbType.Int, ParameterDirection.Input, DocumentRecord.KeySize, documentKey);
                return RetrieveMultipleReviews();
            }
        }

        // <summary>
        // Gets a review record
        // </summary>
        // <param name="key">the key of the record</param>
        // <returns>true if found</returns>
        public static bool RetrieveReviewByKey(int key, out ReviewRecord review)
        {

            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                sDataProvider.CommandText = "RetrieveReviewByKey";
                // Left on the provider for RetrieveReview, which executes the command and resets
                // it.
                sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, ReviewRecord.KeySize, key);

                // Found or not comes from the return value; review stays null when no row was
                // read.
                return RetrieveReview(out review);

            }

        }

        // <summary>
        // Invokes a stored procedure to update an existing record in the review table
        // </summary>
        // output parameter - operation successful
        public static bool UpdateReview(ReviewRecord review)
        {

            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                try
                {

                    sDataProvider.CommandText = "UpdateReview";

                    // Add arguments
                    sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, ReviewRecord.KeySize, review.Key);
                    // Rating, comments and data are the values sent with the key; the creation
                    // date is not passed.
                    sDataProvider.AddParameter("@Rating", SqlDbType.TinyInt, ParameterDirection.Input, ReviewRecord.RatingSize, review.Rating);
                    sDataProvider.AddParameter("@Comments", SqlDbType.Text, ParameterDirection.Input, ReviewRecord.CommentsSize, review.Comments);
                    sDataProvider.AddParameter("@Data", SqlDbType.Image, ParameterDirection.Input, ReviewRecord.DataSize, review.Data);

                    // And a return value
                    SqlParameter result = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteNonQuery();

                    // Any non-zero return value reads as true, and 0 reads as false.
                    return Convert.ToBoolean(result.Value);

                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }
        }

        // <summary>
        // Gets a single Review
        // </summary>
        // <param name="review">the return value</param>
        // <returns>true if review is valid, false otherwise</returns>
        private static bool RetrieveReview(out ReviewRecord review)
        {

            try
            {
                // Null until a row is read, so the out parameter is assigned on every path.
                review = null;

                SqlParameter result = null;

                lock (sDataProvider)
                {

                    // Has to be registered before execution to capture the procedure's return
                    // value.
                    result = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteQuery();

                    // Only the first row is mapped, including the binary Data column as a byte
                    // array.
                    if (sDataProvider.DataReader.Read())
                    {

                        review = new ReviewRecord();
                        review.Key = sDataProvider.ReadValue<int>("Key");
                        review.DocumentKey = sDataProvider.ReadValue<int>("DocumentKey");
                        review.CreationDate = sDataProvider.ReadValue<DateTime>("CreationDate");
                        review.UserKey = sDataProvider.ReadValue<int>("UserKey");
                        review.Rating = sDataProvider.ReadValue<int>("Rating");
                        review.Comments = sDataProvider.ReadValue<string>("Comments");
                        review.Data = sDataProvider.ReadValue<byte[]>("Data");
                    }

                    // The return value is read after EndQuery because SqlClient fills it only once
                    // the reader has been finished.
                    sDataProvider.EndQuery();

                    return Convert.ToBoolean(result.Value);
                }

            }
            finally
            {
                // Also resets the command and key set by RetrieveReviewByKey, which has no finally
                // block of its own.
                sDataProvider.ResetQuery();
            }
        }

        // <summary>
        // Returns a list of all reviews matching the criteria
        // </summary>
        // <returns>a ReviewRecordList</returns>
        private static ReviewRecordList RetrieveMultipleReviews()
        {

            // Created before the query, so a document with no reviews gives an empty list.
            ReviewRecordList reviews = new ReviewRecordList();

            try
            {

                lock (sDataProvider)
                {
                    sDataProvider.ExecuteQuery();

                    // One ReviewRecord is created per row, in the order the procedure returns
                    // them.
                    while (sDataProvider.DataReader.Read())
                    {
                        ReviewRecord curReview = new ReviewRecord();

                        curReview.Key = sDataProvider.ReadValue<int>("Key");
                        curReview.DocumentKey = sDataProvider.ReadValue<int>("DocumentKey");
                        curReview.CreationDate = sDataProvider.ReadValue<DateTime>("CreationDate");
                        curReview.UserKey = sDataProvider.ReadValue<int>("UserKey");
                        curReview.Rating = sDataProvider.ReadValue<int>("Rating");
                        curReview.Comments = sDataProvider.ReadValue<string>("Comments");
                        curReview.Data = sDataProvider.ReadValue<byte[]>("Data");

                        reviews.Add(curReview);
                    }

                    return reviews;
                }

            }

            finally
            {
                // Runs after the return and on failure, so the shared provider does not keep this
                // query.
                sDataProvider.ResetQuery();
            }

        }

    }

}
