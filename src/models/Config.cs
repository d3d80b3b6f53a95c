/*
 * Stores string settings as key/value rows in a SQLite config table, and the constants name the
 * keys callers use. SetValue checks for an existing row before choosing insert or update. GetValue
 * returns null for a missing key, and Delete issues a delete only when a row is found.
 */
using System;
using System.Data;
using System.Windows.Forms;
namespace WelneRix.models
{
	class Config
	{
		public const string CLARITY_KEY = "clarity";

		public const string WEB_VERSION_KEY = "web_version";

		public const int WEB_VERSION_DEFAULT = 37;

		public const string UPGRADE_DB_VERSION_KEY = "upgrade_db_version";

		public const string DOWNLOAD_FOLDER_ROOT_PATH_KEY = "download_folder_root_path";

		public const string AD_CONFIGURATION_KEY = "ad_configuration_key";

		public const string AD_LAST_PLAY_TIME_KEY = "ad_last_play_time_key";

		public const string MAIN_FORM_MENU_KEY = "main_form_menu_key";

		private static string Escape(string text)
		{
			// Doubles single quotes so that a value like it's stays a single quoted SQL literal,
			// and null passes through unchanged.
			return text == null ? null : text.Replace("'", "''");
		}
		public static void SetValue(string key, string value)
		{
			string sql = string.Format("select * from config where key='{0}'", Escape(key));
			Sqlite.ExecuteBySql(sql);
			DataRow row = Sqlite.FindBySql(sql);
			// When no row exists yet the value is inserted, otherwise it is updated, so a key
			// keeps a single row as long as writes go through here.
			if (row == null)
			{
				sql = string.Format("insert into config (key,value) values ('{0}','{1}')", Escape(key), Escape(value));
			}
			else
			{
				sql = string.Format("update config set value='{0}' where key='{1}'", Escape(value), Escape(key));
			}
			Sqlite.ExecuteBySql(sql);
		}
		public static string GetValue(string key)
		{
			string sql = string.Format("select * from config where key='{0}'", Escape(key));
			DataRow row = Sqlite.FindBySql(sql);
			if (row != null)
			{
				return Convert.ToString(row["value"]);
			}
			return null;
		}
		public static void Delete(string key)
		{
			string sql = string.Format("select * from config where key='{0}'", Escape(key));
			DataRow row = Sqlite.FindBySql(sql);
			if (row != null)
			{
				sql = string.Format("delete from config where key='{0}'", Escape(key));
				Sqlite.ExecuteBySql(sql);
			}
		}
	}
}
