/*
 * SqlDataProvider on its own connection (not persistent: each call opens and ResetQuery closes
 * it): NULL parameters, column values converted to the type asked for, the return value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bespoke.Common.Data;
using Bespoke.ResearchExpert.Data;
using Xunit;

namespace Bespoke.ResearchExpert.Data.Tests
{
    [Collection("Database")]
    public class SqlDataProviderTests
    {
        public SqlDataProviderTests(DatabaseFixture fixture)
        {
        }

        [Fact]
        public void ReadValueConvertsTinyIntAndNull()
        {
            SqlDataProvider provider = new SqlDataProvider(DatabaseFixture.ConnectionString);
            provider.CommandText = "AddUser";
            provider.AddParameter("@Username", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.UsernameSize, DatabaseFixture.Unique("user"));
            provider.AddParameter("@Password", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.PasswordSize, null);
            provider.AddParameter("@IsSiteAdministrator", SqlDbType.TinyInt, ParameterDirection.Input, (byte)1);
            provider.AddParameter("@FullName", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.FullNameSize, "Test User");
            provider.AddParameter("@EmailAddress", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.EmailAddressSize, null);
            provider.AddParameter("@Url", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.UrlSize, null);
            SqlParameter key = provider.AddReturnValueParameter();
            provider.ExecuteNonQuery();
            provider.ResetQuery();

            provider.CommandText = "RetrieveUserByKey";
            provider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, key.Value);
            SqlParameter found = provider.AddReturnValueParameter();
            provider.ExecuteQuery();
            Assert.True(provider.DataReader.Read());
            Assert.Equal(1, provider.ReadValue<int>("IsSiteAdministrator"));
            Assert.True(provider.ReadValue<bool>("IsSiteAdministrator"));
            Assert.Equal("1", provider.ReadValue<string>("IsSiteAdministrator"));
            Assert.Null(provider.ReadValue<string>("Password"));
            Assert.Equal(0, provider.ReadValue<int>("Url"));
            Assert.Equal((int)key.Value, provider.ReadValue<int>("Key"));
            provider.EndQuery();
            Assert.Equal(1, found.Value);
            provider.ResetQuery();

            UserRecord user;
            Assert.True(UserManager.RetrieveUserByKey((int)key.Value, out user));
            Assert.True(UserManager.DeleteUser(user));
        }
    }
}
