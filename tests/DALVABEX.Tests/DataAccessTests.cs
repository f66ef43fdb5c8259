using DALVABEX.Model;
using DataAccessService.Model;
using DataAccessService.Service;
using System.Linq;
using Xunit;

namespace DALVABEX.Tests
{
    public class DataAccessTests : StoreTest
    {
        [Fact]
        public void SqliteStore_ReadsWritesAndRollsBack()
        {
            var service = new SqliteService();
            // The argument is a where-clause fragment; null gives every row.
            Assert.Equal("MYSQL", service.GetList<SysConfig>("type='MYSQL'").Single().Type);
            Assert.True(service.GetList<SysConfig>(null).Count >= 2);

            // The quote in the password checks that values with quotes are stored intact.
            Assert.True(service.AddItem(new GSUser { UserName = "ann", Psw = "p'1", Name = "Ann", Type = 0 }, "Id"));
            var ann = service.QueryList<GSUser>("select * from GSUser where UserName='ann'").Single();
            Assert.Equal("p'1", ann.Psw);
            // SQLite integers read back as long.
            Assert.Equal(0L, ann.Type);

            ann.Name = "Anne";
            ann.Type = 1;
            Assert.True(service.UpdateItem(ann, "Id", ann.Id.ToString()));
            ann = service.GetList<GSUser>("UserName='ann'").Single();
            Assert.Equal("Anne", ann.Name);
            Assert.Equal(1L, ann.Type);

            Assert.True(service.ExcuteSql(service.GetConn(), "update GSUser set Psw='x' where UserName='ann'"));
            Assert.Equal("x", service.GetList<GSUser>("UserName='ann'").Single().Psw);
            // A failing statement gives false rather than throwing.
            Assert.False(service.ExcuteSql(service.GetConn(), "update NoSuchTable set a=1"));

            Assert.True(service.DeleteItem("GSUser", "Id", ann.Id.ToString()));
            Assert.Empty(service.GetList<GSUser>("UserName='ann'"));

            // The overloads taking a connection and transaction leave commit or rollback to the
            // caller. The rollback here undoes both the insert and the update.
            using (var conn = service.GetConn())
            {
                var tran = conn.BeginTransaction();
                Assert.True(service.AddItem(conn, tran, new GSUser { UserName = "bob", Name = "Bob" }, "Id"));
                Assert.True(service.ExcuteSql(conn, tran, "update GSUser set Psw='y' where UserName='bob'"));
                tran.Rollback();
            }
            Assert.Empty(service.GetList<GSUser>("UserName='bob'"));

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
        }

        [Fact]
        public void MySql_ConnectsFromStoreAndRunsEachOperation()
        {
            var service = new MySqlService();
            // Dropping and recreating the table gives every run an empty table with ids from 1.
            Assert.True(service.ExcuteSQL("drop table if exists GSUser"));
            Assert.True(service.ExcuteSQL("create table GSUser (Id bigint auto_increment primary key, UserName varchar(50), Psw varchar(50), Name varchar(50), Type bigint)"));

            Assert.True(service.Add(new GSUser { UserName = "ann", Name = "Ann", Type = 0 }, "Id"));
            Assert.True(service.AddItems(new[] {
                new GSUser { UserName = "bob", Name = "Bob", Type = 1 },
                new GSUser { UserName = "cid", Name = "Cid", Type = 1 } }.ToList(), "Id"));
            // The 60-character name exceeds varchar(50). The whole batch is rejected, and "dan" is
            // absent from the list read below.
            Assert.False(service.AddItems(new[] {
                new GSUser { UserName = "dan", Name = "Dan" },
                new GSUser { UserName = "eve", Name = new string('x', 60) } }.ToList(), "Id"));

            var all = service.GetList<GSUser>("select * from GSUser order by Id");
            Assert.Equal(new[] { "ann", "bob", "cid" }, all.Select(u => u.UserName));

            var bob = service.GetItem<GSUser>("select * from GSUser where UserName='bob'");
            bob.Name = "Robert";
            Assert.True(service.Update(bob, "Id", bob.Id.ToString()));
            Assert.Equal("Robert", service.GetItem<GSUser>("select * from GSUser where Id=" + bob.Id).Name);
            // No matching row gives null, not an exception.
            Assert.Null(service.GetItem<GSUser>("select * from GSUser where UserName='nobody'"));

            var ds = service.QuerySQL("select count(*) from GSUser where Type=1");
            // count(*) comes back as a 64-bit value, hence the conversion before comparing with
            // 2L.
            Assert.Equal(2L, System.Convert.ToInt64(ds.Tables[0].Rows[0][0]));
            Assert.False(service.ExcuteSQL("insert into NoSuchTable values (1)"));
        }

        [Fact]
        public void MsSql_UnreachableServerGivesNoConnection()
        {
            // An unreachable server gives a null connection instead of an exception.
            Assert.Null(new MsSqlService().GetConn());
        }
    }
}
