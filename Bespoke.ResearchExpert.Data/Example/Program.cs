/*
 * Example of the ResearchExpert data library: opens the database with Database.Init, then makes
 * one round of calls through the managers (a user, a repository for it, an author, a document
 * with keywords, a review; read back, changed, deleted) and prints what each call returns.
 * Needs the ResearchExpert database loaded into the local MariaDB (see README, "Database").
 */
using System;
using System.Text;
using Bespoke.ResearchExpert.Data;

namespace Bespoke.ResearchExpert.Data.Example
{
    /// <summary>
    /// Runs the example.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Entry point.
        /// </summary>
        public static void Main(string[] args)
        {
            // Ten digits of month, day, hour, minute and second. They are appended to the
            // username, repository name, author name and keywords, so runs started in different
            // seconds do not reuse the same names.
            string stamp = DateTime.Now.ToString("MMddHHmmss");

            // Every manager call below runs inside this block, after Init and before the database
            // is disposed.
            using (Database database = new Database())
            {
                // Init comes first because the next line reads Roles, DocumentTypes, UnknownAuthor
                // and UnknownPublicationSource from the database object.
                database.Init(true);
                // DocumentTypes is indexed by the DocumentType enum, and its entry is printed both
                // whole and by its Key.
                Console.WriteLine("Init: {0} roles ({1}), document type {2} key {3}, unknown author key {4}, unknown publication source key {5}",
                    database.Roles.Count, string.Join(", ", database.Roles.Values), database.DocumentTypes[DocumentType.AdobeAcrobat],
                    database.DocumentTypes[DocumentType.AdobeAcrobat].Key, database.UnknownAuthor.Key, database.UnknownPublicationSource.Key);

                // A user and a repository for it.
                UserRecord user = new UserRecord(0, "ada" + stamp, "secret", false, "Ada Lovelace", "ada@example.org", null);
                // The record is built with key 0. The key printed next is whatever AddUser has
                // left in it.
                UserManager.AddUser(user);
                Console.WriteLine("AddUser: key {0}", user.Key);

                // Uses user.Key, so it must follow AddUser. The creation date is passed as
                // DateTime.MinValue and printed after AddRepository, showing what the record holds
                // once the call returns.
                RepositoryRecord repository = new RepositoryRecord(0, user.Key, DateTime.MinValue, "Notes" + stamp, "Papers on the Analytical Engine");
                RepositoryManager.AddRepository(repository);
                Console.WriteLine("AddRepository: key {0}, created {1:yyyy-MM-dd HH:mm:ss}", repository.Key, repository.CreationDate);

                // Joins the repository and the user with the key of the Administrator role, and
                // reads both record keys after their adds. The count printed is loaded back by
                // repository key.
                RepositoryUserLinkRecord repositoryUser = new RepositoryUserLinkRecord(repository.Key, user.Key, database.Roles[Role.Administrator].Key);
                RepositoryUserLinkManager.AddRepositoryUserLink(repositoryUser);
                Console.WriteLine("AddRepositoryUserLink: {0} links for the repository", RepositoryUserLinkManager.LoadRepositoryUserLinkByRepositoryKey(repository.Key).Count);

                // A document with an author and keywords.
                AuthorRecord author = new AuthorRecord(0, "L. F. Menabrea " + stamp, "Turin");
                AuthorManager.AddAuthor(author);
                Console.WriteLine("AddAuthor: key {0}", author.Key);

                // Type, repository, author and publication source are all passed as keys, so the
                // adds above must run first. The data is the bytes of a short ASCII string, and
                // its length is printed when the document is read back.
                DocumentRecord document = new DocumentRecord(0, database.DocumentTypes[DocumentType.AdobeAcrobat].Key, repository.Key,
                    "Sketch of the Analytical Engine", author.Key, database.UnknownPublicationSource.Key, new DateTime(1843, 9, 1),
                    "Notes by the translator.", "sketch.pdf", Encoding.ASCII.GetBytes("%PDF-1.4 example"));
                DocumentManager.AddDocument(document);
                Console.WriteLine("AddDocument: key {0}, {1} document(s) in the repository", document.Key, DocumentManager.GetDocumentCount(repository.Key));

                // In each pass the keyword is created before AddDocumentKeywordLink, because the
                // link is built from the keyword's key.
                foreach (string word in new string[] { "engine" + stamp, "bernoulli" + stamp })
                {
                    KeywordRecord keyword = new KeywordRecord(0, word);
                    KeywordManager.CreateKeyword(keyword);
                    DocumentKeywordLinkManager.AddDocumentKeywordLink(new DocumentKeywordLinkRecord(document.Key, keyword.Key));
                    Console.WriteLine("CreateKeyword: '{0}' key {1}, linked to the document", keyword.Word, keyword.Key);
                }

                // A review of the document.
                ReviewRecord review = new ReviewRecord(0, document.Key, DateTime.MinValue, user.Key, 4, "Clear and thorough.", null);
                // Like the repository, the review is built with DateTime.MinValue as its creation
                // date. The date printed is the one the record holds after AddReview.
                ReviewManager.AddReview(review);
                Console.WriteLine("AddReview: key {0}, created {1:yyyy-MM-dd HH:mm:ss}", review.Key, review.CreationDate);

                // Read everything back.
                UserRecord userRead;
                // The first value is the bool the retrieve returns. The comparison uses whatever
                // equality UserRecord defines for ==.
                Console.WriteLine("RetrieveUserByUsername: {0}, equal to what was added: {1}",
                    UserManager.RetrieveUserByUsername(user.Username, out userRead), userRead == user);

                RepositoryRecord repositoryRead;
                // Also counts the repositories loaded for the user's key.
                Console.WriteLine("RetrieveRepositoryByName: {0}, '{1}', {2} repositories for the user",
                    RepositoryManager.RetrieveRepositoryByName(user.Key, repository.Name, out repositoryRead), repositoryRead.Description,
                    RepositoryManager.LoadRepositoryByUserKey(user.Key).Count);

                DocumentRecord documentRead;
                // The author's name is printed only when the key read back matches the added
                // author's key; otherwise it prints '?'.
                Console.WriteLine("RetrieveDocumentByKey: {0}, '{1}' by {2}, published {3:yyyy-MM-dd}, {4} bytes, equal: {5}",
                    DocumentManager.RetrieveDocumentByKey(document.Key, out documentRead), documentRead.Title,
                    documentRead.AuthorKey == author.Key ? author.FullName : "?", documentRead.PublicationDate, documentRead.Data.Length, documentRead == document);

                // This list is kept and walked again at the end to find the keywords to delete,
                // after the document itself is gone.
                DocumentKeywordLinkRecordList links = DocumentKeywordLinkManager.LoadDocumentKeywordLinkByDocumentKey(document.Key);
                StringBuilder words = new StringBuilder();
                foreach (DocumentKeywordLinkRecord link in links)
                {
                    KeywordRecord keyword;
                    KeywordManager.RetrieveKeywordByKey(link.KeywordKey, out keyword);
                    // The separator is added only once the builder holds a word, so two words
                    // print as 'a, b' with no leading comma.
                    words.Append(words.Length > 0 ? ", " : "").Append(keyword.Word);
                }
                Console.WriteLine("LoadDocumentKeywordLinkByDocumentKey: {0} keywords ({1})", links.Count, words);

                ReviewRecordList reviews = ReviewManager.LoadReview(document.Key);
                // Reads the first review in the list, the one added above.
                Console.WriteLine("LoadReview: {0} review(s), rating {1}, '{2}'", reviews.Count, reviews[0].Rating, reviews[0].Comments);

                // Change and read back.
                user.FullName = "Augusta Ada King";
                // Both changes are made on the in-memory record. UpdateUser then writes them, and
                // RetrieveUserByKey reads them back into userRead, so the printed values are the
                // stored ones.
                user.IsSiteAdministrator = true;
                Console.WriteLine("UpdateUser: {0}", UserManager.UpdateUser(user));
                UserManager.RetrieveUserByKey(user.Key, out userRead);
                Console.WriteLine("RetrieveUserByKey: '{0}', site administrator {1}", userRead.FullName, userRead.IsSiteAdministrator);

                review.Rating = 5;
                review.Comments = "Clear, thorough, and ahead of its time.";
                Console.WriteLine("UpdateReview: {0}", ReviewManager.UpdateReview(review));
                ReviewRecord reviewRead;
                ReviewManager.RetrieveReviewByKey(review.Key, out reviewRead);
                Console.WriteLine("RetrieveReviewByKey: rating {0}, '{1}'", reviewRead.Rating, reviewRead.Comments);

                document.Title = "Sketch of the Analytical Engine Invented by Charles Babbage";
                Console.WriteLine("UpdateDocument: {0}", DocumentManager.UpdateDocument(document));
                DocumentManager.RetrieveDocumentByKey(document.Key, out documentRead);
                Console.WriteLine("RetrieveDocumentByKey: '{0}'", documentRead.Title);

                // Delete, and look for what was deleted.
                Console.WriteLine("DeleteReview: {0}", ReviewManager.DeleteReview(review));
                // C# evaluates arguments left to right, so DeleteDocument runs before
                // GetDocumentCount and the count reflects the delete.
                Console.WriteLine("DeleteDocument: {0}, {1} document(s) left in the repository",
                    DocumentManager.DeleteDocument(document), DocumentManager.GetDocumentCount(repository.Key));
                // Retrieving the deleted key prints what the call returns for a record that no
                // longer exists.
                Console.WriteLine("RetrieveDocumentByKey (deleted): {0}", DocumentManager.RetrieveDocumentByKey(document.Key, out documentRead));
                Console.WriteLine("DeleteAuthor: {0}", AuthorManager.DeleteAuthor(author));
                Console.WriteLine("DeleteRepository: {0}", RepositoryManager.DeleteRepository(repository));
                // Arguments run left to right, so the second DeleteUser targets a user already
                // deleted and prints what that returns.
                Console.WriteLine("DeleteUser: {0}, again: {1}", UserManager.DeleteUser(user), UserManager.DeleteUser(user));
                // userRead is checked for null before ToString, since a failed retrieve may leave
                // it null.
                Console.WriteLine("RetrieveUserByKey (deleted): {0}, record {1}",
                    UserManager.RetrieveUserByKey(user.Key, out userRead), userRead == null ? "null" : userRead.ToString());

                // Uses the links loaded before the document was deleted, so every keyword key is
                // still known here.
                foreach (DocumentKeywordLinkRecord link in links)
                {
                    KeywordRecord keyword;
                    KeywordManager.RetrieveKeywordByKey(link.KeywordKey, out keyword);
                    KeywordManager.DeleteKeyword(keyword);
                }
                // Looks up the first keyword's word after all keywords were deleted. The out
                // variable is declared inline and its value is not used.
                Console.WriteLine("Keywords deleted; RetrieveKeywordByWord: {0}", KeywordManager.RetrieveKeywordByWord("engine" + stamp, out KeywordRecord none));
            }
        }
    }
}
