/*
 * Keeps map history in the SQLite file mapinfo.db under APPDATA. A shared table holds image blobs
 * by autoincrement image_id, and each map has its own history table, named from its MapId, whose
 * rows hold a name, an image_id, a device list and a UTC savetime. Instance builds the one object
 * on first access, and its constructor makes the folder and, for a new file, the image table.
 * Every public method opens its own connection and logs any exception through DebugLog, returning
 * false or null. Saving an image writes its new image_id back into map.MapImageId.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Data;
using System.Data.SQLite;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// マップ情報をSQLite保存
    /// </summary>
    public class MapDataManager
    {
        /// <summary>
        /// Database file name, joined to the folder path by FullPath.
        /// </summary>
        private const string FileName = "mapinfo.db";

        /// <summary>
        /// Shared table of image blobs. History rows refer to its rows by image_id, and
        /// RemoveMapInfo clears blobs here instead of deleting rows.
        /// </summary>
        private const string MapImageTable = "MapImageTable";

        /// <summary>
        /// Per-map history table name, with the single quotes kept in the SQL text. Example: a
        /// MapId of 7 gives 'Map_7'.
        /// </summary>
        private const string MapTableFormat = "'Map_{0}'";

        /// <summary>
        /// Created on the first read of Instance and reused by every later read.
        /// </summary>
        private static MapDataManager _instance;

        public static MapDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MapDataManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Cached folder path: APPDATA joined with DataManager.DataDir, filled on the first read of
        /// DirectoryPath.
        /// </summary>
        static string _directoryPath;

        static string DirectoryPath
        {
            get
            {
                if (String.IsNullOrEmpty(_directoryPath))
                {
                    _directoryPath = String.Format("{0}\\{1}", 
                        Environment.GetEnvironmentVariable("APPDATA"),
                        DataManager.DataDir);
                }

                return _directoryPath;
            }
        }

        static string _filePath;

        static string FullPath
        {
            get
            {
                if (String.IsNullOrEmpty(_filePath))
                {
                    // This reads the field _directoryPath directly, so DirectoryPath has to be
                    // read first, as the constructor does. Whatever is built here is cached for
                    // all later calls.
                    _filePath = String.Format("{0}\\{1}", _directoryPath, FileName);
                }

                return _filePath;
            }
        }

        /// <summary>
        /// Built again on each read from the cached FullPath. It sets SQLite version 3, write-ahead
        /// log journaling and foreign key enforcement.
        /// </summary>
        static string SQLiteConnectionString
        {
            get
            {
                return new SQLiteConnectionStringBuilder()
                {
                    DataSource = FullPath,
                    Version = 3,
                    JournalMode = SQLiteJournalModeEnum.Wal,
                    ForeignKeys = true,
                }.ToString();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private MapDataManager()
        {
            // create directory if not exist
            if (!Directory.Exists(DirectoryPath))
            {
                // The folder must exist before the connection below can create the database file
                // inside it.
                Directory.CreateDirectory(DirectoryPath);
            }

            // create file if not exist
            if (!File.Exists(FullPath))
            {
                // Opening a connection to a missing file creates it, and the image table is added
                // at the same time. An existing file is left as it is. Any failure here is
                // swallowed, so later calls report problems through their own catch blocks.
                try
                {
                    using (var conn = new SQLiteConnection(SQLiteConnectionString))
                    {
                        conn.Open();

                        using (var command = new SQLiteCommand(conn))
                        {
                            // With AUTOINCREMENT, image ids only grow and are never reused, which
                            // the methods below rely on when they take the highest id as the
                            // newest image.
                            command.CommandText = String.Format(@"CREATE TABLE IF NOT EXISTS {0} (image_id INTEGER PRIMARY KEY AUTOINCREMENT, image_data BLOB)", MapImageTable);
                            command.ExecuteNonQuery();
                        }

                        conn.Close();
                    }
                }
                catch
                {
                }
            }
          }

        /// <summary>
        /// マップ情報を登録
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public bool AddMapInfo(MapInfo map)
        {
            // MapInfo -> MapRecord
            var record = MapRecord.CreateRecord(map);

            try
            {
                SQLiteCommand command = null;

                // The statements below run without an enclosing transaction, so each one commits
                // on its own. A failure after the blob insert leaves that blob row stored.
                using (var conn = new SQLiteConnection(SQLiteConnectionString))
                {
                    // create
                    string tableName = String.Format(MapTableFormat, record.MapId);

                    conn.Open();

                    using (command = new SQLiteCommand(conn))
                    {
                        // Creates the map's history table on the first save. SQLite fills savetime
                        // with the current UTC time on each insert.
                        string cmdText = String.Format(@"id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, image_id INTEGER NOT NULL, device_list TEXT, savetime TIMESTAMP NOT NULL DEFAULT (DateTime('now'))");
                        command.CommandText = String.Format(@"CREATE TABLE IF NOT EXISTS {0} ({1})", tableName, cmdText);

                        command.ExecuteNonQuery();
                    }

                    // insert datas
                    using (command = new SQLiteCommand(conn))
                    {
                        // insert data to ImageTable
                        byte[] imageBuffer = null;

                        string cmdText = String.Format(@"INSERT INTO {0} (image_data) VALUES (@data)", MapImageTable);
                        command.CommandText = cmdText;

                        // Reads the whole image file at record.MapFilePath into memory. A missing
                        // or unreadable file throws, and the catch turns this into false.
                        using (var fileStream = new FileStream(record.MapFilePath, FileMode.Open, FileAccess.Read))
                        {
                            imageBuffer = new byte[fileStream.Length];
                            fileStream.Read(imageBuffer, 0, Convert.ToInt32(fileStream.Length));
                            fileStream.Close();
                        }
                        command.Parameters.Add(new SQLiteParameter("@data", imageBuffer));

                        command.ExecuteNonQuery();
                    }

                    // get image id
                    using (command = new SQLiteCommand(conn))
                    {
                        // The highest image_id is taken as the blob inserted just above, since
                        // autoincrement ids only grow.
                        string cmdText = String.Format(@"SELECT image_id FROM {0} ORDER BY image_id DESC LIMIT 1", MapImageTable);
                        command.CommandText = cmdText;

                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                record.MapImageId = reader.GetInt64(0);
                            }
                            else
                            {
                                // Returning here leaves the using blocks, which dispose the reader
                                // and the connection.
                                return false;
                            }
                            reader.Close();
                        }

                        // Writes the new id back so that the caller's MapInfo points at the stored
                        // image.
                        map.MapImageId = record.MapImageId;
                    }

                    // insert data
                    using (command = new SQLiteCommand(conn))
                    {
                        // The first history row for this map links its name and device list to the
                        // stored image.
                        string cmdText = String.Format(@"INSERT INTO {0} (name, image_id, device_list) VALUES (@name, @imageid, @devices)", tableName);
                        command.CommandText = cmdText;
                        command.Parameters.Add(new SQLiteParameter("@name", record.MapName));
                        command.Parameters.Add(new SQLiteParameter("@imageid", record.MapImageId));
                        command.Parameters.Add(new SQLiteParameter("@devices", record.DevicesString));

                        command.ExecuteNonQuery();
                    }

                    conn.Close();
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing image file or an SQL error, is logged and
                // reported as false.
                DebugLog.Output("{0} Error : {1}", MethodBase.GetCurrentMethod().Name, e.Message);
                DebugLog.Output(e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// マップイメージ情報を更新
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public bool UpdateMapImage(MapInfo map)
        {
            // MapInfo -> MapRecord
            var record = MapRecord.CreateRecord(map);

            try
            {
                SQLiteCommand command = null;

                // Follows the same steps as AddMapInfo except for CREATE TABLE, so the map's
                // history table must already exist. Without it, the final insert throws after the
                // blob is stored, and the method returns false.
                using (var conn = new SQLiteConnection(SQLiteConnectionString))
                {
                    string tableName = String.Format(MapTableFormat, record.MapId);

                    conn.Open();

                    // insert datas
                    using (command = new SQLiteCommand(conn))
                    {
                        // insert data to ImageTable
                        byte[] imageBuffer = null;

                        string cmdText = String.Format(@"INSERT INTO {0} (image_data) VALUES (@data)", MapImageTable);
                        command.CommandText = cmdText;

                        using (var fileStream = new FileStream(record.MapFilePath, FileMode.Open, FileAccess.Read))
                        {
                            imageBuffer = new byte[fileStream.Length];
                            fileStream.Read(imageBuffer, 0, Convert.ToInt32(fileStream.Length));
                            fileStream.Close();
                        }
                        command.Parameters.Add(new SQLiteParameter("@data", imageBuffer));

                        command.ExecuteNonQuery();
                    }

                    // get image id
                    using (command = new SQLiteCommand(conn))
                    {
                        string cmdText = String.Format(@"SELECT image_id FROM {0} ORDER BY image_id DESC LIMIT 1", MapImageTable);
                        command.CommandText = cmdText;

                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                record.MapImageId = reader.GetInt64(0);
                            }
                            else
                            {
                                return false;
                            }
                            reader.Close();
                        }

                        // The caller's map now refers to the new image. The history row added
                        // below records it, so later reads of the latest row return this image.
                        map.MapImageId = record.MapImageId;
                    }

                    // insert data
                    using (command = new SQLiteCommand(conn))
                    {
                        // Adds a history row even when name and devices are unchanged, because the
                        // image id is new.
                        string cmdText = String.Format(@"INSERT INTO {0} (name, image_id, device_list) VALUES (@name, @imageid, @devices)", tableName);
                        command.CommandText = cmdText;
                        command.Parameters.Add(new SQLiteParameter("@name", record.MapName));
                        command.Parameters.Add(new SQLiteParameter("@imageid", record.MapImageId));
                        command.Parameters.Add(new SQLiteParameter("@devices", record.DevicesString));

                        command.ExecuteNonQuery();
                    }

                    conn.Close();
                }
            }
            catch (Exception e)
            {
                DebugLog.Output("{0} Error : {1}", MethodBase.GetCurrentMethod().Name, e.Message);
                DebugLog.Output(e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// マップイメージのIDを読む
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public bool LoadMapImageId(MapInfo map)
        {
            // MapInfo -> MapRecord
            var record = MapRecord.CreateRecord(map);

            // A missing history table makes the query throw, and the catch returns false, the same
            // result as a table with no rows.
            try
            {
                SQLiteCommand command = null;

                using (var conn = new SQLiteConnection(SQLiteConnectionString))
                {
                    // read
                    string tableName = String.Format(MapTableFormat, record.MapId);

                    conn.Open();

                    using (command = new SQLiteCommand(conn))
                    {
                        // This is the image id of the most recent history row; rows saved within
                        // the same second are told apart by id. It returns false when the map has
                        // no history yet.
                        string cmdText = String.Format(@"SELECT image_id FROM {0} ORDER BY savetime DESC, id DESC LIMIT 1", tableName);
                        command.CommandText = cmdText;

                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                record.MapImageId = reader.GetInt64(0);

                                reader.Close();
                            }
                            else
                            {
                                return false;
                            }
                        }

                        // Only the image id is copied into map; its name and device list are left
                        // as they were.
                        map.MapImageId = record.MapImageId;
                    }

                    conn.Close();
                }
            }
            catch (Exception e)
            {
                DebugLog.Output("{0} Error : {1}", MethodBase.GetCurrentMethod().Name, e.Message);
                DebugLog.Output(e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// マップ情報を更新
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public bool UpdateMapInfo(MapInfo map)
        {
            // MapInfo -> MapRecord
            var record = MapRecord.CreateRecord(map);

            try
            {
                SQLiteCommand command = null;

                using (var conn = new SQLiteConnection(SQLiteConnectionString))
                {
                    // read
                    string tableName = String.Format(MapTableFormat, record.MapId);

                    conn.Open();

                    string latestDevices = null;

                    // -1 means no row was read. Stored image ids start at 1 under AUTOINCREMENT,
                    // so a real id never equals it.
                    long latestImageId = -1;

                    string latestName = null;

                    using (command = new SQLiteCommand(conn))
                    {
                        string cmdText = String.Format(@"SELECT name, image_id, device_list FROM {0} ORDER BY savetime DESC, id DESC LIMIT 1", tableName);
                        command.CommandText = cmdText;

                        using (var reader = command.ExecuteReader())
                        {
                            // If there is no row, latestName and latestDevices stay null, which forces the
                            // insert below.
                            if(reader.Read()){
                                latestName = reader.GetString(0);
                                latestImageId = reader.GetInt64(1);
                                latestDevices = reader.GetString(2);
                            }

                            reader.Close();
                        }
                    }

                    // same check
                    String devString = record.DevicesString;
                    // A row is inserted when there is no previous row, or when the name, image id
                    // or device list differs from the latest row. String.Compare is case-sensitive
                    // and culture-aware. Example: if the latest row has image id 5 and the map now
                    // holds 6, a row is added even though the name and devices match. Identical
                    // values add nothing, and both branches return true.
                    if (latestDevices == null
                        || String.Compare(latestDevices, devString) != 0
                        || latestImageId != record.MapImageId
                        || latestName == null
                        || String.Compare(latestName, record.MapName) != 0)
                    {
                        // update
                        using (command = new SQLiteCommand(conn))
                        {
                            // Appending a row instead of updating one keeps the earlier state
                            // available to GetHistories and GetMapInfo.
                            string cmdText = String.Format(@"INSERT INTO {0} (name, image_id, device_list) VALUES (@name, @imageid, @devices)", tableName);
                            command.CommandText = cmdText;
                            command.Parameters.Add(new SQLiteParameter("@name", record.MapName));
                            command.Parameters.Add(new SQLiteParameter("@imageid", record.MapImageId));
                            command.Parameters.Add(new SQLiteParameter("@devices", devString));

                            command.ExecuteNonQuery();
                        }
                        System.Console.WriteLine("UpdateMapInfo Complete!!");
                    }
                    else
                    {
                        System.Console.WriteLine("Abort UpdateMapInfo because same data");
                    }

                    conn.Close();
                }
            }
            catch (Exception e)
            {
                DebugLog.Output("{0} Error : {1}", MethodBase.GetCurrentMethod().Name, e.Message);
                DebugLog.Output(e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// マップ情報を削除
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public bool RemoveMapInfo(MapInfo map)
        {
            // MapInfo -> MapRecord
            var record = MapRecord.CreateRecord(map);

            try
            {
                SQLiteCommand command = null;

                using (var conn = new SQLiteConnection(SQLiteConnectionString))
                {
                    // The table name comes from map's MapId, so only that map's history and images
                    // are affected.
                    string tableName = String.Format(MapTableFormat, record.MapId);

                    conn.Open();

                    // BLOBを空に
                    using (command = new SQLiteCommand(conn))
                    {
                        // Clears, rather than deletes, the blob of every image this map's history
                        // refers to, so those image_id rows remain. This must run before the DROP
                        // because it reads the history table. If that table does not exist, this
                        // statement throws and nothing is removed. GROUP BY only removes repeated
                        // ids in the subquery.
                        string cmdText = String.Format(@"UPDATE {0} SET image_data=@data WHERE image_id IN (SELECT image_id FROM {1} GROUP BY image_id)", MapImageTable, tableName);
                        command.CommandText = cmdText;
                        command.Parameters.Add(new SQLiteParameter("@data", null));

                        command.ExecuteNonQuery();
                    }

                    // テーブルを削除
                    using (command = new SQLiteCommand(conn))
                    {
                        // Dropping the table removes the whole save history of this map, so
                        // GetHistories and the read methods fail for it afterwards.
                        string cmdText = String.Format(@"DROP TABLE {0}", tableName);
                        command.CommandText = cmdText;

                        command.ExecuteNonQuery();
                    }

                    // vacuum
                    using (command = new SQLiteCommand(conn))
                    {
                        // VACUUM rebuilds the database file so the space from the cleared blobs
                        // and the dropped table is released.
                        command.CommandText = "VACUUM";

                        command.ExecuteNonQuery();
                    }

                    conn.Close();
                }
            }
            catch (Exception e)
            {
                DebugLog.Output("{0} Error : {1}", MethodBase.GetCurrentMethod().Name, e.Message);
                DebugLog.Output(e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 最新のマップ情報を取得
        /// </summary>
        /// <returns></returns>
        public MapInfo GetLatestMapInfo(MapInfo map)
        {
            // Stays null when the map has no history, its table is missing, or any read fails.
            MapInfo info = null;

            // MapInfo -> MapRecord
            var record = MapRecord.CreateRecord(map);

            try
            {
                SQLiteCommand command = null;

                using (var conn = new SQLiteConnection(SQLiteConnectionString))
                {
                    // read
                    string tableName = String.Format(MapTableFormat, record.MapId);

                    conn.Open();

                    using (command = new SQLiteCommand(conn))
                    {
                        // The ordering uses the stored UTC text, then the id for rows of the same
                        // second. Only the returned time is converted to local time.
                        string cmdText = String.Format(@"SELECT name, image_id, device_list, datetime(savetime, 'localtime') FROM {0} ORDER BY savetime DESC, id DESC LIMIT 1", tableName);
                        command.CommandText = cmdText;

                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                record.MapName = reader.GetString(0);
                                record.MapImageId = reader.GetInt64(1);
                                record.DevicesString = reader.GetString(2);
                                // The fourth column is local-time text produced by
                                // datetime(savetime, 'localtime'), which the reader parses into a
                                // DateTime.
                                record.ModifiedTime = reader.GetDateTime(3);
                            }
                            else
                            {
                                return info;
                            }

                            reader.Close();
                        }
                    }

                    conn.Close();
                }

                // MapRecord -> MapInfo
                info = record.CreateMapInfo();
            }
            catch (Exception e)
            {
                DebugLog.Output("{0} Error : {1}", MethodBase.GetCurrentMethod().Name, e.Message);
                DebugLog.Output(e.StackTrace);
                return info;
            }

            return info;
        }

        /// <summary>
        /// マップ情報を取得
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public MapInfo GetMapInfo(MapInfo map, DateTime dateTime)
        {
            MapInfo info = null;

            // MapInfo -> MapRecord
            var record = MapRecord.CreateRecord(map);

            try
            {
                SQLiteCommand command = null;

                using (var conn = new SQLiteConnection(SQLiteConnectionString))
                {
                    // read
                    string tableName = String.Format(MapTableFormat, record.MapId);

                    conn.Open();

                    using (command = new SQLiteCommand(conn))
                    {
                        // Picks the row with the highest id among those saved at or before the
                        // given time. Example: with rows (id 1, 10:00) and (id 2, 10:05) in UTC, a
                        // query for 10:03 UTC returns row 1. A time before the first save returns
                        // null.
                        string cmdText = String.Format(@"SELECT name, image_id, device_list, datetime(savetime, 'localtime') FROM {0} WHERE savetime <= @date ORDER BY id DESC LIMIT 1", tableName);
                        // ToUniversalTime treats Local and Unspecified times as local time. A
                        // local time, such as one from GetHistories, is therefore compared against
                        // the UTC savetime values.
                        command.Parameters.Add(new SQLiteParameter("@date", dateTime.ToUniversalTime()));

                        command.CommandText = cmdText;

                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                record.MapName = reader.GetString(0);
                                record.MapImageId = reader.GetInt64(1);
                                record.DevicesString = reader.GetString(2);
                                // As in GetLatestMapInfo, the time read here is already converted
                                // to local time.
                                record.ModifiedTime = reader.GetDateTime(3);
                            }
                            else
                            {
                                return info;
                            }

                            reader.Close();
                        }
                    }

                    conn.Close();
                }

                // MapRecord -> MapInfo
                info = record.CreateMapInfo();
            }
            catch (Exception e)
            {
                DebugLog.Output("{0} Error : {1}", MethodBase.GetCurrentMethod().Name, e.Message);
                DebugLog.Output(e.StackTrace);
                return info;
            }

            return info;
        }

        /// <summary>
        /// マップ情報の履歴リストを取得
        /// </summary>
        /// <returns></returns>
        public IList<DateTime> GetHistories(MapInfo map)
        {
            // Stays null when the query fails, for example when the map's history table does not
            // exist. A table with no rows gives an empty list.
            IList<DateTime> list = null;

            // MapInfo -> MapRecord
            var record = MapRecord.CreateRecord(map);

            try
            {
                SQLiteCommand command = null;

                using (var conn = new SQLiteConnection(SQLiteConnectionString))
                {
                    // read
                    string tableName = String.Format(MapTableFormat, record.MapId);

                    conn.Open();

                    using (command = new SQLiteCommand(conn))
                    {
                        // Sorted by the stored UTC text and then converted to local time, so the
                        // list runs from oldest to newest. Its entries can be passed to
                        // GetMapInfo.
                        string cmdText = String.Format(@"SELECT datetime(savetime, 'localtime') FROM {0} ORDER BY savetime ASC", tableName);
                        command.CommandText = cmdText;

                        using (var reader = command.ExecuteReader())
                        {
                            list = new List<DateTime>();

                            while (reader.Read())
                            {
                                var date = reader.GetDateTime(0);
                                list.Add(date);
                            }

                            reader.Close();
                        }
                    }

                    conn.Close();
                }
            }
            catch (Exception e)
            {
                DebugLog.Output("{0} Error : {1}", MethodBase.GetCurrentMethod().Name, e.Message);
                DebugLog.Output(e.StackTrace);
                return list;
            }

            return list;
        }

        /// <summary>
        /// マップ画像を読む
        /// </summary>
        /// <returns></returns>
        public WriteableBitmap LoadMapImage(long mapImageId)
        {
            WriteableBitmap bitmap = null;

            try
            {
                SQLiteCommand command = null;

                using (var conn = new SQLiteConnection(SQLiteConnectionString))
                {
                    // read
                    conn.Open();

                    using (command = new SQLiteCommand(conn))
                    {
                        // The id normally comes from MapInfo.MapImageId, as set by AddMapInfo,
                        // UpdateMapImage or the read methods.
                        string cmdText = String.Format(@"SELECT image_data FROM {0} WHERE image_id = @id LIMIT 1", MapImageTable);
                        command.CommandText = cmdText;
                        command.Parameters.Add(new SQLiteParameter("@id", mapImageId));

                        // With no matching row, ExecuteScalar gives null and the method returns
                        // null. A blob cleared by RemoveMapInfo is not a byte array either and
                        // also leads to a null result, through the catch.
                        var bytes = (byte[])command.ExecuteScalar();

                        if (bytes != null)
                        {
                            // load to memory stream
                            using (var memory = new MemoryStream(bytes))
                            {
                                // The bitmap is built inside the using block, while the memory
                                // stream is still open for decoding.
                                bitmap = new WriteableBitmap(BitmapFrame.Create(memory));
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch (Exception e)
            {
                DebugLog.Output("{0} Error : {1}", MethodBase.GetCurrentMethod().Name, e.Message);
                DebugLog.Output(e.StackTrace);
                // A blob that cannot be decoded as an image also ends here, so callers get null
                // for any failure.
                return bitmap;
            }

            return bitmap;
        }
    }
}
