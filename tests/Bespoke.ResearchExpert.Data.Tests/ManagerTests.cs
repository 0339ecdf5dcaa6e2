/*
 * One round per data manager, through the managers as Database.Init joins them: add, read back,
 * change, list, delete, and look for what was deleted; and such rounds from several threads at once.
 */
using System;
using System.Threading;
using Bespoke.ResearchExpert.Data;
using Xunit;

namespace Bespoke.ResearchExpert.Data.Tests
{
    /// <summary>
    /// Belongs to the "Database" collection, so it receives the one shared DatabaseFixture and
    /// never runs at the same time as other tests that use the static managers.
    /// </summary>
    [Collection("Database")]
    public class ManagerTests
    {
        /// <summary>
        /// Gives access to the opened Database for role, document type and unknown-record lookups,
        /// and for AddDocument.
        /// </summary>
        private readonly DatabaseFixture mFixture;

        public ManagerTests(DatabaseFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>
        /// Turns a Role value into its row key through the table that Init loaded, for building
        /// link records.
        /// </summary>
        private int RoleKey(Role role)
        {
            return mFixture.Database.Roles[role].Key;
        }

        [Fact]
        public void InitFindsRolesDocumentTypesAndUnknownRecords()
        {
            Database database = mFixture.Database;

            // The three role names must load in the order Observer, User, Administrator.
            Assert.Equal(new[] { "Observer", "User", "Administrator" },
                new[] { database.Roles[Role.Observer].Name, database.Roles[Role.User].Name, database.Roles[Role.Administrator].Name });
            Assert.Equal("application/pdf", database.DocumentTypes[DocumentType.AdobeAcrobat].HttpContentType);
            Assert.Equal("Unknown", database.UnknownAuthor.FullName);
            Assert.Equal("Unknown", database.UnknownPublicationSource.Name);
        }

        [Fact]
        public void RoleAndDocumentTypeManagersLoadAndRetrieve()
        {
            RoleRecord role;
            Assert.True(RoleManager.RetrieveRoleByKey(RoleKey(Role.User), out role));
            Assert.Equal(mFixture.Database.Roles[Role.User], role);
            // Exactly three role rows must exist, so adding a role row would break this count.
            Assert.Equal(3, RoleManager.LoadRole().Count);
            // A key no row has, such as -1, returns false and sets the out record to null.
            Assert.False(RoleManager.RetrieveRoleByKey(-1, out role));
            Assert.Null(role);

            DocumentTypeRecord documentType;
            DocumentTypeRecord acrobat = mFixture.Database.DocumentTypes[DocumentType.AdobeAcrobat];
            Assert.True(DocumentTypeManager.RetrieveDocumentTypeByKey(acrobat.Key, out documentType));
            Assert.Equal(acrobat, documentType);
            // This uses Contains rather than a count, so other document types may also exist.
            Assert.Contains(acrobat, DocumentTypeManager.LoadDocumentType());
            Assert.False(DocumentTypeManager.RetrieveDocumentTypeByKey(-1, out documentType));
        }

        [Fact]
        public void UserManagerRound()
        {
            UserRecord user = DatabaseFixture.AddUser();
            UserRecord read;

            // The record went in with key 0; after the add it must carry the new row's positive
            // key.
            Assert.True(user.Key > 0);
            Assert.True(UserManager.RetrieveUserByUsername(user.Username, out read));
            // Equality compares the read-back record with the stored one, so a column that is not
            // saved or not loaded fails here.
            Assert.Equal(user, read);

            // Changing a flag and a nullable URL checks that the update writes both.
            user.IsSiteAdministrator = true;
            user.Url = "http://example.org/~test";
            Assert.True(UserManager.UpdateUser(user));
            Assert.True(UserManager.RetrieveUserByKey(user.Key, out read));
            Assert.Equal(user, read);
            Assert.Contains(user, UserManager.LoadUser());

            // A delete returns true only when a row was removed. The second delete, the update and
            // the retrieve on the removed key all report false, and the retrieve leaves the out
            // record null.
            Assert.True(UserManager.DeleteUser(user));
            Assert.False(UserManager.DeleteUser(user));
            Assert.False(UserManager.UpdateUser(user));
            Assert.False(UserManager.RetrieveUserByKey(user.Key, out read));
            Assert.Null(read);
        }

        [Fact]
        public void GroupAndUserGroupLinkManagersRound()
        {
            UserRecord user = DatabaseFixture.AddUser();
            // The group is owned by the new user, and its name is made unique so repeated runs
            // don't clash.
            GroupRecord group = new GroupRecord(0, user.Key, DatabaseFixture.Unique("group"));
            GroupManager.AddGroup(group);
            GroupRecord readGroup;

            Assert.True(GroupManager.RetrieveGroupByName(user.Key, group.Name, out readGroup));
            Assert.Equal(group, readGroup);
            group.Name = DatabaseFixture.Unique("renamed");
            Assert.True(GroupManager.UpdateGroup(group));
            Assert.True(GroupManager.RetrieveGroupByKey(group.Key, out readGroup));
            Assert.Equal(group.Name, readGroup.Name);
            // The test compares against a one-element array because the user is new and owns only
            // this group.
            Assert.Equal(new[] { group }, GroupManager.LoadGroupByUserKey(user.Key));
            Assert.Contains(group, GroupManager.LoadGroup());

            // The link is looked up by the user–group pair; its role is a plain field that the
            // update below changes.
            UserGroupLinkRecord link = new UserGroupLinkRecord(user.Key, group.Key, RoleKey(Role.Observer));
            UserGroupLinkRecord readLink;
            UserGroupLinkManager.AddUserGroupLink(link);
            link.RoleKey = RoleKey(Role.Administrator);
            Assert.True(UserGroupLinkManager.UpdateUserGroupLink(link));
            Assert.True(UserGroupLinkManager.RetrieveUserGroupLinkByKey(user.Key, group.Key, out readLink));
            // The read-back link must carry the Administrator role set just before the update.
            Assert.Equal(link, readLink);
            Assert.Equal(new[] { link }, UserGroupLinkManager.LoadUserGroupLinkByUserKey(user.Key));
            Assert.Equal(new[] { link }, UserGroupLinkManager.LoadUserGroupLinkByGroupKey(group.Key));
            Assert.True(UserGroupLinkManager.DeleteUserGroupLink(link));
            Assert.False(UserGroupLinkManager.RetrieveUserGroupLinkByKey(user.Key, group.Key, out readLink));

            // Cleanup goes child before parent: the link first, then the group, then the user.
            Assert.True(GroupManager.DeleteGroup(group));
            Assert.False(GroupManager.RetrieveGroupByKey(group.Key, out readGroup));
            UserManager.DeleteUser(user);
        }

        [Fact]
        public void RepositoryAndRepositoryLinkManagersRound()
        {
            UserRecord user = DatabaseFixture.AddUser();
            RepositoryRecord repository = DatabaseFixture.AddRepository(user);
            RepositoryRecord read;

            // CreationDate went in as MinValue; after the add it must be within 5 minutes of now,
            // so the add sets it.
            Assert.True(Math.Abs((DateTime.Now - repository.CreationDate).TotalMinutes) < 5);
            Assert.True(RepositoryManager.RetrieveRepositoryByName(user.Key, repository.Name, out read));
            Assert.Equal(repository, read);
            repository.Description = "Changed";
            Assert.True(RepositoryManager.UpdateRepository(repository));
            Assert.True(RepositoryManager.RetrieveRepositoryByKey(repository.Key, out read));
            Assert.Equal("Changed", read.Description);
            // The user is new, so the repository list for that user holds just this repository.
            Assert.Equal(new[] { repository }, RepositoryManager.LoadRepositoryByUserKey(user.Key));
            Assert.Contains(repository, RepositoryManager.LoadRepository());

            // Same add, update, read and delete round for the repository–user link, keyed by the
            // repository–user pair.
            RepositoryUserLinkRecord userLink = new RepositoryUserLinkRecord(repository.Key, user.Key, RoleKey(Role.User));
            RepositoryUserLinkRecord readUserLink;
            RepositoryUserLinkManager.AddRepositoryUserLink(userLink);
            userLink.RoleKey = RoleKey(Role.Administrator);
            Assert.True(RepositoryUserLinkManager.UpdateRepositoryUserLink(userLink));
            Assert.True(RepositoryUserLinkManager.RetrieveRepositoryUserLinkByKey(repository.Key, user.Key, out readUserLink));
            Assert.Equal(userLink, readUserLink);
            Assert.Equal(new[] { userLink }, RepositoryUserLinkManager.LoadRepositoryUserLinkByRepositoryKey(repository.Key));
            Assert.Equal(new[] { userLink }, RepositoryUserLinkManager.LoadRepositoryUserLinkByUserKey(user.Key));
            Assert.True(RepositoryUserLinkManager.DeleteRepositoryUserLink(userLink));
            Assert.False(RepositoryUserLinkManager.RetrieveRepositoryUserLinkByKey(repository.Key, user.Key, out readUserLink));

            // "readers" is a fixed name, not made unique; the group's owner is a new user each
            // run.
            GroupRecord group = new GroupRecord(0, user.Key, "readers");
            GroupManager.AddGroup(group);
            RepositoryGroupLinkRecord groupLink = new RepositoryGroupLinkRecord(repository.Key, group.Key, RoleKey(Role.Observer));
            RepositoryGroupLinkRecord readGroupLink;
            RepositoryGroupLinkManager.AddRepositoryGroupLink(groupLink);
            groupLink.RoleKey = RoleKey(Role.User);
            Assert.True(RepositoryGroupLinkManager.UpdateRepositoryGroupLink(groupLink));
            Assert.True(RepositoryGroupLinkManager.RetrieveRepositoryGroupLinkByKey(repository.Key, group.Key, out readGroupLink));
            Assert.Equal(groupLink, readGroupLink);
            Assert.Equal(new[] { groupLink }, RepositoryGroupLinkManager.LoadRepositoryGroupLinkByRepositoryKey(repository.Key));
            Assert.Equal(new[] { groupLink }, RepositoryGroupLinkManager.LoadRepositoryGroupLinkByGroupKey(group.Key));
            Assert.True(RepositoryGroupLinkManager.DeleteRepositoryGroupLink(groupLink));
            // A second delete of the same link finds no row and returns false.
            Assert.False(RepositoryGroupLinkManager.DeleteRepositoryGroupLink(groupLink));

            // The repository is deleted while the user still exists, and the user goes last.
            Assert.True(RepositoryManager.DeleteRepository(repository));
            Assert.False(RepositoryManager.RetrieveRepositoryByKey(repository.Key, out read));
            UserManager.DeleteUser(user);
        }

        [Fact]
        public void AuthorManagerRound()
        {
            // Affiliation starts as null and is set below, so the update is checked against a
            // nullable column.
            AuthorRecord author = new AuthorRecord(0, DatabaseFixture.Unique("Author "), null);
            AuthorRecord read;
            AuthorManager.AddAuthor(author);

            Assert.True(AuthorManager.RetrieveAuthorByFullName(author.FullName, out read));
            Assert.Equal(author, read);
            author.Affiliation = "University of Central Florida";
            Assert.True(AuthorManager.UpdateAuthor(author));
            Assert.True(AuthorManager.RetrieveAuthorByKey(author.Key, out read));
            Assert.Equal(author, read);
            Assert.Contains(author, AuthorManager.LoadAuthor());
            Assert.True(AuthorManager.DeleteAuthor(author));
            Assert.False(AuthorManager.RetrieveAuthorByKey(author.Key, out read));
        }

        [Fact]
        public void PublicationSourceTypeAndSourceManagersRound()
        {
            // A source refers to its type by key, so the source is added after its type and
            // deleted before it.
            PublicationSourceTypeRecord type = new PublicationSourceTypeRecord(0, DatabaseFixture.Unique("Journal "));
            PublicationSourceTypeRecord readType;
            PublicationSourceTypeManager.AddPublicationSourceType(type);

            Assert.True(PublicationSourceTypeManager.RetrievePublicationSourceTypeByName(type.Name, out readType));
            Assert.Equal(type, readType);
            type.Name = DatabaseFixture.Unique("Proceedings ");
            Assert.True(PublicationSourceTypeManager.UpdatePublicationSourceType(type));
            Assert.True(PublicationSourceTypeManager.RetrievePublicationSourceTypeByKey(type.Key, out readType));
            Assert.Equal(type, readType);
            Assert.Contains(type, PublicationSourceTypeManager.LoadPublicationSourceType());

            PublicationSourceRecord source = new PublicationSourceRecord(0, DatabaseFixture.Unique("CHI "), type.Key);
            PublicationSourceRecord readSource;
            PublicationSourceManager.AddPublicationSource(source);
            Assert.True(PublicationSourceManager.RetrievePublicationSourceByName(source.Name, out readSource));
            Assert.Equal(source, readSource);
            source.Name = DatabaseFixture.Unique("UIST ");
            Assert.True(PublicationSourceManager.UpdatePublicationSource(source));
            Assert.True(PublicationSourceManager.RetrievePublicationSourceByKey(source.Key, out readSource));
            Assert.Equal(source, readSource);
            // The type is new, so listing sources by its key gives just this one source.
            Assert.Equal(new[] { source }, PublicationSourceManager.LoadPublicationSourceByTypeKey(type.Key));
            Assert.Contains(source, PublicationSourceManager.LoadPublicationSource());
            Assert.True(PublicationSourceManager.DeletePublicationSource(source));
            Assert.False(PublicationSourceManager.RetrievePublicationSourceByKey(source.Key, out readSource));

            Assert.True(PublicationSourceTypeManager.DeletePublicationSourceType(type));
            Assert.False(PublicationSourceTypeManager.RetrievePublicationSourceTypeByKey(type.Key, out readType));
        }

        [Fact]
        public void KeywordManagerRound()
        {
            KeywordRecord keyword = new KeywordRecord(0, DatabaseFixture.Unique("word"));
            KeywordRecord read;
            KeywordManager.AddKeyword(keyword);

            // CreateKeyword with a word that already exists adds no row; it writes the existing
            // key into the record.
            KeywordRecord same = new KeywordRecord(0, keyword.Word);
            KeywordManager.CreateKeyword(same);
            Assert.Equal(keyword.Key, same.Key);
            KeywordRecord created = new KeywordRecord(0, DatabaseFixture.Unique("word"));
            // With a new word, CreateKeyword inserts a row, and the test expects its key to be
            // above the earlier keyword's key.
            KeywordManager.CreateKeyword(created);
            Assert.True(created.Key > keyword.Key);

            Assert.True(KeywordManager.RetrieveKeywordByWord(keyword.Word, out read));
            Assert.Equal(keyword, read);
            keyword.Word = DatabaseFixture.Unique("changed");
            Assert.True(KeywordManager.UpdateKeyword(keyword));
            Assert.True(KeywordManager.RetrieveKeywordByKey(keyword.Key, out read));
            Assert.Equal(keyword, read);
            Assert.Contains(keyword, KeywordManager.LoadKeyword());
            Assert.True(KeywordManager.DeleteKeyword(keyword));
            // Both keyword rows are deleted, so no test word is left behind.
            Assert.True(KeywordManager.DeleteKeyword(created));
            Assert.False(KeywordManager.RetrieveKeywordByWord(created.Word, out read));
        }

        [Fact]
        public void DocumentManagerRound()
        {
            UserRecord user = DatabaseFixture.AddUser();
            RepositoryRecord repository = DatabaseFixture.AddRepository(user);
            // AddDocument stores a small byte blob and points the document at the fixture's
            // unknown author and unknown publication source.
            DocumentRecord document = mFixture.AddDocument(repository);
            DocumentRecord read;

            // Counts are per repository; this repository is new, so it holds exactly one document.
            Assert.Equal(1, DocumentManager.GetDocumentCount(repository.Key));
            Assert.True(DocumentManager.RetrieveDocumentByKey(document.Key, out read));
            Assert.Equal(document, read);
            Assert.Equal(new[] { document }, DocumentManager.LoadDocument(repository.Key));
            Assert.Equal(new[] { document }, DocumentManager.LoadDocumentByDocumentTypeKey(repository.Key, document.DocumentTypeKey));
            Assert.Equal(new[] { document }, DocumentManager.LoadDocumentByAuthorKey(repository.Key, document.AuthorKey));
            // A publication source key no row has, -1, gives an empty list.
            Assert.Empty(DocumentManager.LoadDocumentByPublicationSourceKey(repository.Key, -1));

            document.Title = "A Revised Paper";
            // A null abstract and a replaced blob check that the update writes nullable text and
            // binary data.
            document.Abstract = null;
            document.Data = new byte[] { 1, 2, 3 };
            Assert.True(DocumentManager.UpdateDocument(document));
            Assert.True(DocumentManager.RetrieveDocumentByKey(document.Key, out read));
            Assert.Equal(document, read);

            Assert.True(DocumentManager.DeleteDocument(document));
            // After the delete, the repository's document count returns to 0.
            Assert.Equal(0, DocumentManager.GetDocumentCount(repository.Key));
            Assert.False(DocumentManager.RetrieveDocumentByKey(document.Key, out read));
            UserManager.DeleteUser(user);
        }

        [Fact]
        public void DocumentKeywordLinkManagerRound()
        {
            UserRecord user = DatabaseFixture.AddUser();
            DocumentRecord document = mFixture.AddDocument(DatabaseFixture.AddRepository(user));
            KeywordRecord keyword = new KeywordRecord(0, DatabaseFixture.Unique("word"));
            KeywordManager.AddKeyword(keyword);
            DocumentKeywordLinkRecord link = new DocumentKeywordLinkRecord(document.Key, keyword.Key);
            DocumentKeywordLinkRecord read;

            DocumentKeywordLinkManager.AddDocumentKeywordLink(link);
            // Calling Create on a link that Add already stored adds no second row; the lists below
            // each hold just one link.
            DocumentKeywordLinkManager.CreateDocumentKeywordLink(link);
            Assert.Equal(new[] { link }, DocumentKeywordLinkManager.LoadDocumentKeywordLinkByDocumentKey(document.Key));
            Assert.Equal(new[] { link }, DocumentKeywordLinkManager.LoadDocumentKeywordLinkByKeywordKey(keyword.Key));
            Assert.True(DocumentKeywordLinkManager.RetrieveDocumentKeywordLinkByKey(document.Key, keyword.Key, out read));
            Assert.Equal(link, read);
            Assert.True(DocumentKeywordLinkManager.DeleteDocumentKeywordLink(link));
            // A second delete of the link finds nothing and returns false.
            Assert.False(DocumentKeywordLinkManager.DeleteDocumentKeywordLink(link));
            Assert.False(DocumentKeywordLinkManager.RetrieveDocumentKeywordLinkByKey(document.Key, keyword.Key, out read));

            KeywordManager.DeleteKeyword(keyword);
            UserManager.DeleteUser(user);
        }

        [Fact]
        public void ReviewManagerRound()
        {
            UserRecord user = DatabaseFixture.AddUser();
            DocumentRecord document = mFixture.AddDocument(DatabaseFixture.AddRepository(user));
            // CreationDate goes in as MinValue and Data as null; the add is expected to set the
            // date.
            ReviewRecord review = new ReviewRecord(0, document.Key, DateTime.MinValue, user.Key, 3, "Sound.", null);
            ReviewRecord read;
            ReviewManager.AddReview(review);

            Assert.True(Math.Abs((DateTime.Now - review.CreationDate).TotalMinutes) < 5);
            Assert.True(ReviewManager.RetrieveReviewByKey(review.Key, out read));
            Assert.Equal(review, read);
            review.Rating = 5;
            // The update changes the rating and puts a blob in place of the null data.
            review.Data = new byte[] { 9, 8 };
            Assert.True(ReviewManager.UpdateReview(review));
            // Listing reviews by document key gives just this review, with the updated values.
            Assert.Equal(new[] { review }, ReviewManager.LoadReview(document.Key));
            Assert.True(ReviewManager.DeleteReview(review));
            Assert.False(ReviewManager.RetrieveReviewByKey(review.Key, out read));
            Assert.Null(read);
            UserManager.DeleteUser(user);
        }

        [Fact]
        public void ManagersServeSeveralThreadsAtOnce()
        {
            // Keeps the first exception raised on any worker. An assert that fails on a worker
            // thread throws there and not on the test thread, so it is caught and brought back
            // here.
            Exception failure = null;
            // Four threads each run ten rounds, forty full rounds in all against the shared
            // managers.
            Thread[] threads = new Thread[4];
            for (int i = 0; i < threads.Length; i++)
            {
                threads[i] = new Thread(() =>
                {
                    try
                    {
                        for (int round = 0; round < 10; round++)
                        {
                            ThreadRound();
                        }
                    }
                    catch (Exception e)
                    {
                        // CompareExchange stores e only while failure is still null, so the first
                        // failure is kept and later ones are dropped, with no lock needed.
                        Interlocked.CompareExchange(ref failure, e, null);
                    }
                });
                threads[i].Start();
            }
            foreach (Thread thread in threads)
            {
                // A 60-second limit on each Join makes a hung thread fail the test instead of
                // blocking it.
                Assert.True(thread.Join(TimeSpan.FromSeconds(60)));
            }
            // The recorded failure is checked only after every thread has finished.
            Assert.Null(failure);
        }

        /// <summary>
        /// One thread's round: it builds a user, a repository and its user link, an author, a
        /// document, a keyword link, a review and a source type, reads them back and deletes them.
        /// Unique names and descriptions keep concurrent rounds from clashing on unique columns.
        /// </summary>
        private void ThreadRound()
        {
            UserRecord user = DatabaseFixture.AddUser();
            RepositoryRecord repository = DatabaseFixture.AddRepository(user);
            RepositoryUserLinkRecord userLink = new RepositoryUserLinkRecord(repository.Key, user.Key, RoleKey(Role.User));
            RepositoryUserLinkManager.AddRepositoryUserLink(userLink);
            repository.Description = DatabaseFixture.Unique("Changed ");
            Assert.True(RepositoryManager.UpdateRepository(repository));
            AuthorRecord author = new AuthorRecord(0, DatabaseFixture.Unique("Author "), null);
            AuthorManager.AddAuthor(author);
            DocumentRecord document = mFixture.AddDocument(repository);
            // The document is moved to the new author, so the author can be deleted only after the
            // document has gone.
            document.AuthorKey = author.Key;
            Assert.True(DocumentManager.UpdateDocument(document));
            KeywordRecord keyword = new KeywordRecord(0, DatabaseFixture.Unique("word"));
            // The word is unique, so CreateKeyword inserts a new row and fills in its key.
            KeywordManager.CreateKeyword(keyword);
            DocumentKeywordLinkRecord link = new DocumentKeywordLinkRecord(document.Key, keyword.Key);
            DocumentKeywordLinkManager.AddDocumentKeywordLink(link);
            ReviewRecord review = new ReviewRecord(0, document.Key, DateTime.MinValue, user.Key, 4, DatabaseFixture.Unique("Review "), null);
            ReviewManager.AddReview(review);
            PublicationSourceTypeRecord type = new PublicationSourceTypeRecord(0, DatabaseFixture.Unique("Type "));
            PublicationSourceTypeManager.AddPublicationSourceType(type);

            RepositoryRecord readRepository;
            DocumentRecord readDocument;
            ReviewRecord readReview;
            PublicationSourceTypeRecord readType;
            Assert.True(RepositoryManager.RetrieveRepositoryByKey(repository.Key, out readRepository));
            Assert.Equal(repository, readRepository);
            // Each repository and document is new, so their link lists must hold only this round's
            // link, even with other threads writing at the same time.
            Assert.Equal(new[] { userLink }, RepositoryUserLinkManager.LoadRepositoryUserLinkByRepositoryKey(repository.Key));
            Assert.True(DocumentManager.RetrieveDocumentByKey(document.Key, out readDocument));
            Assert.Equal(document, readDocument);
            Assert.Equal(new[] { link }, DocumentKeywordLinkManager.LoadDocumentKeywordLinkByDocumentKey(document.Key));
            Assert.True(ReviewManager.RetrieveReviewByKey(review.Key, out readReview));
            Assert.Equal(review, readReview);
            Assert.True(PublicationSourceTypeManager.RetrievePublicationSourceTypeByKey(type.Key, out readType));
            Assert.Equal(type, readType);

            // Deletes go child before parent: the review and keyword link before the document and
            // keyword, the document before the author, the user link before the repository, and
            // the repository before the user. The source type stands alone.
            Assert.True(PublicationSourceTypeManager.DeletePublicationSourceType(type));
            Assert.True(ReviewManager.DeleteReview(review));
            Assert.True(DocumentKeywordLinkManager.DeleteDocumentKeywordLink(link));
            Assert.True(KeywordManager.DeleteKeyword(keyword));
            Assert.True(DocumentManager.DeleteDocument(document));
            Assert.True(AuthorManager.DeleteAuthor(author));
            Assert.True(RepositoryUserLinkManager.DeleteRepositoryUserLink(userLink));
            Assert.True(RepositoryManager.DeleteRepository(repository));
            Assert.True(UserManager.DeleteUser(user));
        }
    }
}
