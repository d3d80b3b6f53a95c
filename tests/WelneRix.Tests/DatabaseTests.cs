/*
 * Checks the database that Sqlite.init sets up. The tests cover the tables a fresh folder gets and
 * the upgrade of version 1 and 2 files to version 3 with their config kept. They also cover quotes
 * in Config keys and values, and whether a failed query leaves the database working.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using WelneRix.models;
using Xunit;

namespace WelneRix.Tests
{
    public class DatabaseTests : Fixture
    {
        [Fact]
        public void InitOnAFreshFolderBuildsEveryTable()
        {
            // sqlite_sequence is dropped from the list since SQLite makes it for autoincrement
            // tables.
            string[] tables = Sqlite.FindAllBySql("select name from sqlite_master where type='table'").Cast<DataRow>()
                .Select(row => Convert.ToString(row["name"])).ToArray();
            Assert.Equal(new[] { "config", "favorites", "search_histories", "watch_histories", "watched_episodes" }, tables.Where(t => t != "sqlite_sequence").OrderBy(t => t));
            // Selecting updated_at checks that the column exists.
            Assert.NotNull(Sqlite.FindAllBySql("select updated_at from watch_histories"));
            Assert.Equal("3", Config.GetValue("upgrade_db_version"));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void AnOlderDatabaseIsBroughtToVersionThreeWithItsConfigKept(int version)
        {
            // Pointing XDG_CONFIG_HOME at a separate folder makes init open the hand-built
            // fenverel.db there.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "old"));
            Directory.CreateDirectory(Path.Combine(Root, "old", "fenverel"));
            using (SQLiteConnection db = new SQLiteConnection("Data Source=" + Path.Combine(Root, "old", "fenverel", "fenverel.db")))
            {
                db.Open();
                // Version 2 already has updated_at; version 1 lacks it, so its upgrade must add
                // the column.
                string added = version == 2 ? ", updated_at integer not null default 0" : "";
                foreach (string sql in new[] {
                    "create table watch_histories (id integer primary key autoincrement, video_id integer, episode_id integer, image varchar(255), title varchar(255), subtitle varchar(255), offset integer, video_type integer not null default 0, type varchar(255), source_type varchar(255)" + added + ")",
                    "create table config (key varchar(255) primary key, value varchar(255))",
                    "insert into config (key,value) values ('upgrade_db_version','" + version + "')",
                    "insert into config (key,value) values ('clarity','1')" })
                {
                    new SQLiteCommand(sql, db).ExecuteNonQuery();
                }
            }

            Sqlite.init();

            Assert.Equal("3", Config.GetValue("upgrade_db_version"));
            Assert.Equal("1", Config.GetValue("clarity"));
            Assert.NotNull(Sqlite.FindAllBySql("select updated_at from watch_histories"));
            // table_info gives the declared type, so the old varchar(255) value column must have
            // become text.
            Assert.Equal("text", Convert.ToString(Sqlite.FindAllBySql("pragma table_info(config)").Cast<DataRow>().First(row => Convert.ToString(row["name"]) == "value")["type"]).ToLowerInvariant());
        }

        [Fact]
        public void ConfigSetsUpdatesReadsAndDeletesAValueHoldingAQuote()
        {
            // Single quotes in both key and value check that the SQL survives them through set,
            // update and delete.
            Config.SetValue("it's", "first 'quoted' value");
            Assert.Equal("first 'quoted' value", Config.GetValue("it's"));
            Config.SetValue("it's", "second");
            Assert.Equal("second", Config.GetValue("it's"));
            Config.Delete("it's");
            Assert.Null(Config.GetValue("it's"));
        }

        [Fact]
        public void AQueryThatFailsLeavesTheDatabaseUsable()
        {
            // Both query helpers throw on a missing table, and later writes and reads still work.
            Assert.ThrowsAny<Exception>(() => Sqlite.FindBySql("select * from missing"));
            Assert.ThrowsAny<Exception>(() => Sqlite.FindAllBySql("select * from missing"));
            Config.SetValue("clarity", "1");
            Assert.Equal("1", Config.GetValue("clarity"));
        }
    }
}
