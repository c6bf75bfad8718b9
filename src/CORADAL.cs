/*
 * Gives the app one local SQLite database, used only as temporary storage. The first read of Conn
 * opens the file in the device documents folder and discards it if its stored schema version
 * differs from DBVERSION. It then creates each model table and stamps the version. The typed
 * properties at the end hand out a new helper object on every read and hold no state of their own.
 */
using System.IO;
using Xamarin.Forms;
using SQLite;
using DRARERIA.DataModels;
using DRARERIA.DataModels.Models;

namespace DRARERIA
{
    public class CORADAL : ICORADBContext
    {
        public object dbLock = new object();

        /// <summary>
        /// Compared with SQLite's user_version. A brand-new file reports 0, which differs from 2,
        /// so a first run deletes and recreates the empty file before the tables are made.
        /// </summary>
        const int DBVERSION = 2;
        const string sqliteFilename = "DRARERIADb.db3";

        SQLiteConnection _conn = null;

        public SQLiteConnection Conn
        {
            get
            {
                if (_conn == null)
                {
                    // setup the database
                    _conn = GetDBConnection();

                    // IF YOU CHANGE TABLES, THEN YOU MUST INCREMENT THE VERSION BELOW
                    // so the database is destroyed/created again due to the changes.
                    // DATABASE IS TEMPORARY STORAGE ONLY
                    CreateTables(_conn);
                }

                return _conn;
            }
        }

        SQLiteConnection GetDBConnection()
        {
            // Resolves through the platform IDevice, so an IDevice implementation must be
            // available to the dependency service before Conn is first read.
            string documentsPath = DRARERIA.Device.GetDocumentsPath(); // Documents folder

            string path = Path.Combine(documentsPath, sqliteFilename);
            SQLiteConnection conn = new SQLiteConnection(path);

            int version = conn.ExecuteScalar<int>("PRAGMA user_version;");
            if (DBVERSION != version)
            {
                // destroy the way it was
                conn.Close();
                // Closing first releases the file before it is deleted. Reopening at the same path
                // then yields an empty database whose user_version is back to 0.
                DRARERIA.Device.DeleteFile(path);
                // setup again
                conn = new SQLiteConnection(path);
            }

            return conn;
        }

        /// <summary>
        /// The version is written only after every CreateTable call returns, so if one throws, the
        /// next open sees a mismatch and rebuilds the file.
        /// </summary>
        void CreateTables(SQLiteConnection conn)
        {
            conn.CreateTable<Hymn>();
            conn.CreateTable<Schedule>();
            conn.CreateTable<Map>();
            conn.CreateTable<CallButtonSetting>();
            conn.CreateTable<EmailButtonSetting>();
            conn.CreateTable<SurveyButtonSetting>();
            conn.CreateTable<ButtonSetting>();

            // Mark the DB meta field with the version
            conn.Execute("PRAGMA user_version=" + DBVERSION.ToString() + ";");
        }

        public DataModels.ModelMethods.HymnMethods Hymns
        {
            get { return new DataModels.ModelMethods.HymnMethods(); }
        }

        public DataModels.ModelMethods.ScheduleMethods Schedules
        {
            get { return new DataModels.ModelMethods.ScheduleMethods(); }
        }

        public DataModels.ModelMethods.MapMethods Maps
        {
            get { return new DataModels.ModelMethods.MapMethods(); }
        }

        public DataModels.ModelMethods.CallButtonSettingMethods CallButtonSettings
        {
            get { return new DataModels.ModelMethods.CallButtonSettingMethods(); }
        }

        public DataModels.ModelMethods.EmailButtonSettingMethods EmailButtonSettings
        {
            get { return new DataModels.ModelMethods.EmailButtonSettingMethods(); }
        }

        public DataModels.ModelMethods.SurveyButtonSettingMethods SurveyButtonSettings
        {
            get { return new DataModels.ModelMethods.SurveyButtonSettingMethods(); }
        }

        public DataModels.ModelMethods.ButtonSettingMethods ButtonSettings
        {
            get { return new DataModels.ModelMethods.ButtonSettingMethods(); }
        }
    }
}
