/*
 * Opens the application's SQLite database file under the application data folder, brings its
 * schema up to the current version, and offers static helpers that run SQL through one shared
 * connection. init must run first because it creates that connection. Every other method locks on
 * the connection, opens it, runs its statement and closes it again, so calls from different
 * threads take turns. The schema version is kept in the config table through models.Config, and
 * init runs only the upgrade steps above the stored number before writing the new number back.
 */
using System;
using System.Data;
using System.IO;
using System.Data.SQLite;

namespace WelneRix
{
    class Sqlite
    {

        /// <summary>
        /// Shared by every method and created only in init; until then it is null and the lock
        /// statements throw.
        /// </summary>
        private static SQLiteConnection db;

        /// <summary>
        /// Highest upgrade step. A new step needs its own upgrade method, a case in init's switch
        /// and this number raised, or it never runs on databases already at the old number.
        /// </summary>
        public static int MAX_UPGRADE_ID = 3;

        public static void init()
        {
            string database_path = Path.Combine(Util.ApplicationDataPath, "fenverel.db");
            db = new SQLiteConnection("Data Source ="+ database_path);
            // Stays 0 for a new file or a missing stored value, which sends the switch to its
            // default branch so every step runs.
            int database_version = 0;
            if(File.Exists(database_path)){
                string ret = models.Config.GetValue(models.Config.UPGRADE_DB_VERSION_KEY);
                if(ret != null){
                    database_version = Convert.ToInt32(ret);
                }
            }
            if(database_version >= MAX_UPGRADE_ID){
                return;
            }
            // Each case runs the steps after the stored version, in order; for example a stored 1
            // runs upgrade_2 then upgrade_3, and 0 runs all three. The order matters because the
            // later steps change tables that upgrade_1 creates.
            switch(database_version){
                case 1:
                    upgrade_2();
                    upgrade_3();
                    break;
                case 2:
                    upgrade_3();
                    break;
                default:
                    upgrade_1();
                    upgrade_2();
                    upgrade_3();
                    break;
            }
            // Written only after the steps, so a run that throws part way keeps the old number and
            // repeats the steps on the next start.
            models.Config.SetValue(models.Config.UPGRADE_DB_VERSION_KEY, Convert.ToString(MAX_UPGRADE_ID));
        }

        /// <summary>
        /// Each statement uses if not exists, so running this on a database that already has the
        /// tables changes nothing.
        /// </summary>
        public static void upgrade_1()
        {
            lock (db)
            {
                db.Open();

                string sql = null;
                SQLiteCommand cmd = null;

                sql = "create table if not exists favorites (id integer primary key autoincrement, video_id integer, image varchar(255), title varchar(255), type varchar(255), play_count integer, episodes_count integer, avg_score float, duration integer, updated_at integer not null default 0, updated integer not null default 0);";
                cmd = new SQLiteCommand(sql, db);
                cmd.ExecuteNonQuery();

                sql = "create table if not exists watch_histories (id integer primary key autoincrement, video_id integer, episode_id integer, image varchar(255), title varchar(255), subtitle varchar(255), offset integer,video_type integer not null default 0, type varchar(255), source_type varchar(255));";
                cmd = new SQLiteCommand(sql, db);
                cmd.ExecuteNonQuery();

                sql = "create table if not exists search_histories (id integer primary key autoincrement, word varchar(255));";
                cmd = new SQLiteCommand(sql, db);
                cmd.ExecuteNonQuery();

                sql = "create table if not exists watched_episodes (video_id integer, episode_id integer);";
                cmd = new SQLiteCommand(sql, db);
                cmd.ExecuteNonQuery();

                sql = "create index if not exists i_video_id on watched_episodes(video_id, episode_id);";
                cmd = new SQLiteCommand(sql, db);
                cmd.ExecuteNonQuery();

                sql = "create table if not exists config (key varchar(255) primary key, value varchar(255));";
                cmd = new SQLiteCommand(sql, db);
                cmd.ExecuteNonQuery();


                sql = "create index if not exists i_video_id on favorites(video_id);";
                cmd = new SQLiteCommand(sql, db);
                cmd.ExecuteNonQuery();

                sql = "create index if not exists i_updated on favorites(updated);";
                cmd = new SQLiteCommand(sql, db);
                cmd.ExecuteNonQuery();

                sql = "create index if not exists i_video_id on watch_histories(video_id);";
                cmd = new SQLiteCommand(sql, db);
                cmd.ExecuteNonQuery();

                db.Close();
            }
        }

        /// <summary>
        /// The default of 0 gives existing history rows a value; a repeat run fails inside
        /// ExecuteBySql, which discards the error.
        /// </summary>
        public static void upgrade_2(){
            string sql = "alter table watch_histories add column updated_at integer not null default 0";
            ExecuteBySql(sql);
        }
        /// <summary>
        /// Renames config, creates the new table with a text value column, copies every key and
        /// value across and drops the old copy; the copy reads from config_old, so the steps must
        /// keep this order.
        /// </summary>
        public static void upgrade_3(){
            try
            {
                string sql = "alter table config rename to config_old";
                ExecuteBySql(sql);

                sql = "create table if not exists config (key varchar(100) primary key, value text);";
                ExecuteBySql(sql);

                sql = "insert into config (key,value) select key,value from config_old";
                ExecuteBySql(sql);

                sql = "drop table config_old";
                ExecuteBySql(sql);
            }
            catch (System.Data.SQLite.SQLiteException)
            {
            }
        }

        /// <summary>
        /// Opens the shared connection for one statement and closes it afterwards; SQLite errors
        /// are discarded, so the caller cannot tell whether the statement ran.
        /// </summary>
        public static void ExecuteBySql(string sql){
            lock (db)
            {
                db.Open();
                try
                {
                    SQLiteCommand cmd = new SQLiteCommand(sql, db);
                    cmd.ExecuteNonQuery();
                }
                catch (System.Data.SQLite.SQLiteException)
                {
                }
                db.Close();
            }
            
        }

        /// <summary>
        /// Returns the first row of the result, or null when nothing matches; finally closes the
        /// connection even when Fill throws, and the exception still reaches the caller.
        /// </summary>
        public static DataRow FindBySql(string sql)
        {
            lock (db)
            {
                db.Open();
                DataSet ds = new DataSet();
                SQLiteDataAdapter sda = new SQLiteDataAdapter(sql, db);
                try
                {
                    sda.Fill(ds, "FenveRel_Table");
                }
                finally
                {
                    db.Close();
                }
                DataRow row = null;
                if (ds.Tables["FenveRel_Table"].Rows.Count > 0)
                {
                    row = ds.Tables["FenveRel_Table"].Rows[0];
                }
                return row;
            }
        }

        /// <summary>
        /// Like FindBySql, but binds the given parameters and returns all rows; an empty result
        /// gives an empty collection, not null.
        /// </summary>
        public static DataRowCollection FindAllBySql(string sql, params SQLiteParameter[] parameters)
        {
            lock (db)
            {
                db.Open();
                DataSet ds = new DataSet();
                SQLiteDataAdapter sda = new SQLiteDataAdapter(sql, db);
                sda.SelectCommand.Parameters.AddRange(parameters);
                try
                {
                    sda.Fill(ds, "FenveRel_Table");
                }
                finally
                {
                    db.Close();
                }
                return ds.Tables["FenveRel_Table"].Rows;
            }
        }
        
    }
}
