/*
 * Exercises the data-access services end to end: a SQLite-backed store, a MySQL server whose
 * connection settings come from that store's SysConfig table, an unreachable SQL Server, and the
 * SQL text that the SQL Server entity repository builds. Each service is driven through its public
 * calls and checked by reading rows back, so a step passes only if every earlier write landed. The
 * SQLite and MySQL facts change shared tables one step after another, so their steps must keep
 * their order.
 */
using DALVABEX.Model;
using DataAccessService.Model;
using DataAccessService.Repository;
using DataAccessService.Service;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DALVABEX.Tests
{
    public class DataAccessTests : StoreTest
    {
        public class Flag
        {
            public long Id { get; set; }
            public bool IsOn { get; set; }
        }

        [Fact]
        public void SqliteStore_ReadsWritesAndRollsBack()
        {
            var service = new SqliteService();
            // GetList takes only a where clause, and a null clause returns every row; the store
            // must hold at least two SysConfig rows, one of them of type MYSQL.
            Assert.Equal("MYSQL", service.GetList<SysConfig>("type='MYSQL'").Single().Type);
            Assert.True(service.GetList<SysConfig>(null).Count >= 2);

            Assert.True(service.AddItem(new GSUser { UserName = "ann", Psw = "p'1", Name = "Ann", Type = 0 }, "Id"));
            // QueryList, unlike GetList, takes a whole select statement.
            var ann = service.QueryList<GSUser>("select * from GSUser where UserName='ann'").Single();
            Assert.Equal("p'1", ann.Psw);
            // Integer columns come back as long, hence 0L rather than 0.
            Assert.Equal(0L, ann.Type);

            ann.Name = "Anne";
            ann.Type = 1;
            // UpdateItem picks the row by the key column's name and the key's value given as text.
            Assert.True(service.UpdateItem(ann, "Id", ann.Id.ToString()));
            ann = service.GetList<GSUser>("UserName='ann'").Single();
            Assert.Equal("Anne", ann.Name);
            Assert.Equal(1L, ann.Type);

            Assert.True(service.ExcuteSql(service.GetConn(), "update GSUser set Psw='x' where UserName='ann'"));
            Assert.Equal("x", service.GetList<GSUser>("UserName='ann'").Single().Psw);
            Assert.False(service.ExcuteSql(service.GetConn(), "update NoSuchTable set a=1"));

            // DeleteItem takes a table name rather than an entity.
            Assert.True(service.DeleteItem("GSUser", "Id", ann.Id.ToString()));
            Assert.Empty(service.GetList<GSUser>("UserName='ann'"));

            using (var conn = service.GetConn())
            {
                var tran = conn.BeginTransaction();
                Assert.True(service.AddItem(conn, tran, new GSUser { UserName = "bob", Name = "Bob" }, "Id"));
                Assert.True(service.ExcuteSql(conn, tran, "update GSUser set Psw='y' where UserName='bob'"));
                tran.Rollback();
            }
            Assert.Empty(service.GetList<GSUser>("UserName='bob'"));

            // Each committed step is read back afterwards through a fresh connection, which shows
            // the commit reached the database.
            using (var conn = service.GetConn())
            {
                var tran = conn.BeginTransaction();
                service.AddItem(conn, tran, new GSUser { UserName = "cid", Name = "Cid" }, "Id");
                tran.Commit();
            }
            var cid = service.GetList<GSUser>("UserName='cid'").Single();
            using (var conn = service.GetConn())
            {
                var tran = conn.BeginTransaction();
                cid.Name = "Cidney";
                Assert.True(service.UpdateItem(conn, tran, cid, "Id", cid.Id.ToString()));
                tran.Commit();
            }
            Assert.Equal("Cidney", service.GetList<GSUser>("UserName='cid'").Single().Name);
            using (var conn = service.GetConn())
            {
                var tran = conn.BeginTransaction();
                Assert.True(service.DeleteItem(conn, tran, "GSUser", "Id", cid.Id.ToString()));
                tran.Commit();
            }
            Assert.Empty(service.GetList<GSUser>("UserName='cid'"));

            // a key that is text, with a quote in it, is taken as a value
            Assert.True(service.AddItem(new GSUser { UserName = "o'neil", Name = "O" }, "Id"));
            // Here the where clause is raw SQL, so the quote is doubled by hand, unlike the key
            // values passed to UpdateItem and DeleteItem.
            var oneil = service.GetList<GSUser>("UserName='o''neil'").Single();
            oneil.Name = "Oona";
            Assert.True(service.UpdateItem(oneil, "UserName", "o'neil"));
            Assert.Equal("Oona", service.GetList<GSUser>("UserName='o''neil'").Single().Name);
            using (var conn = service.GetConn())
            {
                var tran = conn.BeginTransaction();
                Assert.True(service.DeleteItem(conn, tran, "GSUser", "UserName", "o'neil"));
                tran.Commit();
            }
            Assert.Empty(service.GetList<GSUser>("UserName='o''neil'"));

            // a boolean column gives a true property
            Assert.True(service.ExcuteSql(service.GetConn(), "create table Flag (Id INTEGER, IsOn BOOLEAN); insert into Flag values (1, 1)"));
            Assert.True(service.QueryList<Flag>("select * from Flag").Single().IsOn);
        }

        [Fact]
        public void MySql_ConnectsFromStoreAndRunsEachOperation()
        {
            // The table is dropped and rebuilt first so the fact starts from a known, empty state.
            var service = new MySqlService();
            Assert.True(service.ExcuteSQL("drop table if exists GSUser"));
            Assert.True(service.ExcuteSQL("create table GSUser (Id bigint auto_increment primary key, UserName varchar(50), Psw varchar(50), Name varchar(50), Type bigint)"));

            Assert.True(service.Add(new GSUser { UserName = "ann", Name = "Ann", Type = 0 }, "Id"));
            Assert.True(service.AddItems(new[] {
                new GSUser { UserName = "bob", Name = "Bob", Type = 1 },
                new GSUser { UserName = "cid", Name = "Cid", Type = 1 } }.ToList(), "Id"));
            Assert.False(service.AddItems(new[] {
                new GSUser { UserName = "dan", Name = "Dan" },
                new GSUser { UserName = "eve", Name = new string('x', 60) } }.ToList(), "Id"));

            // For MySqlService, GetList takes a whole select, not a where clause.
            var all = service.GetList<GSUser>("select * from GSUser order by Id");
            Assert.Equal(new[] { "ann", "bob", "cid" }, all.Select(u => u.UserName));

            var bob = service.GetItem<GSUser>("select * from GSUser where UserName='bob'");
            bob.Name = "Robert";
            Assert.True(service.Update(bob, "Id", bob.Id.ToString()));
            Assert.Equal("Robert", service.GetItem<GSUser>("select * from GSUser where Id=" + bob.Id).Name);
            // GetItem gives null when no row matches.
            Assert.Null(service.GetItem<GSUser>("select * from GSUser where UserName='nobody'"));

            var ds = service.QuerySQL("select count(*) from GSUser where Type=1");
            // QuerySQL returns a DataSet; only bob and cid have Type 1, so the count is 2.
            Assert.Equal(2L, System.Convert.ToInt64(ds.Tables[0].Rows[0][0]));
            Assert.False(service.ExcuteSQL("insert into NoSuchTable values (1)"));

            // The text key "bob" works as the key value for an update.
            Assert.True(service.Update(bob, "UserName", "bob"));
            // an insert leaves no connection open behind it
            System.Func<long> connected = () => System.Convert.ToInt64(service.QuerySQL("show status like 'Threads_connected'").Tables[0].Rows[0][1]);
            // Threads_connected is read before and after five inserts; a rise of less than two
            // means each Add closes its connection.
            long before = connected();
            for (int i = 0; i < 5; i++) Assert.True(service.Add(new GSUser { UserName = "fay" + i }, "Id"));
            Assert.True(connected() - before < 2);

            // a server that refuses the account fails each statement
            new SqliteService().ExcuteSql(new SqliteService().GetConn(), "update SysConfig set Psw='wrong' where Type='MYSQL'");
            Assert.False(service.ExcuteSQL("select 1"));
            Assert.False(service.Add(new GSUser { UserName = "gus" }, "Id"));
            Assert.False(service.Update(bob, "Id", bob.Id.ToString()));
            Assert.False(service.AddItems(new[] { new GSUser { UserName = "hal" } }.ToList(), "Id"));
        }

        [Fact]
        public void MsSql_UnreachableServerGivesNoConnection()
        {
            // No SQL Server is reachable here, so GetConn gives null and each call reports failure
            // as null or false instead of throwing.
            var service = new MsSqlService();
            Assert.Null(service.GetConn());
            Assert.Null(service.QuerySQL("select 1"));
            Assert.Null(service.QueryList<SysConfig>("select 1"));
            Assert.False(service.ExcuteSql("select 1"));
            Assert.False(service.AddItem(new GSUser(), "Id"));
            Assert.False(service.AddItems(new List<GSUser> { new GSUser() }, "Id"));
            Assert.False(service.UpdateItem(new GSUser(), "Id", "1"));
            var repository = new MsSQLExcuteRepository();
            // The repository itself also returns null when it is handed no connection and no
            // transaction.
            Assert.Null(repository.ExcuteQuerySQL(null, null, "select 1"));
            Assert.Null(repository.ExcuteQuerySQL<SysConfig>(null, null, "select 1"));
        }

        [Fact]
        public void MsSqlStatements_NameOnlyTheTablesColumnsAndBindTheKey()
        {
            var entity = new MsSQLEntityRepository();
            var columns = new List<string> { "UserName", "Name" };
            var user = new GSUser { Id = 7, UserName = "ann", Psw = "p", Name = "Ann" };
            // Only the listed columns appear, so Id and Psw are left out; values are written
            // inline as quoted text, with a space before the closing parenthesis.
            Assert.Equal("insert into GSUser (UserName,Name ) values ('ann','Ann')", entity.GetInsertSql(user, "Id", columns));
            // The update writes the columns inline but binds the key as the @id parameter instead
            // of writing "7" into the text.
            Assert.Equal("UPDATE GSUser set UserName='ann',Name='Ann' where Id=@id", entity.GetUpdateSql(user, "Id", "7", columns));
        }
    }
}
