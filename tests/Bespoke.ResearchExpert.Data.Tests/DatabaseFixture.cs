/*
 * Opens the ResearchExpert database once for the tests that run against it (the MariaDB that
 * .ci/run starts, with sql/ResearchExpert.sql loaded). The managers are static and share the
 * Database's provider, so these tests run in one collection, one at a time.
 */
using System;
using Bespoke.ResearchExpert.Data;
using Xunit;

namespace Bespoke.ResearchExpert.Data.Tests
{
    public sealed class DatabaseFixture : IDisposable
    {
        public static readonly string ConnectionString = @"Data Source=localhost\SQLEXPRESS;Initial Catalog=ResearchExpert;Integrated Security=True";

        public Database Database { get; private set; }

        public DatabaseFixture()
        {
            Database = new Database();
            Database.Init(true);
        }

        public void Dispose()
        {
            Database.Dispose();
        }

        /// <summary>
        /// A name no earlier run has used, as unique columns need.
        /// </summary>
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        public static UserRecord AddUser()
        {
            UserRecord user = new UserRecord(0, Unique("user"), "secret", false, "Test User", "test@example.org", null);
            UserManager.AddUser(user);
            return user;
        }

        public static RepositoryRecord AddRepository(UserRecord user)
        {
            RepositoryRecord repository = new RepositoryRecord(0, user.Key, DateTime.MinValue, Unique("repo"), "Test papers");
            RepositoryManager.AddRepository(repository);
            return repository;
        }

        public DocumentRecord AddDocument(RepositoryRecord repository)
        {
            DocumentRecord document = new DocumentRecord(0, Database.DocumentTypes[DocumentType.AdobeAcrobat].Key, repository.Key, "A Paper",
                Database.UnknownAuthor.Key, Database.UnknownPublicationSource.Key, new DateTime(2008, 5, 17, 10, 30, 0), "About things.",
                "paper.pdf", new byte[] { 37, 80, 68, 70, 0, 255 });
            DocumentManager.AddDocument(document);
            return document;
        }
    }

    [CollectionDefinition("Database")]
    public sealed class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
