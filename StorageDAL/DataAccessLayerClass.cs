/*
 * Stores partition, file, folder and data-run records in SQLite files under a Storage folder of
 * the working directory, one per partition and scan type or per reader id, and reads them back.
 * One shared instance holds a single connection that CreateDataBase or getDataBaseConnection
 * points at a file; reads reuse it, reopening it if closed. Writes are SQL text queued in two
 * lists: inserts run at _TransactionSize or on commitTransaction, folder updates at
 * _TransactionSize or on folder id -100. CreateDataBase creates both lists, so it must run before
 * any write. Most methods log errors and return null or zero instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;
using log4net;
using TORTEZA.FileSystemItems;
using System.Linq;

namespace StorageDAL
{
    /// <summary>
    /// One instance from Instance() carries all the state: the connection, both write queues and
    /// the stop flag. Every caller therefore shares one current database file, and switching files
    /// through any method changes it for all of them.
    /// </summary>
    public class DataAccessLayerClass
    {
        #region Fields
        /// <summary>
        /// For creating singleton
        /// </summary>
        private static DataAccessLayerClass DALInstance = null;

        /// <summary>
        /// The one connection every method uses. It is null until CreateDataBase or
        /// getDataBaseConnection runs; most read methods read its State without a null check, so
        /// they log a NullReferenceException and return null or zero. The getRootFolder methods and
        /// the getAllChildFolderItem overloads that take a reader or partition connect on their own
        /// when it is null.
        /// </summary>
        private SQLiteConnection _sqliteConnectionInstance = null;

        /// <summary>
        /// Extension added only by the partition-and-scan-type file name; the reader-id file names
        /// use the id as the whole name, with nothing added.
        /// </summary>
        public const string DatabaseFileName = ".sqlite";

        /// <summary>
        /// Queue of INSERT and file DELETE statements, run by RunTransaction through
        /// commitTransaction. It stays null until CreateDataBase, and Insert has no try around its
        /// use, so calling Insert first throws to the caller.
        /// </summary>
        public List<string> _lstInsertQuery = null;
        /// <summary>
        /// Queue for updateFolderTable and InsertIntoFolderItem. It is flushed separately from the
        /// insert queue; commitTransaction does not run it, only the size threshold or the -100
        /// folder id does.
        /// </summary>
        public List<string> _lstUpdateQuery;
        /// <summary>
        /// Both queues run when their Count becomes equal to this value; with 1000, adding the
        /// 1000th statement triggers the batch. Statements below the threshold wait in memory until
        /// an explicit flush.
        /// </summary>
        public int _TransactionSize = 1000;
        /// <summary>
        /// Set by both CreateDataBase overloads from File.Exists before the file is created. The
        /// partition overload leaves it reporting whether the file was already there; the reader-id
        /// overload resets it to false before returning.
        /// </summary>
        public bool m_isDataBaseExists;

        private object objLock = new object();
        /// <summary>
        /// Public stop flag read by RunTransaction before each statement and set by
        /// Stoptransaction.
        /// </summary>
        public bool blStoptransaction = false;

        /// <summary>
        /// Every catch in this class writes the stack trace and then the message here at Error
        /// level.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(typeof(DataAccessLayerClass));
        #endregion

        #region Constructor
        /// <summary>
        /// private default constructor for singleton design pattern
        /// </summary>
        private DataAccessLayerClass()
        {
            // Instance assigns DALInstance only after this constructor returns, so clearing it
            // here does not undo the singleton; both fields start as null in any case.
            DALInstance = null;
            _sqliteConnectionInstance = null;
        }

        /// <summary>
        /// Closes the connection when the object is finalized. The static DALInstance keeps the
        /// instance reachable, so this does not run while that field still refers to it.
        /// </summary>
        ~DataAccessLayerClass()
        {
            try
            {
                // A failure from Close is caught and logged, so no exception leaves the finalizer.
                if (_sqliteConnectionInstance != null)
                    _sqliteConnectionInstance.Close();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// To get singleton instance of data access layer class
        /// </summary>
        /// <returns>Singleton instance of data access layer class</returns>
        public static DataAccessLayerClass Instance()
        {
            // The instance is created on the first call and the same object is returned on every
            // later call, so all callers share its connection and queues.
            if (DALInstance == null)
                DALInstance = new DataAccessLayerClass();
            return DALInstance;
        }

        /// <summary>
        /// To check whether the incoming reader id is same as reader id of currently connected database
        /// </summary>
        /// <param name="ReaderID">reader id along with partitio id</param>
        /// <returns>true or false</returns>
        public bool isSame(string ReaderID)
        {
            // Exact, case-sensitive string comparison with the DataSource of the current
            // connection. A null ReaderID or a missing connection throws NullReferenceException,
            // which is not caught here.
            if (ReaderID.Equals(_sqliteConnectionInstance.DataSource))
                return true;
            else
                return false;
        }

        /// <summary>
        /// To get reader id along with partition id of currently connected database
        /// </summary>
        /// <returns>reader id along with partition id</returns>
        public string get_sqliteConnectionInstance()
        {
            // Before any CreateDataBase or getDataBaseConnection call the field is null and this
            // throws to the caller.
            return _sqliteConnectionInstance.DataSource;
        }

        /// <summary>
        /// To create new database with existing partition id and type of scan
        /// </summary>
        /// <param name="p_currentPartitionID">current partition id</param>
        /// <param name="p_ScanType">type of scan</param>
        /// <returns>true/false</returns>
        public bool CreateDataBase(PartitionId p_currentPartitionID, ScanType p_ScanType)
        {
            // The result tells whether a new file was made, not whether the connection opened: an
            // existing file gives false even though the connection is ready for use.
            bool blnIsNewDBCreated = false;
            // The name is Storage/<PartitionIdOrOffset>_<scan type text>.sqlite; for offset 2048
            // and a scan type that prints as Full it is 2048_Full.sqlite. GetDataBaseFileName also
            // creates the Storage folder if it is missing.
            string strDataBaseFileName = GetDataBaseFileName(p_currentPartitionID, p_ScanType);

            // Checked before CreateFile below, so it tells whether the file existed before this
            // call.
            this.m_isDataBaseExists = File.Exists(strDataBaseFileName);
            // Fresh queues replace the old ones, so statements still queued for the previous
            // database are dropped without running. Callers need commitTransaction, and the -100
            // flush for updates, before switching files.
            _lstInsertQuery = new List<string>();
            _lstUpdateQuery = new List<string>();
            // The previous connection is closed before it is replaced.
            if (_sqliteConnectionInstance != null)
                _sqliteConnectionInstance.Close();
            // The new connection starts closed. CreateDatabaseSchema opens it for a new file, and
            // the Open below covers an existing one.
            _sqliteConnectionInstance = new SQLiteConnection(GetDatabaseConnectionString(strDataBaseFileName));


            if (!this.m_isDataBaseExists)
            {
                // CreateFile writes an empty file. CreateDatabaseSchema then opens the connection
                // and runs the CREATE statements on it.
                SQLiteConnection.CreateFile(strDataBaseFileName);
                CreateDatabaseSchema();
                blnIsNewDBCreated = true;
            }

            // On a new file CreateDatabaseSchema has already opened the connection, so this Open
            // runs for an existing file, or when schema creation failed before its Open.
            if (_sqliteConnectionInstance.State != ConnectionState.Open)
                _sqliteConnectionInstance.Open();

            return blnIsNewDBCreated;
        }

        /// <summary>
        /// To create new database with existing reader id and type of scan
        /// </summary>
        /// <param name="p_ScanType">type of scan</param>
        /// <param name="p_ReaderID">reader id along with partition id</param>
        /// <returns>true/false</returns>
        public bool CreateDataBase(ScanType p_ScanType, string p_ReaderID)
        {
            bool blnIsNewDBCreated = false;
            // The name is Storage/<p_ReaderID> with nothing appended, so the reader id is the
            // whole file name.
            string strDataBaseFileName = GetDataBaseFileName(p_ScanType, p_ReaderID);

            this.m_isDataBaseExists = File.Exists(strDataBaseFileName);
            // As in the partition overload, replacing the queues drops anything still queued for
            // the previous file.
            _lstInsertQuery = new List<string>();
            _lstUpdateQuery = new List<string>();
            if (_sqliteConnectionInstance != null)
                _sqliteConnectionInstance.Close();
            _sqliteConnectionInstance = new SQLiteConnection(GetDatabaseConnectionString(strDataBaseFileName));


            if (!this.m_isDataBaseExists)
            {
                SQLiteConnection.CreateFile(strDataBaseFileName);
                CreateDatabaseSchema();
                blnIsNewDBCreated = true;
            }

            if (_sqliteConnectionInstance.State != ConnectionState.Open)
                _sqliteConnectionInstance.Open();
            // Unlike the partition overload, the flag is cleared before returning, so after this
            // call m_isDataBaseExists is false whether or not the file existed.
            this.m_isDataBaseExists = false;

            return blnIsNewDBCreated;
        }

        /// <summary>
        /// To get database connection for existing reader id along with partition id and type of scan
        /// </summary>
        /// <param name="p_currentPartitionID">current partition id</param>
        /// <param name="p_ScanType">type of scan</param>
        public void getDataBaseConnection(PartitionId p_currentPartitionID, ScanType p_ScanType)
        {
            try
            {
                // Unlike CreateDataBase, no file or schema is created and the write queues are
                // left as they are, so pending statements run against the newly connected file at
                // the next flush.
                string strDataBaseFileName = GetDataBaseFileName(p_currentPartitionID, p_ScanType);

                // Each call builds a fresh connection object and closes the old one. Open failures
                // are logged only, so the field may hold an unopened connection afterwards.
                if (_sqliteConnectionInstance != null)
                    _sqliteConnectionInstance.Close();
                _sqliteConnectionInstance = new SQLiteConnection(GetDatabaseConnectionString(strDataBaseFileName));
                if (_sqliteConnectionInstance.State != ConnectionState.Open)
                    _sqliteConnectionInstance.Open();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// To get database connection for reader id along with partition id and type of scan
        /// </summary>
        /// <param name="p_ReaderID">reader id along with partition id</param>
        public void getDataBaseConnection(string p_ReaderID)
        {
            try
            {
                // Same as the partition overload, but the file is Storage/<p_ReaderID> with no
                // extension, the same name the reader-id CreateDataBase uses.
                string strDataBaseFileName = GetDataBaseFileName(p_ReaderID);

                if (_sqliteConnectionInstance != null)
                    _sqliteConnectionInstance.Close();
                _sqliteConnectionInstance = new SQLiteConnection(GetDatabaseConnectionString(strDataBaseFileName));
                if (_sqliteConnectionInstance.State != ConnectionState.Open)
                    _sqliteConnectionInstance.Open();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// to insert the different structure data into database
        /// </summary>
        /// <param name="instance">object to insert into database</param>
        /// <param name="p_strCompleteId">complete id of current file</param>
        /// <returns>true/false</returns>
        public bool Insert(object instance, string p_strCompleteId)
        {
            // hasUpdated is never changed, so Insert returns false on every path; failures show
            // only in the log.
            bool hasUpdated = false;
            String insertSQl = null;
            SQLiteCommand myCommand = null;
            if (instance is PartitionInfo)
            {
                // PartitionInfo rows carry no CompleteId; p_strCompleteId matters only for data
                // runs.
                insertSQl = GetQueryForInsertPartitionInfoTable(instance as PartitionInfo);
            }
            else if (instance is SysFile)
            {
                // Building a SysFile statement first queues the file's data-run rows through
                // nested Insert calls, so they enter the queue, and may trigger a flush, before
                // the file's own row is added below.
                insertSQl = GetQueryForInsertSysFileTable(instance as SysFile);
            }
            else if (instance is SysFolder)
            {
                insertSQl = GetQueryForInsertSysFolderTable(instance as SysFolder);
            }
            else if (instance is DataRunAttribute)
            {
                // p_strCompleteId ties the run to its file; GetQueryForInsertSysFileTable passes
                // the GUID it also writes into the file row.
                insertSQl = GetQueryForInsertDataRunAttributeTable(instance as DataRunAttribute, p_strCompleteId);
            }

            // Statements are only queued here; nothing reaches the database until the queue
            // reaches _TransactionSize or commitTransaction is called.
            _lstInsertQuery.Add(insertSQl);
            // The test is for equality, so with _TransactionSize 1000 the flush happens exactly
            // when the 1000th statement is added.
            if (_lstInsertQuery.Count == _TransactionSize)
                commitTransaction();

            return hasUpdated;
        }

        /// <summary>
        /// to delete the different structure data from database
        /// </summary>
        /// <param name="instance">object to delete from database</param>
        /// <param name="p_strCompleteId">complete id of current file</param>
        /// <returns>true/false</returns>
        public bool Delete(object instance, string p_strCompleteId)
        {
            // As in Insert, hasUpdated is never changed, so the result is false on every path.
            bool hasUpdated = false;
            String insertSQl = null;
            SQLiteCommand myCommand = null;
            // SysFile deletes are queued; SysFolder deletes run at once after a flush.
            if (instance is SysFile)
            {
                // The file delete is matched by node number and quote-stripped name and runs
                // later, in queue order with the inserts.
                insertSQl = GetQueryForDeleteSysFileTable(instance as SysFile);
            }

            else if (instance is SysFolder)
            {
                // The queued batch is committed first, so the folder's own INSERT is there to delete.
                commitTransaction();
                DeleteSysFolder(instance as SysFolder);
                return hasUpdated;
            }

            // File deletes share the insert batch and its flush threshold, so inserts and deletes run
            // in the order they were queued.
            _lstInsertQuery.Add(insertSQl);
            if (_lstInsertQuery.Count == _TransactionSize)
                commitTransaction();

            return hasUpdated;
        }

        /// <summary>
        /// Removes the folder row immediately, outside any batch transaction, matching node number,
        /// partition and reader. Files under the folder and its child folders stay in their tables.
        /// </summary>
        private void DeleteSysFolder(SysFolder currentFolder)
        {
            try
            {
                // Values go in as parameters, so no quote handling is needed here, unlike the
                // concatenated statements elsewhere in this class.
                using (SQLiteCommand myCommand = new SQLiteCommand("DELETE from SysFolder where FolderNodeNumber = @node and PartitionID = @partition and ReaderID = @reader", _sqliteConnectionInstance))
                {
                    myCommand.Parameters.AddWithValue("@node", currentFolder.FolderID.FolderNodeNumber);
                    // Partition and reader come from the folder's own FolderID, the same source
                    // the folder insert used for those columns.
                    myCommand.Parameters.AddWithValue("@partition", currentFolder.FolderID.PartitionID.PartitionIdOrOffset);
                    myCommand.Parameters.AddWithValue("@reader", currentFolder.FolderID.ReaderID);
                    // The count of removed rows is not read; a folder that is not in the table
                    // simply deletes nothing.
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// running transaction
        /// </summary>
        /// <param name="p_objList">list of query to be executed in transaction</param>
        /// <returns>true or false</returns>
        private bool RunTransaction(List<string> p_objList)
        {
            // Runs every statement in the list on the shared connection inside one transaction. It
            // returns true after Commit, and false when the transaction cannot start or commit or
            // when SQLite reports the database locked or unopenable; callers clear the list only
            // on true.
            IDbConnection myConn = null;
            IDbCommand cmd = null;
            IDbTransaction transaction = null;

            bool res = false;
            // Cleared at the start of every batch, so a Stoptransaction call made between batches
            // does not cut the next one short; only a call during a batch does.
            blStoptransaction = false;

            try
            {
                myConn = _sqliteConnectionInstance;
                // Stoptransaction closes the connection, so the next batch reopens it here.
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // One transaction for the whole list makes a batch of up to _TransactionSize
                // statements a single commit to the file instead of one commit per statement.
                transaction = myConn.BeginTransaction();
                // One command object is reused for every statement; only CommandText changes.
                cmd = myConn.CreateCommand();

                for (int i = 0; i < p_objList.Count; i++)
                {
                    try
                    {
                        // A stop request ends the loop early, and execution still goes on to
                        // Commit below rather than returning.
                        if (blStoptransaction)
                        {
                            break;
                        }

                        string sqlquery = p_objList[i];
                        cmd.CommandText = sqlquery;
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // Only these two exact SQLite messages abort the batch. The method then
                        // returns false without Commit. Any other per-statement error is
                        // logged, and the loop goes on with the next statement, so one bad row
                        // does not stop the rest.
                        if (ex.Message.Equals("database is locked") || ex.Message.Equals("unable to open database file"))
                        {
                            return res;
                        }
                        Logger.Error(ex.Message);
                    }
                }
                // Reached after the loop finishes or stops; statements that failed with other
                // errors are simply absent from what is committed.
                transaction.Commit();

                res = true;
            }
            catch (Exception ex)
            {
                // Exceptions here come from Open, BeginTransaction, CreateCommand or Commit, not
                // from single statements, which the inner catch handles.
                res = false;
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                try
                {
                    // The command is disposed, and the transaction, which rolls back what was not
                    // committed. The connection stays open for later batches and queries.
                    if (cmd != null)
                        cmd.Dispose();
                    if (transaction != null)
                        transaction.Dispose();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.StackTrace);
                    Logger.Error(ex.Message);
                }
            }

            // False on every error path; true only after a Commit that did not throw.
            return res;
        }

        /// <summary>
        /// to stop transaction from where it has started
        /// </summary>
        public void Stoptransaction()
        {
            // The flag is set first, then the connection closed. A running batch checks the flag
            // before its next statement, and the next query or batch reopens the connection
            // because each checks State before use.
            blStoptransaction = true;
            if (_sqliteConnectionInstance != null)
                _sqliteConnectionInstance.Close();
        }

        /// <summary>
        /// to commit all inserted or updated data to database
        /// </summary>
        public void commitTransaction()
        {
            // Only the insert queue is flushed here; the update queue from updateFolderTable and
            // InsertIntoFolderItem runs at its threshold or on the -100 folder id.
            try
            {
                // A batch that failed to commit is kept and tried again with the next commit.
                if (RunTransaction(this._lstInsertQuery))
                    this._lstInsertQuery.Clear();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// to get name of current database
        /// </summary>
        /// <param name="p_CurrentPartitionId">current partition id</param>
        /// <param name="p_ScanType">scan type</param>
        /// <returns>name of current database</returns>
        private String GetDataBaseFileName(PartitionId p_CurrentPartitionId, ScanType p_ScanType)
        {
            string strDataBaseFileName = null;
            try
            {
                // Database file path
                string path = Directory.GetCurrentDirectory();
                // Storage sits under the process's current directory, so a different working
                // directory means a different set of database files.
                string subpath = path + Path.DirectorySeparatorChar + "Storage";
                // CreateDirectory is skipped when the folder exists; an error from either call is
                // logged and the method returns null.
                if (!Directory.Exists(subpath))
                    Directory.CreateDirectory(subpath);

                // The partition offset and the scan type's text are joined with an underscore and
                // DatabaseFileName is appended: offset 63 with a scan type printing as Deep gives
                // 63_Deep.sqlite.
                strDataBaseFileName = subpath + Path.DirectorySeparatorChar + p_CurrentPartitionId.PartitionIdOrOffset + "_" + p_ScanType + DatabaseFileName;

            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }

            // Null on error; concatenating null into the connection string then leaves Data Source
            // empty.
            return strDataBaseFileName;
        }

        /// <summary>
        /// to get name of current database
        /// </summary>
        /// <param name="p_ScanType">scan type</param>
        /// <param name="p_ReaderID">reader id along with partition id</param>
        /// <returns>name of current database</returns>
        private String GetDataBaseFileName(ScanType p_ScanType, string p_ReaderID)
        {
            string strDataBaseFileName = null;
            try
            {
                // Database file path
                string path = System.IO.Directory.GetCurrentDirectory();
                string subpath = path + System.IO.Path.DirectorySeparatorChar + "Storage";
                if (!System.IO.Directory.Exists(subpath))
                    System.IO.Directory.CreateDirectory(subpath);

                // The reader id becomes the whole file name as given; no extension is added.
                strDataBaseFileName = subpath + System.IO.Path.DirectorySeparatorChar + p_ReaderID;

            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }

            return strDataBaseFileName;
        }

        /// <summary>
        /// to get name of current database
        /// </summary>
        /// <param name="p_ReaderID">reader id along with partition id</param>
        /// <returns>name of current database</returns>
        private String GetDataBaseFileName(string p_ReaderID)
        {
            string strDataBaseFileName = null;
            try
            {
                // Database file path
                string path = System.IO.Directory.GetCurrentDirectory();
                string subpath = path + System.IO.Path.DirectorySeparatorChar + "Storage";
                if (!System.IO.Directory.Exists(subpath))
                    System.IO.Directory.CreateDirectory(subpath);

                // Builds the same Storage/<reader id> path as the scan-type overload, so
                // CreateDataBase by reader id and getDataBaseConnection by reader id open the same
                // file.
                strDataBaseFileName = subpath + System.IO.Path.DirectorySeparatorChar + p_ReaderID;

            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }

            return strDataBaseFileName;
        }

        /// <summary>
        /// to get connection string of current database
        /// </summary>
        /// <param name="p_DataBaseFilePath">file path of database</param>
        /// <returns>connection string of current database</returns>
        private string GetDatabaseConnectionString(string p_DataBaseFilePath)
        {
            // Version=3 selects the SQLite 3 format. datetimeformat=CurrentCulture tells the
            // provider to use the current culture when converting DATETIME values, while the
            // insert builders here write dates as yyyy-MM-dd HH:mm:ss text themselves.
            string connectionString = "Data Source=" + p_DataBaseFilePath + ";Version=3;New=false;datetimeformat=CurrentCulture";
            return connectionString;
        }

        /// <summary>
        /// to create database schema
        /// </summary>
        private bool CreateDatabaseSchema()
        {
            // isSchemaCreated is never set, so this returns false; both CreateDataBase overloads
            // ignore the result.
            bool isSchemaCreated = false;
            try
            {
                var sqlQueryForCreatePartitionInfoTable = this.GetQueryForCreatePartitionInfoTable();
                var sqlQueryForCreateSysFileTable = this.GetQueryForCreateSysFileTable();
                var sqlQueryForCreateSysFolderTable = this.GetQueryForCreateSysFolderTable();
                var sqlQueryForCreateDataRunAttributeTable = this.GetQueryForCreateDataRunAttributeTable();
                var sqlQueryForUpdateFolderTable = this.GetQueryForUpdateFolderItemCountTable();
                var sqlQueryForIndexTable = this.GetQueryForIndexFileTable();

                if (_sqliteConnectionInstance != null)
                {
                    // Open is called without a State check; CreateDataBase passes a connection it
                    // has just created, which is still closed.
                    _sqliteConnectionInstance.Open();
                    // Every table is made, and the SysFile parent index after SysFile exists. The
                    // index speeds every lookup by ParentFolderNodeNumber used in the paging and
                    // count queries.
                    SQLiteCommand myCommand = null;
                    int saveResult;
                    foreach (string sqlQuery in new[] { sqlQueryForCreatePartitionInfoTable, sqlQueryForCreateSysFileTable, sqlQueryForCreateSysFolderTable, sqlQueryForCreateDataRunAttributeTable, sqlQueryForUpdateFolderTable, sqlQueryForIndexTable })
                    {
                        // Each CREATE runs on its own, outside a transaction. If one fails, the
                        // rest of the array is skipped, the error is logged, and CreateDataBase
                        // still reports a new database.
                        myCommand = new SQLiteCommand(sqlQuery, _sqliteConnectionInstance);
                        saveResult = myCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            return isSchemaCreated;
        }

        /// <summary>
        /// To create a query string to create index on parent folder node number of file table
        /// </summary>
        /// <returns>query string for creating file table index</returns>
        private string GetQueryForIndexFileTable()
        {
            // The index name is fixed, so this fails on a file that already has it; CreateDataBase
            // runs the schema only for files it has just created.
            return @"CREATE INDEX Index_ParentId ON SysFile (ParentFolderNodeNumber)";
        }


        /// <summary>
        /// To create a query string to create partition info table
        /// </summary>
        /// <returns>query string for creating partition info table</returns>
        private string GetQueryForCreatePartitionInfoTable()
        {
            // BootSector has no declared type, so SQLite stores whatever is given, here Base64
            // text. The INSERT below names no columns, so its values must stay in exactly this
            // order of 18 columns.
            return @"CREATE TABLE PartitionInfo(BootSector,BytesPerCluster BIGINT,BytesPerSectors BIGINT,DeviceID TEXT,DeviceMediaType TEXT,DeviceModel TEXT,DeviceSize BIGINT,FileSystemType INT,FreeSpace BIGINT,Offset BIGINT,OffsetInSectors BIGINT,PartitionID BIGINT,ReaderId TEXT,PartitionLabel TEXT,PartitionLabelWMI TEXT,PartitionLetter TEXT,SectorsPerCluster BIGINT,TotalSpace BIGINT)";
        }

        /// <summary>
        /// To create a query string to insert partition info data into database
        /// </summary>
        /// <param name="partitionInfo">partition info object</param>
        /// <returns>query for inserting partition info into database</returns>
        private string GetQueryForInsertPartitionInfoTable(PartitionInfo partitionInfo)
        {
            // Convert.ToBase64String throws on a null BootSector, and Insert has no try, so that
            // exception reaches the caller.
            string strBootSector = Convert.ToBase64String(partitionInfo.BootSector);
            // Strings go through EscapeSqlValue, which doubles quotes, and a null string becomes
            // '' because concatenating null adds nothing; FileSystemType is written as its number.
            // A DeviceModel of dev'x is written as 'dev''x' and stored as dev'x.
            return @"INSERT INTO PartitionInfo VALUES('" + strBootSector + "'," + partitionInfo.BytesPerCluster + "," + partitionInfo.BytesPerSectors + ",'" + EscapeSqlValue(partitionInfo.DeviceID) + "','" + EscapeSqlValue(partitionInfo.DeviceMediaType) + "','" + EscapeSqlValue(partitionInfo.DeviceModel) + "'," + partitionInfo.DeviceSize + "," + (int)partitionInfo.FileSystemType + "," + partitionInfo.FreeSpace + "," + partitionInfo.Offset + "," + partitionInfo.OffsetInSectors + "," + partitionInfo.PartitionID.PartitionIdOrOffset + ",'" + EscapeSqlValue(partitionInfo.PartitionID.ReaderId) + "','" + EscapeSqlValue(partitionInfo.PartitionLabel) + "','" + EscapeSqlValue(partitionInfo.PartitionLabelWMI) + "','" + EscapeSqlValue(partitionInfo.PartitionLetter) + "'," + partitionInfo.SectorsPerCluster + "," + partitionInfo.TotalSpace + ")";
        }

        /// <summary>
        /// To create a query string to create table for file
        /// </summary>
        /// <returns>query string for creating file table</returns>
        private string GetQueryForCreateSysFileTable()
        {
            // CompleteId links a file to its DataRunAttribute rows, and IsHidden is derived from
            // Attributes on insert. Columns declared BIGINT or INT get integer affinity, which
            // lets the quoted numbers in later WHERE clauses, such as '42', compare equal to
            // stored numbers.
            return @"CREATE TABLE SysFile(ActualSize BIGINT,Attributes INT,Created DATETIME,IsDeleted BOOLEAN,FileNodeNumber BIGINT,ParentFolderNodeNumber BIGINT,PartitionID BIGINT,ReaderID TEXT,FolderPath TEXT,IsDataResident BOOLEAN,LastAccess DATETIME,Modified DATETIME,Name TEXT,DataRunAttributeStartIndex BIGINT,ShortName TEXT,SizeOnDisk BIGINT,ReaderStream BIGINT,CompleteId TEXT,IsHidden BOOLEAN)";
        }

        /// <summary>
        /// To create a query string to insert file data into database
        /// </summary>
        /// <param name="currentFile">file object</param>
        /// <returns>query for inserting file data into database</returns>
        private string GetQueryForInsertSysFileTable(SysFile currentFile)
        {
            string strFolderPath = null;
            string strname = null;
            string strushortname = null;

            // Each insert gets a new GUID as CompleteId, even for a file inserted before, so
            // repeated inserts create separate rows with separate run sets.
            string strCompleteId = Guid.NewGuid().ToString();


            // This changes the caller's SysFile object; -1 is what lands in the ReaderStream
            // column when no stream was set.
            if (currentFile.ReaderStream == null)
                currentFile.ReaderStream = -1;

            // Names and paths lose their single quotes instead of being escaped, so it's.txt is
            // stored as its.txt; lookups use StoredSqlValue to build the same form.
            if (currentFile.FolderPath != null)
                strFolderPath = currentFile.FolderPath.Replace("'", "");

            if (currentFile.Name != null)
                strname = currentFile.Name.Replace("'", "");

            if (currentFile.ShortName != null)
                strushortname = currentFile.ShortName.Replace("'", "");

            // Data runs are written only for non-resident files whose VMReaderStream is a
            // List<DataRunAttribute>; all other files take the else branch, which defaults
            // Offsets.
            if ((!currentFile.IsDataResident) && ((currentFile.VMReaderStream) is List<DataRunAttribute>))
            {
                var list = (currentFile.VMReaderStream) as List<DataRunAttribute>;
                long previousIndex = -1, currentIndex = -1, nextindex = -1, isFirst = -1;
                var listCount = list.Count;
                var size = (int)(currentFile.SizeOnDisk / 1024);

                // Each run is given the Index of its neighbours, with -1 at either end. For runs
                // with Index 10, 20, 30: the first gets previous -1 and next 20, the middle 10 and
                // 30, the last 20 and -1.
                for (int i = 0; i < listCount; i++)
                {

                    if (i == 0)
                        isFirst = list[i].Index;
                    else
                        isFirst = -1;

                    currentIndex = list[i].Index;

                    if ((i - 1) >= 0)
                        previousIndex = list[i - 1].Index;
                    else
                        previousIndex = -1;

                    if ((i + 1) < listCount)
                        nextindex = list[i + 1].Index;
                    else
                        nextindex = -1;

                    list[i].PreviousIndex = previousIndex;
                    list[i].NextIndex = nextindex;

                    // The runs are queued through Insert, in list order, before this method
                    // returns the file row, and any of them can trigger a flush, so a batch
                    // boundary may fall between a file's runs and its own row.
                    Insert(list[i], strCompleteId);
                }

                // Same column list and value order as the branch below; the two differ only in the
                // data-run work above and the Offsets default there.
                return @"INSERT INTO SysFile(ActualSize,Attributes,Created,IsDeleted,FileNodeNumber,ParentFolderNodeNumber,PartitionID,ReaderID,FolderPath,IsDataResident,LastAccess,Modified,Name,DataRunAttributeStartIndex,ShortName,SizeOnDisk,ReaderStream,CompleteId,IsHidden) VALUES(" +
                               currentFile.ActualSize + "," +
                               currentFile.Attributes + ",'" +
                               currentFile.Created.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                               (currentFile.Deleted ? 1 : 0) + "," +
                               currentFile.FileID.FileNodeNumber + "," +
                               currentFile.FileID.ParentFolderID.FolderNodeNumber + "," +
                               currentFile.FileID.ParentFolderID.PartitionID.PartitionIdOrOffset + ",'" +
                               EscapeSqlValue(currentFile.FileID.ParentFolderID.PartitionID.ReaderId) + "','" +
                               strFolderPath + "'," +
                               (currentFile.IsDataResident ? 1 : 0) + ",'" +
                               currentFile.LastAccess.ToString("yyyy-MM-dd HH:mm:ss") + "','" +
                               currentFile.Modified.ToString("yyyy-MM-dd HH:mm:ss") + "','" +
                               strname + "','" +
                               currentFile.Offsets[0] + "','" +
                               strushortname + "'," +
                               (int)(currentFile.SizeOnDisk / 1024) + "," +
                               (currentFile.ReaderStream) + ",'" +
                               strCompleteId + "'," +
                               (((currentFile.Attributes & 2) == 2) ? 1 : 0) + ")";
            }
            else
            {
                // A file without Offsets gets the one-element list [0], written as
                // DataRunAttributeStartIndex 0; the caller's object keeps the new list.
                if (currentFile.Offsets == null)
                {
                    currentFile.Offsets = new List<long>();
                    currentFile.Offsets.Add(0);
                }

                // Dates are written as yyyy-MM-dd HH:mm:ss text, which sorts in time order, so the
                // search methods compare them as strings. SizeOnDisk is divided by 1024 and
                // truncated, 10000 giving 9. IsHidden is 1 when bit value 2 of Attributes is set:
                // 34 gives 1, 32 gives 0. The start index is quoted, but integer affinity stores
                // it as a number.
                return @"INSERT INTO SysFile(ActualSize,Attributes,Created,IsDeleted,FileNodeNumber,ParentFolderNodeNumber,PartitionID,ReaderID,FolderPath,IsDataResident,LastAccess,Modified,Name,DataRunAttributeStartIndex,ShortName,SizeOnDisk,ReaderStream,CompleteId,IsHidden) VALUES(" +
                               currentFile.ActualSize + "," +
                               currentFile.Attributes + ",'" +
                               currentFile.Created.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                               (currentFile.Deleted ? 1 : 0) + "," +
                               currentFile.FileID.FileNodeNumber + "," +
                               currentFile.FileID.ParentFolderID.FolderNodeNumber + "," +
                               currentFile.FileID.ParentFolderID.PartitionID.PartitionIdOrOffset + ",'" +
                               EscapeSqlValue(currentFile.FileID.ParentFolderID.PartitionID.ReaderId) + "','" +
                               strFolderPath + "'," +
                               (currentFile.IsDataResident ? 1 : 0) + ",'" +
                               currentFile.LastAccess.ToString("yyyy-MM-dd HH:mm:ss") + "','" +
                               currentFile.Modified.ToString("yyyy-MM-dd HH:mm:ss") + "','" +
                               strname + "','" +
                               currentFile.Offsets[0] + "','" +
                               strushortname + "'," +
                               (int)(currentFile.SizeOnDisk / 1024) + "," +
                               (currentFile.ReaderStream) + ",'" +
                               strCompleteId + "'," +
                               (((currentFile.Attributes & 2) == 2) ? 1 : 0) + ")";
            }
        }

        /// <summary>
        /// To create a query string to delete file data from database
        /// </summary>
        /// <param name="currentFile">file object</param>
        /// <returns>query for deleting file data from database</returns>
        private string GetQueryForDeleteSysFileTable(SysFile currentFile)
        {
            string strFolderPath = null;
            string strname = null;
            string strushortname = null;

            string strCompleteId = Guid.NewGuid().ToString();


            if (currentFile.ReaderStream == null)
                currentFile.ReaderStream = -1;

            if (currentFile.FolderPath != null)
                strFolderPath = currentFile.FolderPath.Replace("'", "");

            if (currentFile.Name != null)
                strname = currentFile.Name.Replace("'", "");

            if (currentFile.ShortName != null)
                strushortname = currentFile.ShortName.Replace("'", "");

            // Rows match by FileNodeNumber and quote-stripped Name only, with no partition or
            // reader condition, so every matching row in the connected file goes, duplicates from
            // repeated inserts included. A null Name becomes '', as it did on insert.
            return @"DELETE from SysFile where FileNodeNumber = " + currentFile.FileID.FileNodeNumber + " and Name = '" + strname + "'";
        }

        /// <summary>
        /// To create a query string to create table for folder
        /// </summary>
        /// <returns>query string for creating folder table</returns>
        private string GetQueryForCreateSysFolderTable()
        {
            // IsContainsItem starts at 0 for each inserted folder and is set to 1 by
            // updateFolderTable. A folder whose ParentFolderNodeNumber equals its own
            // FolderNodeNumber is what the getRootFolder methods take as the root.
            return @"CREATE TABLE SysFolder(Attributes INT,Created DATETIME,IsDeleted BOOLEAN,FolderNodeNumber BIGINT,ParentFolderNodeNumber BIGINT,PartitionID BIGINT,ReaderID TEXT,FolderPath TEXT,LastAccess DATETIME,Modified  DATETIME,Name TEXT,ShortName TEXT,IsContainsItem BOOLEAN)";
        }

        /// <summary>
        /// To create a query string to insert folder data into database
        /// </summary>
        /// <param name="currentFolder">folder object</param>
        /// <returns>query for inserting folder data into database</returns>
        private string GetQueryForInsertSysFolderTable(SysFolder currentFolder)
        {
            string strFolderPath = null;
            string strname = null;
            string strushortname = null;

            if (currentFolder.FolderPath != null)
                strFolderPath = currentFolder.FolderPath.Replace("'", "");

            if (currentFolder.Name != null)
                strname = currentFolder.Name.Replace("'", "");

            if (currentFolder.ShortName != null)
                strushortname = currentFolder.ShortName.Replace("'", "");

            // Unlike the file row, the parent value comes from currentFolder.ParentFolderID
            // itself, concatenated through its string form. Names and paths are quote-stripped as
            // for files, and IsContainsItem is written as 0.
            return @"INSERT INTO SysFolder(Attributes,Created,IsDeleted,FolderNodeNumber,ParentFolderNodeNumber,PartitionID,ReaderID,FolderPath,LastAccess,Modified,Name,ShortName,IsContainsItem) VALUES(" + currentFolder.Attributes + ",'" + currentFolder.Created.ToString("yyyy-MM-dd HH:mm:ss") + "'," + (currentFolder.Deleted ? 1 : 0) + "," + currentFolder.FolderID.FolderNodeNumber + "," + currentFolder.ParentFolderID + "," + currentFolder.FolderID.PartitionID.PartitionIdOrOffset + ",'" + EscapeSqlValue(currentFolder.FolderID.PartitionID.ReaderId) + "','" + strFolderPath + "','" + currentFolder.LastAccess.ToString("yyyy-MM-dd HH:mm:ss") + "','" + currentFolder.Modified.ToString("yyyy-MM-dd HH:mm:ss") + "','" + strname + "','" + strushortname + "'," + 0 + ")";
        }

        /// <summary>
        /// To create a query string to create table for datarun attribute
        /// </summary>
        /// <returns>query string for creating datarun attribute table</returns>
        private string GetQueryForCreateDataRunAttributeTable()
        {
            // StartIndex holds the run's own Index; PreviousIndex and NextIndex link the runs of
            // one file, and CompleteId groups them, so a file's runs are read back by its
            // CompleteId and ordered by following the links.
            return @"CREATE TABLE DataRunAttribute(StartIndex BIGINT,LogicalVCNOffsetInCluster BIGINT,VCNOffset BIGINT,LogicalClusterLength BIGINT,ClusterLength BIGINT,PreviousIndex BIGINT,NextIndex BIGINT,OffsetRealtiveToPreviousOperation INT,CompleteId TEXT)";
        }

        /// <summary>
        /// To create a query string to create folder item table
        /// </summary>
        /// <returns>query string for creating folder item table</returns>
        private string GetQueryForUpdateFolderItemCountTable()
        {
            // A single-column table; each row is a folder node number written by
            // InsertIntoFolderItem.
            return @"CREATE TABLE FolderItem(ContainsItem BIGINT)";
        }


        /// <summary>
        /// To create a query string to insert datarun attribute data into database
        /// </summary>
        /// <param name="dataRunAttribute">datarun attribute object</param>
        /// <param name="p_strCompleteId">complete id of current file</param>
        /// <returns>query for inserting datarun attribute data into database</returns>
        private string GetQueryForInsertDataRunAttributeTable(DataRunAttribute dataRunAttribute, string p_strCompleteId)
        {
            // All run values are numbers concatenated as they are; only CompleteId is quoted and
            // escaped, and GUID text has no quotes, so escaping leaves it unchanged.
            return @"INSERT INTO DataRunAttribute(StartIndex,LogicalVCNOffsetInCluster,VCNOffset,LogicalClusterLength,ClusterLength,PreviousIndex,NextIndex,OffsetRealtiveToPreviousOperation,CompleteId) VALUES(" + dataRunAttribute.Index + "," + dataRunAttribute.LogicalVCNOffsetInCluster + "," + dataRunAttribute.VCNOffset + "," + dataRunAttribute.LogicalClusterLength + "," + dataRunAttribute.ClusterLength + "," + dataRunAttribute.PreviousIndex + "," + dataRunAttribute.NextIndex + "," + dataRunAttribute.OffsetRealtiveToPreviousOperation + ",'" + EscapeSqlValue(p_strCompleteId) + "')";
        }

        /// <summary>
        /// To get file data from database for specific media type
        /// </summary>
        /// <param name="p_fileExtension">file extension</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getFilesForSpecificMediaTypeFromDatabase(string[] p_fileExtension)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            string strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                // All query methods share _sqliteConnectionInstance and leave it open afterwards,
                // so later calls reuse it.
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // The first extension must exist, and an empty array throws here; the error is
                // logged and null is returned.
                strQuery = "select * from SysFile where `Name` like '%." + EscapeSqlValue(p_fileExtension[0]) + "'";

                // Each further extension adds an OR on the same column. For jpg and png the text
                // is select * from SysFile where `Name` like '%.jpg' or `Name` like '%.png'.
                // SQLite's LIKE ignores ASCII case, so IMG.JPG matches as well.
                for (int i = 1; i < p_fileExtension.Length; i++)
                    strQuery = strQuery + " or `Name` like '%." + EscapeSqlValue(p_fileExtension[i]) + "'";

                myCommand = new SQLiteCommand(strQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                // Fill puts the rows into one table of the new DataSet. If Fill itself fails, the
                // error is logged and the DataSet made just above is returned instead of null.
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data from database for specific media type
        /// </summary>
        /// <param name="p_fileExtension">file extension</param>
        /// <param name="p_readerID">reader id along with partition id</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getFilesForSpecificMediaTypeFromDatabase(string p_fileExtension, string p_readerID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // The extension must end Name after a dot, and the reader id is a second
                // condition; both values are quote-escaped.
                strQuery = new StringBuilder(@"select * from SysFile where Name like '%." + EscapeSqlValue(p_fileExtension) + "' AND ReaderID = '" + EscapeSqlValue(p_readerID) + "'");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                // If Open or query building threw before the command existed, there is nothing
                // to dispose, and the logged error stands.
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;

        }

        /// <summary>
        /// Counts every SysFile row in the connected file, across all readers and partitions.
        /// </summary>
        public int getAllFilesCountFromDatabase()
        {
            int count = 0;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                strQuery = new StringBuilder(@"select count(*) from SysFile");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                object result = myCommand.ExecuteScalar();

                // count(*) yields one row, so the null branch only covers an empty result; errors
                // leave count at 0.
                if (result == null)
                    count = 0;
                else
                    count = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
            }
            return count;

        }

        /// <summary>
        /// To get all file data from database 
        /// </summary>
        /// <returns>DataSet containing file data</returns>
        public DataSet getAllFilesForTreeeViewMediaFromDatabase()
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // Loads every SysFile row of the connected file into memory in one DataSet, with
                // no filter.
                strQuery = new StringBuilder(@"select * from SysFile");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all file data from database 
        /// </summary>
        /// <param name="readerID">reader id along with partition id</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getAllFilesForTreeeViewMediaFromDatabase(string readerID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // Same as the unfiltered load, limited to rows whose ReaderID equals this id
                // exactly.
                strQuery = new StringBuilder(@"select * from SysFile where ReaderID = '" + EscapeSqlValue(readerID) + "'");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all file data from database 
        /// </summary>
        /// <returns>DataSet containing file data</returns>
        public DataSet getAllFilesForTreeeViewMediaFromDatabase(int Limit, int Offset)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            string strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // LIMIT n OFFSET m skips m rows and returns up to n: Limit 100 and Offset 200 give
                // rows 201 to 300. No ORDER BY is given, so page order follows the order SQLite
                // returns rows in.
                strQuery = "select * from SysFile LIMIT " + Limit + " OFFSET " + Offset;
                myCommand = new SQLiteCommand(strQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To verify whether the reader id is present in the database or not
        /// </summary>
        /// <param name="readerID">reader id along with partition id</param>
        /// <returns>true or false</returns>
        public bool isReaderIDPresent(String readerID)
        {
            SQLiteConnection myConn = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            DataSet ds = null;

            // Unlike the other queries there is no try, so open or query errors reach the caller.
            myConn = _sqliteConnectionInstance;
            if (myConn.State != ConnectionState.Open)
                myConn.Open();

            // Presence is judged from SysFolder, not SysFile: a reader id counts as present once
            // any folder row carries it.
            StringBuilder strQuery = new StringBuilder(@"select * from SysFolder where ReaderID = '" + EscapeSqlValue(readerID) + "'");
            // The reader and command are closed before returning, so they hold no lock on the
            // database.
            using (myCommand = new SQLiteCommand(strQuery.ToString(), myConn))
            using (SQLiteDataReader sqlReader = myCommand.ExecuteReader())
                return sqlReader.HasRows;
        }

        /// <summary>
        /// To get file data for specific node number
        /// </summary>
        /// <param name="fileId">file id of current file</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getFileFromDataBase(FileID fileId)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // The node number is quoted, but FileNodeNumber has integer affinity, so '42'
                // still matches 42. The reader condition uses the ReaderID of the file's parent
                // folder id.
                strQuery = new StringBuilder(@"select * from SysFile where FileNodeNumber = '" + fileId.FileNodeNumber + "' and ReaderID = '" + EscapeSqlValue(fileId.ParentFolderID.ReaderID) + "'");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific node number and path
        /// </summary>
        /// <param name="fileId">file id of current file</param>
        /// <param name="FolderPath">path of current file</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getFileFromDataBase(FileID fileId, string FolderPath)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                strQuery = new StringBuilder(@"select * from SysFile where FileNodeNumber = '" + fileId.FileNodeNumber + "'");
                // Files match by node number, stored-form folder path, partition and reader.
                // StoredSqlValue strips quotes as the insert did, so a path saved as C:\its folder
                // is found from C:\it's folder.
                strQuery = new StringBuilder(@"select * from SysFile where FileNodeNumber = '" + fileId.FileNodeNumber + "' and FolderPath = '" + StoredSqlValue(FolderPath) + "'And PartitionID ='" + fileId.ParentFolderID.PartitionID.PartitionIdOrOffset + "' and ReaderID ='" + EscapeSqlValue(fileId.ParentFolderID.ReaderID) + "'");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific node number, path and partition offset
        /// </summary>
        /// <param name="fileId">file id of current file</param>
        /// <param name="FolderPath">path of current file</param>
        /// <param name="PartitionOffset">partition offset of current file</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getFileFromDataBase(FileID fileId, string FolderPath, string PartitionOffset)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                strQuery = new StringBuilder(@"select * from SysFile where FileNodeNumber = '" + fileId.FileNodeNumber + "'");
                // PartitionOffset is a string compared with the integer PartitionID column; it
                // matches when its text is the decimal number, e.g. 2048.
                strQuery = new StringBuilder(@"select * from SysFile where FileNodeNumber = '" + fileId.FileNodeNumber + "' and FolderPath = '" + StoredSqlValue(FolderPath) + "' and PartitionID = '" + EscapeSqlValue(PartitionOffset) + "'");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get datarun attribute data for specific completeid
        /// </summary>
        /// <param name="p_strCompleteId">complete id of current file</param>
        /// <returns>DataSet containing datarun attribute data</returns>
        public DataSet getDataRunAttributesFromDataBase(string p_strCompleteId)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Returns every data run written with this CompleteId, in no set order;
                // PreviousIndex and NextIndex give their sequence.
                strQuery = new StringBuilder(@"select * from DataRunAttribute where CompleteId = '" + EscapeSqlValue(p_strCompleteId) + "'");

                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file datas for specific folder node number
        /// </summary>
        /// <param name="p_objFolderID">folder node number of current folder</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getFolderFilesFromDataBase(FolderID p_objFolderID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Matches on parent node number only, so files under same-numbered folders of
                // other partitions or readers in this file come back together.
                strQuery = new StringBuilder(@"select * from SysFile where ParentFolderNodeNumber = '" + p_objFolderID.FolderNodeNumber + "'");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific folder node number and path
        /// </summary>
        /// <param name="p_objFolderID">folder node number of current folder</param>
        /// <param name="Path">path of current folder</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getFolderFilesFromDataBase(FolderID p_objFolderID, string Path)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // The subquery returns the folder's node number only when a SysFolder row has that
                // node and path, so the path acts as a check. If none matches, the subquery is
                // NULL and no files are returned; node 35 with path \docs gives the files under 35
                // only if folder 35 is stored with that path.
                strQuery = new StringBuilder(@"select * from SysFile where ParentFolderNodeNumber = (select FolderNodeNumber from SysFolder where FolderNodeNumber = " + p_objFolderID.FolderNodeNumber + " and FolderPath = '" + StoredSqlValue(Path) + "' )");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific folder node number, path and partition offset
        /// </summary>
        /// <param name="p_objFolderID">folder node number of current folder</param>
        /// <param name="Path">path of current folder</param>
        /// <param name="PartitionOffset">partition offset of current folder</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getFolderFilesFromDataBase(FolderID p_objFolderID, string Path, string PartitionOffset)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Both subqueries act as existence checks: the first yields PartitionOffset itself
                // when some folder in that partition has the path, the second yields the node
                // number when that folder exists. If either is NULL the result is empty; otherwise
                // files of that parent, partition and reader are returned.
                strQuery = new StringBuilder(@"select * from SysFile where PartitionID= (select PartitionID from SysFolder where PartitionID= '" + EscapeSqlValue(PartitionOffset) + "' and FolderPath = '" + StoredSqlValue(Path) + "') and ParentFolderNodeNumber = (select FolderNodeNumber from SysFolder where FolderNodeNumber = '" + p_objFolderID.FolderNodeNumber + "') and ReaderID = '" + EscapeSqlValue(p_objFolderID.ReaderID) + "';");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific folder node number, partition id
        /// </summary>
        /// <param name="p_objFolderID">folder node number of current folder</param>
        /// <param name="p_PartitionID">partition id of current folder</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getFolderFilesFromDataBase(FolderID p_objFolderID, List<PartitionId> p_PartitionID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;

            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // For partitions 2048 and 206848 this gives 2048,206848 for the IN list; an empty
                // list throws inside getPartitionIdCommaSeparated and the error is logged here.
                string strPartitionID = getPartitionIdCommaSeparated(p_PartitionID);

                strQuery = new StringBuilder("select * from SysFile where ParentFolderNodeNumber = '" + p_objFolderID.FolderNodeNumber + "' and PartitionID IN(" + strPartitionID + ")");

                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get item count for specific folder
        /// </summary>
        /// <param name="p_objFolderID">folder node number of current folder</param>
        /// <returns>item count</returns>
        public int getItemCount(FolderID p_objFolderID)
        {
            int itemsCount = 0;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // count(CompleteId) skips NULLs, but every insert writes a GUID there, so for rows
                // from this class it equals the row count.
                strQuery = new StringBuilder(@"select count(CompleteId) from SysFile where ParentFolderNodeNumber = '" + p_objFolderID.FolderNodeNumber + "'");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                object result = myCommand.ExecuteScalar();
                // Convert.ToInt32 turns the 64-bit count from SQLite into an int; errors leave the
                // count at 0.
                itemsCount = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
            }
            return itemsCount;
        }

        /// <summary>
        /// To get item count for specific folder, partition id
        /// </summary>
        /// <param name="p_objFolderID">folder node number of current folder</param>
        /// <param name="p_objPartitonID">partition id of current folder</param>
        /// <returns>item count</returns>
        public int getItemCount(FolderID p_objFolderID, PartitionId p_objPartitonID)
        {
            int itemsCount = 0;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Adds partition and reader to the parent match, so same-numbered folders of other
                // partitions or readers are not counted.
                strQuery = new StringBuilder(@"select count(CompleteId) from SysFile where ParentFolderNodeNumber = '" + p_objFolderID.FolderNodeNumber + "' AND PartitionID ='" + p_objPartitonID.PartitionIdOrOffset + "' AND ReaderID = '" + EscapeSqlValue(p_objFolderID.ReaderID) + "'");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                object result = myCommand.ExecuteScalar();
                itemsCount = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
            }
            return itemsCount;
        }

        /// <summary>
        /// To get file data for specific page range and node number list
        /// </summary>
        /// <param name="lowerPageBoundary">lower page boundary for pagination</param>
        /// <param name="rowsPerPage">maximum rows to be displayed for each page</param>
        /// <param name="p_fileNodeNumbers">file node numbers</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForSpecificMediaFileType(int lowerPageBoundary, int rowsPerPage, List<long> p_fileNodeNumbers)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            SQLiteDataReader deviceNameReader = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // For node numbers 5, 9 and 12 this gives 5,9,12. An empty list throws in
                // getFileNodeNumbersCommaSeparated, and the method logs it and returns null.
                string strFileNodeNumbers = getFileNodeNumbersCommaSeparated(p_fileNodeNumbers);

                // LIMIT a,b means skip a rows and return up to b: lowerPageBoundary 50 with
                // rowsPerPage 25 gives matches 51 to 75. With no ORDER BY, which rows land on a
                // page follows the order SQLite returns them in.
                strQuery = new StringBuilder(@"select * from SysFile where  FileNodeNumber IN(" + strFileNodeNumbers + ") LIMIT " + lowerPageBoundary + "," + rowsPerPage);
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
                // Returning inside try still runs finally, which disposes the command and adapter;
                // the filled DataSet does not depend on them.
                return ds;


            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific page range and node number list
        /// </summary>
        /// <param name="lowerPageBoundary">lower page boundary for pagination</param>
        /// <param name="rowsPerPage">maximum rows to be displayed for each page</param>
        /// <param name="p_fileNodeNumbers">file node numbers</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForSpecificMediaFileType(int lowerPageBoundary, int rowsPerPage, long[] p_fileNodeNumbers)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            SQLiteDataReader deviceNameReader = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // The array overload joins with string.Join, so an empty array produces an empty
                // IN list instead of throwing in the builder.
                string strFileNodeNumbers = getFileNodeNumbersCommaSeparated(p_fileNodeNumbers);

                strQuery = new StringBuilder(@"select * from SysFile where  FileNodeNumber IN(" + strFileNodeNumbers + ") LIMIT " + lowerPageBoundary + "," + rowsPerPage);
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
                return ds;


            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific page range, node number list and sorting order
        /// </summary>
        /// <param name="lowerPageBoundary">lower page boundary for pagination</param>
        /// <param name="rowsPerPage">maximum rows to be displayed for each page</param>
        /// <param name="p_fileNodeNumbers">file node numbers</param>
        /// <param name="p_ColName">column name</param>
        /// <param name="p_SortOrder">sorting order</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForSpecificMediaFileType(int lowerPageBoundary, int rowsPerPage, long[] p_fileNodeNumbers, string p_ColName, string p_SortOrder)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            SQLiteDataReader deviceNameReader = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                string strFileNodeNumbers = getFileNodeNumbersCommaSeparated(p_fileNodeNumbers);

                // SafeColumnName and SafeSortOrder reduce the caller's text to a plain column name
                // and ASC or DESC, or to empty text. An empty column leaves ORDER BY with nothing
                // to sort on, the statement fails and the error is logged. COLLATE NOCASE sorts
                // ASCII letters without regard to case.
                strQuery = new StringBuilder(@"select * from SysFile where  FileNodeNumber IN(" + strFileNodeNumbers + ") ORDER BY " + SafeColumnName(p_ColName) + " COLLATE NOCASE " + SafeSortOrder(p_SortOrder) + " LIMIT " + lowerPageBoundary + "," + rowsPerPage);
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
                return ds;


            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();

            }
            return ds;
        }

        /// <summary>
        /// To get file data count for specific node number list
        /// </summary>
        /// <param name="p_fileNodeNumber">file node numbers</param>
        /// <returns>file data count</returns>
        public int getFileCountForSelectedFileType(List<long> p_fileNodeNumber)
        {
            int count = 0;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            string strquery = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // Counts matching rows by node number only, across all readers and partitions in
                // the connected file.
                string strFileNodeNumbers = getFileNodeNumbersCommaSeparated(p_fileNodeNumber);
                strquery = @"select count(FileNodeNumber) from SysFile where  FileNodeNumber IN(" + strFileNodeNumbers + ")";
                myCommand = new SQLiteCommand(strquery, myConn);
                object result = myCommand.ExecuteScalar();
                count = Convert.ToInt32(result);


            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
            }
            return count;
        }

        /// <summary>
        /// To get file data count for specific reader id and node number list
        /// </summary>
        /// <param name="p_fileNodeNumber">reader ids with file node numbers</param>
        /// <returns>file data count</returns>
        public int getFileCountForSelectedFileType(List<KeyValuePair<string, long>> p_fileNodeNumber)
        {
            int count = 0;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            string strquery = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                string strFinalQuery = @"Select count(*) from (Select * from SysFile ";

                var arrKeyValue = p_fileNodeNumber.AsEnumerable();
                // Pairs are grouped by reader id, and each group becomes one SELECT limited to
                // that reader and its node numbers. An empty pair list makes no SELECT at all, so
                // the cut below finds no capital U, Substring throws, and 0 is returned.
                var arrGroupKey = arrKeyValue.GroupBy(r => r.Key);
                foreach (var item in arrGroupKey)
                {
                    string key = item.Key;
                    var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                    var strFileNoNumber = getFileNodeNumbersCommaSeparated(arrGetValue);
                    // Each pass ends with UNION ALL Select * from SysFile, ready for the next
                    // group; the last such tail is cut off after the loop.
                    strFinalQuery = strFinalQuery + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND FileNodeNumber IN(" + strFileNoNumber + ") UNION ALL Select * from SysFile ";
                }

                // The last capital U is the one in the final UNION, since nothing after it holds
                // one, so Substring drops the dangling select. Reader A with nodes 1,2 and reader
                // B with 7 give Select count(*) from (Select * from SysFile where  ReaderID = 'A'
                // AND FileNodeNumber IN(1,2) UNION ALL Select * from SysFile where  ReaderID = 'B'
                // AND FileNodeNumber IN(7) , closed by the ) added next.
                string strFormat = strFinalQuery.Substring(0, strFinalQuery.LastIndexOf('U'));

                strFormat = strFormat + ")";

                strQuery = new StringBuilder(strFormat);

                myCommand = new SQLiteCommand(strFormat, myConn);
                object result = myCommand.ExecuteScalar();
                count = Convert.ToInt32(result);


            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();

            }
            return count;
        }

        /// <summary>
        /// To get file data for specific page range and folder node number
        /// </summary>
        /// <param name="lowerPageBoundary">lower page boundary for pagination</param>
        /// <param name="rowsPerPage">maximum rows to be displayed for each page</param>
        /// <param name="folderID">folder node number</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForFolder(int lowerPageBoundary, int rowsPerPage, FolderID folderID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Same parent-only match as getFolderFilesFromDataBase, paged with LIMIT
                // offset,count and no partition or reader filter.
                strQuery = new StringBuilder(@"select * from SysFile where ParentFolderNodeNumber = '" + folderID.FolderNodeNumber + "' LIMIT " + lowerPageBoundary + "," + rowsPerPage);

                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific page range, folder node number and partition id
        /// </summary>
        /// <param name="lowerPageBoundary">lower page boundary for pagination</param>
        /// <param name="rowsPerPage">maximum rows to be displayed for each page</param>
        /// <param name="folderID">folder node number</param>
        /// <param name="p_PartitionID">partition id</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForFolder(int lowerPageBoundary, int rowsPerPage, FolderID folderID, PartitionId p_PartitionID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Parent, partition and reader together select one folder's files; the LIMIT then
                // pages them, 0,100 giving the first hundred.
                strQuery = new StringBuilder(@"select * from SysFile where ParentFolderNodeNumber = '" + folderID.FolderNodeNumber + "' AND PartitionID ='" + p_PartitionID.PartitionIdOrOffset + "' AND ReaderID='" + EscapeSqlValue(folderID.ReaderID) + "' LIMIT " + lowerPageBoundary + "," + rowsPerPage);

                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific page range and folder node number and sorting order
        /// </summary>
        /// <param name="lowerPageBoundary">lower page boundary for pagination</param>
        /// <param name="rowsPerPage">maximum rows to be displayed for each page</param>
        /// <param name="folderID">folder node number</param>
        /// <param name="p_ColName">column name</param>
        /// <param name="p_SortOrder">sorting order</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForFolder(int lowerPageBoundary, int rowsPerPage, FolderID folderID, string p_ColName, string p_SortOrder)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Sorted by the checked column without regard to case before the LIMIT, so pages
                // follow that sort rather than storage order.
                strQuery = new StringBuilder(@"select * from SysFile where ParentFolderNodeNumber = '" + folderID.FolderNodeNumber + "' ORDER BY " + SafeColumnName(p_ColName) + " COLLATE NOCASE " + SafeSortOrder(p_SortOrder) + " LIMIT " + lowerPageBoundary + "," + rowsPerPage);

                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all folders
        /// </summary>
        /// <param name="readerID">reader id along with partition id</param>
        /// <returns>DataSet containing folder data</returns>
        public DataSet getAllFoldersFromDatabase(string readerID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Every folder row for the reader id, across all its partitions.
                strQuery = new StringBuilder(@"select * from SysFolder where ReaderID = '" + EscapeSqlValue(readerID) + "'");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all folders
        /// </summary>
        /// <returns>DataSet containing folder data</returns>
        public DataSet getAllFoldersFromDatabase()
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Every SysFolder row in the connected file, across readers and partitions.
                strQuery = new StringBuilder(@"select * from SysFolder");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all folder node number
        /// </summary>
        /// <returns>DataSet containing folder data</returns>
        public DataSet getAllFoldersNodeNumberFromDatabase()
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Only the FolderNodeNumber column, for callers that need the set of folder ids
                // without the other columns.
                strQuery = new StringBuilder(@"select FolderNodeNumber from SysFolder");
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To update folder table
        /// </summary>
        /// <param name="p_FolderID">folder node number of current folder</param>
        public void updateFolderTable(Int64 p_FolderID)
        {

            try
            {
                // The update is queued, not run, so until the queue is flushed IsContainsItem
                // still reads 0 for this folder in queries.
                string strQuery = @"UPDATE SysFolder SET IsContainsItem = 1 where FolderNodeNumber = " + p_FolderID.ToString();

                _lstUpdateQuery.Add(strQuery);

                // Same equality threshold as Insert, applied to the update queue, which is flushed
                // separately from the insert queue.
                if (_lstUpdateQuery.Count == _TransactionSize)
                {
                    // A batch that failed is kept and tried again with the next flush.
                    if (RunTransaction(_lstUpdateQuery))
                        _lstUpdateQuery.Clear();
                }

                // A folder id of -100 forces the queued updates to run, including the UPDATE for
                // -100 itself, and the list is cleared after them.
                if (p_FolderID == -100 && RunTransaction(_lstUpdateQuery))
                    _lstUpdateQuery.Clear();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// To insert into folder item table
        /// </summary>
        /// <param name="p_FolderID">folder node number of current folder</param>
        public void InsertIntoFolderItem(Int64 p_FolderID)
        {

            try
            {
                // Rows go into FolderItem, the table GetQueryForUpdateFolderItemCountTable
                // describes and CreateDatabaseSchema makes.
                string strQuery = @"INSERT INTO FolderItem VALUES(" + p_FolderID.ToString() + ")";

                // Shares _lstUpdateQuery with updateFolderTable, so FolderItem inserts and folder
                // updates run in one batch in the order they were queued.
                _lstUpdateQuery.Add(strQuery);

                if (_lstUpdateQuery.Count == _TransactionSize)
                {
                    if (RunTransaction(_lstUpdateQuery))
                        _lstUpdateQuery.Clear();
                }

                // The -100 sentinel behaves as in updateFolderTable. It flushes the shared update
                // list, its own INSERT of -100 included, and clears it.
                if (p_FolderID == -100 && RunTransaction(_lstUpdateQuery))
                    _lstUpdateQuery.Clear();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// To get all folder item contents
        /// </summary>
        /// <param name="p_currentPartitionID">current partition id</param>
        /// <param name="p_ScanType">scan type</param>
        /// <returns>DataSet containing folder item contents</returns>
        public DataSet getAllFolderItemContent(PartitionId p_currentPartitionID, ScanType p_ScanType)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            string strQuery = null;

            try
            {
                // Reconnects to the partition and scan-type file on every call, so the shared
                // connection stays pointed there afterwards and later methods read that file.
                getDataBaseConnection(p_currentPartitionID, p_ScanType);

                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Returns the folder ids in one column, including the -100 row that the flushing
                // call to InsertIntoFolderItem writes.
                strQuery = "select ContainsItem from FolderItem";
                myCommand = new SQLiteCommand(strQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all folder item contents
        /// </summary>
        /// <param name="p_ReaderID">reader id along with partition id</param>
        /// <returns>DataSet containing folder item contents</returns>
        public DataSet getAllFolderItemContent(string p_ReaderID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            string strQuery = null;

            try
            {
                // Reads FolderItem from whichever file is currently connected; no reconnect is
                // done here.
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                strQuery = "select ContainsItem from FolderItem";
                myCommand = new SQLiteCommand(strQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get node number of root folder
        /// </summary>
        /// <param name="p_currentPartitionID">current partition id</param>
        /// <param name="p_ScanType">scan type</param>
        /// <returns>node number of root folder</returns>
        public Int64 getRootFolder(PartitionId p_currentPartitionID, ScanType p_ScanType)
        {
            Int64 fdr = 0;
            string strquery = null;
            SQLiteConnection myConn = null;
            SQLiteCommand myCommand = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                // Connects only when there is no connection object at all; a connection to another
                // file is used as it is.
                if (myConn == null)
                {
                    getDataBaseConnection(p_currentPartitionID, p_ScanType);
                    myConn = _sqliteConnectionInstance;
                }

                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // The root is the folder that is its own parent. ExecuteScalar takes the first
                // column of the first row, so with several such folders the first one SQLite
                // returns is used.
                strquery = "Select FolderNodeNumber from SysFolder where ParentFolderNodeNumber=FolderNodeNumber";
                myCommand = new SQLiteCommand(strquery, myConn);
                object obj = myCommand.ExecuteScalar();
                // No root row gives null and the method returns 0 at once; finally still disposes
                // the command.
                if (obj == null)
                {
                    return 0;
                }
                // The value is parsed from its text form; errors are logged and leave fdr at 0, so
                // 0 stands both for no root and for failure.
                fdr = Int64.Parse(obj.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
            }
            return fdr;
        }

        /// <summary>
        /// To get node number of root folder
        /// </summary>
        /// <param name="ReaderID">reader id along with partition id</param>
        /// <param name="p_currentPartitionID">current partition id</param>
        /// <returns>node number of root folder</returns>
        public Int64 getRootFolder(String ReaderID, PartitionId p_currentPartitionID)
        {
            Int64 fdr = 0;
            string strquery = null;
            SQLiteConnection myConn = null;
            SQLiteCommand myCommand = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn == null)
                {
                    getDataBaseConnection(ReaderID);
                    myConn = _sqliteConnectionInstance;
                }

                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Restricted to one partition, so roots of other partitions stored in the same
                // file are not picked.
                strquery = "Select FolderNodeNumber from SysFolder where PartitionID=" + p_currentPartitionID.PartitionIdOrOffset + " and ParentFolderNodeNumber = FolderNodeNumber";
                myCommand = new SQLiteCommand(strquery, myConn);
                object obj = myCommand.ExecuteScalar();
                // There is no null check here: with no root row obj.ToString throws, the error is
                // logged and 0 is returned, the same value the other overload gives.
                fdr = Int64.Parse(obj.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
            }
            return fdr;
        }

        /// <summary>
        /// To get the node number of root folder
        /// </summary>
        /// <param name="p_currentPartitionID">current partition id</param>
        /// <param name="p_ScanType">scan type</param>
        /// <param name="foldeNumber">folder node number to be excluded</param>
        /// <returns>node number of root folder</returns>
        public Int64 getRootFolderCrossFormatedPartition(PartitionId p_currentPartitionID, ScanType p_ScanType, Int64 foldeNumber)
        {
            Int64 fdr = 0;
            string strquery = null;
            SQLiteConnection myConn = null;
            SQLiteCommand myCommand = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn == null)
                {
                    getDataBaseConnection(p_currentPartitionID, p_ScanType);
                    myConn = _sqliteConnectionInstance;
                }

                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Finds a self-parented folder other than foldeNumber. With roots 5 and 11 in the
                // file, foldeNumber 5 gives 11; with only root 5 the result is 0.
                strquery = "Select FolderNodeNumber from SysFolder where ParentFolderNodeNumber=FolderNodeNumber and ParentFolderNodeNumber!=" + foldeNumber;
                myCommand = new SQLiteCommand(strquery, myConn);
                object obj = myCommand.ExecuteScalar();
                if (obj == null)
                {
                    return 0;
                }

                fdr = Int64.Parse(obj.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
            }
            return fdr;
        }

        /// <summary>
        /// To get the node number of root folder
        /// </summary>
        /// <param name="p_ReaderID">reader id along with partition id</param>
        /// <param name="foldeNumber">folder node number to be excluded</param>
        /// <returns>node number of root folder</returns>
        public Int64 getRootFolderCrossFormatedPartition(string p_ReaderID, Int64 foldeNumber)
        {
            Int64 fdr = 0;
            string strquery = null;
            SQLiteConnection myConn = null;
            SQLiteCommand myCommand = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn == null)
                {
                    getDataBaseConnection(p_ReaderID);
                    myConn = _sqliteConnectionInstance;
                }

                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Same query as the partition overload; only the connect-on-null step differs,
                // using the reader-id file name.
                strquery = "Select FolderNodeNumber from SysFolder where ParentFolderNodeNumber=FolderNodeNumber and ParentFolderNodeNumber!=" + foldeNumber;
                myCommand = new SQLiteCommand(strquery, myConn);
                object obj = myCommand.ExecuteScalar();
                if (obj == null)
                {
                    return 0;
                }

                fdr = Int64.Parse(obj.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
            }
            return fdr;
        }

        /// <summary>
        /// To get folder data for child folders from specific node number, database connection for current partition id and scan type
        /// </summary>
        /// <param name="p_FolderID">folder node number</param>
        /// <param name="p_currentPartitionID">current partition id</param>
        /// <param name="p_ScanType">scan type</param>
        /// <returns>DataSet containing folder data</returns>
        public DataSet getAllChildFolderItem(Int64 p_FolderID, PartitionId p_currentPartitionID, ScanType p_ScanType)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            string strquery = null;

            try
            {
                myConn = _sqliteConnectionInstance;
                myConn = _sqliteConnectionInstance;
                if (myConn == null)
                {
                    getDataBaseConnection(p_currentPartitionID, p_ScanType);
                    myConn = _sqliteConnectionInstance;
                }

                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Child folders of p_FolderID. A root is its own parent, so asking for the root's
                // children also returns the root row itself.
                strquery = "Select * from SysFolder where ParentFolderNodeNumber=" + p_FolderID;
                myCommand = new SQLiteCommand(strquery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get folder data for child folders from specific node number and reader id of database
        /// </summary>
        /// <param name="p_FolderID">folder node number</param>
        /// <param name="p_ReaderID">reader id along with partition id</param>
        /// <returns>DataSet containing folder data</returns>
        public DataSet getAllChildFolderItem(Int64 p_FolderID, String p_ReaderID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            string strquery = null;

            try
            {
                myConn = _sqliteConnectionInstance;
                myConn = _sqliteConnectionInstance;
                if (myConn == null)
                {
                    getDataBaseConnection(p_ReaderID);
                    myConn = _sqliteConnectionInstance;
                }

                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Same query as the partition overload; with no connection it connects by reader
                // id instead.
                strquery = "Select * from SysFolder where ParentFolderNodeNumber=" + p_FolderID;
                myCommand = new SQLiteCommand(strquery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get folder data for child folders from specific node number and reader id along with partition id of database
        /// </summary>
        /// <param name="p_FolderID">folder node number</param>
        /// <param name="p_ReaderID">reader id along with partition id</param>
        /// <param name="p_currentPartitionID">partition id</param>
        /// <returns>DataSet containing folder data</returns>
        public DataSet getAllChildFolderItem(Int64 p_FolderID, String p_ReaderID, PartitionId p_currentPartitionID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            string strquery = null;

            try
            {
                myConn = _sqliteConnectionInstance;
                myConn = _sqliteConnectionInstance;
                if (myConn == null)
                {
                    getDataBaseConnection(p_ReaderID);
                    myConn = _sqliteConnectionInstance;
                }

                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Adds the partition to the parent match, so same-numbered folders of other
                // partitions in this file are left out.
                strquery = "Select * from SysFolder where ParentFolderNodeNumber=" + p_FolderID + " and PartitionID=" + p_currentPartitionID.PartitionIdOrOffset;
                myCommand = new SQLiteCommand(strquery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get folder data for child folders from specific node number
        /// </summary>
        /// <param name="p_FolderID">folder node number</param>
        /// <returns>DataSet containing folder data</returns>
        public DataSet getAllChildFolderItem(Int64 p_FolderID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            string strquery = null;

            try
            {
                myConn = _sqliteConnectionInstance;

                myConn = _sqliteConnectionInstance;
                // This overload has no connect-on-null step, so with no connection the State read
                // throws and the error is logged.
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                strquery = "Select * from SysFolder where ParentFolderNodeNumber=" + p_FolderID;
                myCommand = new SQLiteCommand(strquery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }





        #region New Methods

        /// <summary>
        /// To get file data for a page based on the page boundary values and search parameters
        /// </summary>
        /// <param name="lowerPageBoundary">lower boundary value</param>
        /// <param name="rowsPerPage">number of rows to be displayed in a page</param>
        /// <param name="p_ObjSearch">search reader params</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForFolder(int lowerPageBoundary, int rowsPerPage, SearchReaderParams p_ObjSearch)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            string baseQuery = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // FoldersToSearch must be a List<object> holding SysFolder items; another list or
                // item type throws on the casts and the error is logged.
                List<SysFolder> lstObject = new List<SysFolder>();
                string sql = "Select * from SysFile ";
                foreach (var item in (List<object>)p_ObjSearch.FoldersToSearch)
                {
                    SysFolder obje = (SysFolder)item;
                    lstObject.Add(obje);
                }
                
                // Folders are reduced to (reader id, node number) pairs and grouped by reader, so
                // each reader gets one SELECT over its own folder numbers.
                var arrtoGroup = lstObject.AsEnumerable().Select(r => new KeyValuePair<string, Int64>(r.FolderID.ReaderID, r.FolderID.FolderNodeNumber)).ToList();
                var arrKeyValue = arrtoGroup.AsEnumerable();
                var arrGroupKey = arrKeyValue.GroupBy(r => r.Key);


                // Each filter type builds one SELECT per reader, joined by UNION ALL; a filter
                // type outside these four leaves baseQuery null.
                if (p_ObjSearch.FilterType == SearchFilterType.SearchByName)
                {
                    foreach (var item in arrGroupKey)
                    {
                        string key = item.Key;
                        var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                        var strFolders = getFileNodeNumbersCommaSeparated(arrGetValue);
                        // Only quotes are removed, so '%' and '_' typed by the user still act as
                        // LIKE wildcards. The text is trimmed at both ends first.
                        sql = sql + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND ParentFolderNodeNumber IN(" + strFolders + ") AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%') UNION ALL Select * from SysFile ";
                    }
                    // Cuts the trailing UNION ALL Select * from SysFile left by the last pass.
                    // With no folders there is no capital U, LastIndexOf returns -1, and Substring
                    // throws, which is logged.
                    string strFormat = sql.Substring(0, sql.LastIndexOf('U'));
                    // LIMIT after a UNION ALL applies to the combined result, so paging spans all
                    // readers together: 0,50 gives the first 50 matches over every reader.
                    baseQuery = strFormat + " LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                }
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByCreated)
                {
                    
                    foreach (var item in arrGroupKey)
                    {
                        string key = item.Key;
                        var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                        var strFolders = getFileNodeNumbersCommaSeparated(arrGetValue);
                        // From is inclusive and To exclusive. Both are formatted like the stored
                        // dates, so the text comparison follows time order: From at midnight of
                        // one day and To at midnight of the next cover exactly that day.
                        sql = sql + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND ParentFolderNodeNumber IN(" + strFolders +" ) AND Created >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Created < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%') UNION ALL Select * from SysFile ";
                    }
                    string strFormat = sql.Substring(0, sql.LastIndexOf('U'));

                    baseQuery = strFormat + " LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                }
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByAccessed)
                {
                    foreach (var item in arrGroupKey)
                    {
                        string key = item.Key;
                        var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                        var strFolders = getFileNodeNumbersCommaSeparated(arrGetValue);
                        // Same shape as the created-date search, with LastAccess as the compared
                        // column.
                        sql = sql + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND ParentFolderNodeNumber IN(" + strFolders + " ) AND LastAccess >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND LastAccess < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%') UNION ALL Select * from SysFile ";
                    }
                    string strFormat = sql.Substring(0, sql.LastIndexOf('U'));
                    baseQuery = strFormat + " LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                }
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByModified)
                {
                    foreach (var item in arrGroupKey)
                    {
                        string key = item.Key;
                        var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                        var strFolders = getFileNodeNumbersCommaSeparated(arrGetValue);
                        // Same shape again, comparing the Modified column.
                        sql = sql + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND ParentFolderNodeNumber IN(" + strFolders + " ) AND Modified >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Modified < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%') UNION ALL Select * from SysFile ";
                    }
                    string strFormat = sql.Substring(0, sql.LastIndexOf('U'));
                    baseQuery = strFormat + " LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                }

                myCommand = new SQLiteCommand(baseQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all page of file data for a folder based on the folder node number
        /// </summary>
        /// <param name="p_ObjFolderID">folder node number</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getAllPageOfFilesForFolder(FolderID p_ObjFolderID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // All files whose parent node matches, on every partition and reader in the file,
                // with no paging.
                strQuery = new StringBuilder(@"select * from SysFile where ParentFolderNodeNumber = '" + p_ObjFolderID.FolderNodeNumber + "'");

                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all page of file data for a folder based on the folder node number and partition ids
        /// </summary>
        /// <param name="p_ObjFolderID">folder node number</param>
        /// <param name="p_PartitionID">partition ids</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getAllPageOfFilesForFolder(FolderID p_ObjFolderID, List<PartitionId> p_PartitionID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Parent match restricted to the listed partitions; an empty partition list throws
                // while the IN text is built, and the error is logged.
                string strPartitionID = getPartitionIdCommaSeparated(p_PartitionID);
                strQuery = new StringBuilder(@"select * from SysFile where ParentFolderNodeNumber = '" + p_ObjFolderID.FolderNodeNumber + "' AND PartitionID IN (" + strPartitionID + ")");

                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all page of file data for a folder based on the folder node number and partition id
        /// </summary>
        /// <param name="p_ObjFolderID">folder node number</param>
        /// <param name="p_PartitionID">partition id</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getAllPageOfFilesForFolder(FolderID p_ObjFolderID, PartitionId p_PartitionID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // Partition, parent and reader together pick one folder's files, returned all at
                // once rather than as a page.
                strQuery = new StringBuilder(@"select * from SysFile where PartitionID ='" + p_PartitionID.PartitionIdOrOffset + "' AND ParentFolderNodeNumber = '" + p_ObjFolderID.FolderNodeNumber + "' AND ReaderID = '" + EscapeSqlValue(p_ObjFolderID.ReaderID) + "'");

                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for a page based on the page boundary values and search parameters with sorting order
        /// </summary>
        /// <param name="lowerPageBoundary">lower boundary value</param>
        /// <param name="rowsPerPage">number of rows to be displayed in a page</param>
        /// <param name="p_ObjSearch">search reader params</param>
        /// <param name="p_strColName">column name</param>
        /// <param name="strOrder">sorting order</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForFolder(int lowerPageBoundary, int rowsPerPage, SearchReaderParams p_ObjSearch, string p_strColName, string strOrder)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            string baseQuery = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // Folder numbers from all readers are merged into one IN list; unlike the grouped
                // overload, there is no ReaderID condition here.
                string strFolders = getFoldersCommaSeparated((List<object>)p_ObjSearch.FoldersToSearch);
                // Element [0] needs at least one folder; an empty list has already thrown in
                // getFoldersCommaSeparated just above.
                SysFolder itemObj = (SysFolder)((List<object>)p_ObjSearch.FoldersToSearch)[0];
                string strPartitionID = itemObj.FolderID.PartitionID.PartitionIdOrOffset.ToString();
                // Spaces at both ends are trimmed and quotes stripped; a null TextToSearch throws
                // here and the error is logged.
                string strSearchText = StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd());
                // Column and order are checked once and reused by whichever branch runs.
                string strColName = SafeColumnName(p_strColName);
                string strSortOrder = SafeSortOrder(strOrder);
                // Each branch pairs the name filter with at most one date column, then sorts
                // without regard to case and pages with LIMIT offset,count.
                if (p_ObjSearch.FilterType == SearchFilterType.SearchByName)
                    baseQuery = @"select * from SysFile where  ParentFolderNodeNumber IN ( " + strFolders + " ) AND (Name LIKE '%" + strSearchText + "%') ORDER BY " + strColName + " COLLATE NOCASE " + strSortOrder + " LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByCreated)
                    baseQuery = @"select * from SysFile where  ParentFolderNodeNumber IN ( " + strFolders + " ) AND Created >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Created < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + strSearchText + "%') ORDER BY " + strColName + " COLLATE NOCASE " + strSortOrder + " LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByAccessed)
                    baseQuery = @"select * from SysFile where   ParentFolderNodeNumber IN ( " + strFolders + " ) AND LastAccess >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND LastAccess < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + strSearchText + "%') ORDER BY " + strColName + " COLLATE NOCASE " + strSortOrder + " LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByModified)
                    baseQuery = @"select * from SysFile where ParentFolderNodeNumber IN ( " + strFolders + " ) AND Modified >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Modified < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + strSearchText + "%') ORDER BY " + strColName + " COLLATE NOCASE " + strSortOrder + " LIMIT " + lowerPageBoundary + "," + rowsPerPage;

                myCommand = new SQLiteCommand(baseQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for folders based on the search parameters
        /// </summary>
        /// <param name="p_ObjSearch">search reader params</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForFolder(SearchReaderParams p_ObjSearch)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            string baseQuery = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // No paging and no sort: every match across the listed folders of all readers is
                // returned.
                string strFolders = getFoldersCommaSeparated((List<object>)p_ObjSearch.FoldersToSearch);
                if (p_ObjSearch.FilterType == SearchFilterType.SearchByName)
                    baseQuery = @"select * from SysFile where   ParentFolderNodeNumber IN ( " + strFolders + " ) AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%')";
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByCreated)
                    baseQuery = @"select * from SysFile where  ParentFolderNodeNumber IN ( " + strFolders + " ) AND Created >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Created < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%')";
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByAccessed)
                    baseQuery = @"select * from SysFile where   ParentFolderNodeNumber IN ( " + strFolders + " ) AND LastAccess >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND LastAccess < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%')";

                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByModified)
                    baseQuery = @"select * from SysFile where  ParentFolderNodeNumber IN ( " + strFolders + " ) AND Modified >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Modified < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%')";

                myCommand = new SQLiteCommand(baseQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To convert list of folderids from object to comma seperated string 
        /// </summary>
        /// <param name="list">folder id object</param>
        /// <returns>comma seperated folder node numbers</returns>
        private string getFoldersCommaSeparated(List<object> list)
        {
            string strConcatFolderids = null;
            char[] trimChar = { ',' };
            try
            {

                // Appends each folder's node number and a comma; folders 5, 9 and 12 give 5,9,12
                // once the trailing comma is trimmed.
                foreach (object item in list)
                {
                    // A non-SysFolder item throws here; the catch logs it and the numbers gathered
                    // before it are still returned.
                    SysFolder itemObject = (SysFolder)item;
                    strConcatFolderids = strConcatFolderids + itemObject.FolderID.FolderNodeNumber + ",";
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            // An empty list, or a failure on the first item, leaves the string null, and TrimEnd
            // then throws outside the try, so the caller's catch handles it.
            return strConcatFolderids.TrimEnd(trimChar);
        }

        /// <summary>
        /// To get item count for specific search filter type and text
        /// </summary>
        /// <param name="p_ObjSearch">search reader params</param>
        /// <returns>item count</returns>
        public int getItemCount(SearchReaderParams p_ObjSearch)
        {
            int itemsCount = 0;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            string baseQuery = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // Counts across all readers' folders in one IN list, with the same filters as the
                // unsorted search.
                string strFolders = getFoldersCommaSeparated((List<object>)p_ObjSearch.FoldersToSearch);

                SysFolder itemObj = (SysFolder)((List<object>)p_ObjSearch.FoldersToSearch)[0];
                string strPartitionID = itemObj.FolderID.PartitionID.PartitionIdOrOffset.ToString();
                if (p_ObjSearch.FilterType == SearchFilterType.SearchByName)
                    baseQuery = @"select count(CompleteId) from SysFile where ParentFolderNodeNumber IN ( " + strFolders + " ) AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%')";
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByCreated)
                    baseQuery = @"select count(CompleteId) from SysFile where ParentFolderNodeNumber IN ( " + strFolders + " ) AND Created >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Created < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%')";
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByAccessed)
                    baseQuery = @"select count(CompleteId) from SysFile where ParentFolderNodeNumber IN ( " + strFolders + " ) AND LastAccess >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND LastAccess < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%')";
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByModified)
                    baseQuery = @"select count(CompleteId) from SysFile where  ParentFolderNodeNumber IN ( " + strFolders + " ) AND Modified >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Modified < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%')";

                myCommand = new SQLiteCommand(baseQuery, myConn);
                object result = myCommand.ExecuteScalar();
                // Errors from the casts, an empty list or the query leave the count at 0.
                itemsCount = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
            }
            return itemsCount;
        }

        /// <summary>
        /// To get file data for specific page range, folder node number and partition ids
        /// </summary>
        /// <param name="lowerPageBoundary">lower page boundary for pagination</param>
        /// <param name="rowsPerPage">maximum rows to be displayed for each page</param>
        /// <param name="folderID">folder node number</param>
        /// <param name="p_PartitionID">partition ids</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForFolder(int lowerPageBoundary, int rowsPerPage, FolderID folderID, List<PartitionId> p_PartitionID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                string strPartitionID = getPartitionIdCommaSeparated(p_PartitionID);
                // Parent node within the listed partitions, one page at a time: 100,50 skips 100
                // matches and returns up to 50.
                strQuery = new StringBuilder(@"select * from SysFile where ParentFolderNodeNumber = '" + folderID.FolderNodeNumber + "' AND PartitionID IN(" + strPartitionID + ") LIMIT " + lowerPageBoundary + "," + rowsPerPage);

                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific page range, folder node number and partition ids with sorting order
        /// </summary>
        /// <param name="lowerPageBoundary">lower page boundary for pagination</param>
        /// <param name="rowsPerPage">maximum rows to be displayed for each page</param>
        /// <param name="folderID">folder node number</param>
        /// <param name="p_ColName">column name</param>
        /// <param name="p_SortOrder">sorting order</param>
        /// <param name="p_PartitionID">partition ids</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForFolder(int lowerPageBoundary, int rowsPerPage, FolderID folderID, string p_ColName, string p_SortOrder, List<PartitionId> p_PartitionID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                string strPartitionID = getPartitionIdCommaSeparated(p_PartitionID);
                // The sort is applied before LIMIT, so each page is a slice of the fully sorted
                // set.
                strQuery = new StringBuilder(@"select * from SysFile where ParentFolderNodeNumber = '" + folderID.FolderNodeNumber + "' AND PartitionID IN(" + strPartitionID + ") ORDER BY " + SafeColumnName(p_ColName) + " COLLATE NOCASE " + SafeSortOrder(p_SortOrder) + " LIMIT " + lowerPageBoundary + "," + rowsPerPage);

                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific page range, folder node number and partition id with sorting order
        /// </summary>
        /// <param name="lowerPageBoundary">lower page boundary for pagination</param>
        /// <param name="rowsPerPage">maximum rows to be displayed for each page</param>
        /// <param name="folderID">folder node number</param>
        /// <param name="p_ColName">column name</param>
        /// <param name="p_SortOrder">sorting order</param>
        /// <param name="p_PartitionID">partition id</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForFolder(int lowerPageBoundary, int rowsPerPage, FolderID folderID, string p_ColName, string p_SortOrder, PartitionId p_PartitionID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();
                // A single partition and no reader condition, with the same sorted LIMIT paging as
                // the other overloads.
                strQuery = new StringBuilder(@"select * from SysFile where  PartitionID ='" + p_PartitionID.PartitionIdOrOffset + "' AND ParentFolderNodeNumber = '" + folderID.FolderNodeNumber + "' ORDER BY " + SafeColumnName(p_ColName) + " COLLATE NOCASE " + SafeSortOrder(p_SortOrder) + " LIMIT " + lowerPageBoundary + "," + rowsPerPage);

                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for a page based on the page boundary values, search parameters and partition ids
        /// </summary>
        /// <param name="lowerPageBoundary">lower boundary value</param>
        /// <param name="rowsPerPage">number of rows to be displayed in a page</param>
        /// <param name="p_ObjSearch">search reader params</param>
        /// <param name="p_PartitionID">partition ids</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForFolder(int lowerPageBoundary, int rowsPerPage, SearchReaderParams p_ObjSearch, List<PartitionId> p_PartitionID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            string baseQuery = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // Folders from all readers share one IN list, narrowed by partition instead of by
                // reader.
                string strFolders = getFoldersCommaSeparated((List<object>)p_ObjSearch.FoldersToSearch);
                // An empty partition list throws here before any query is built; the error is
                // logged and null returned.
                string strPartitionID = getPartitionIdCommaSeparated(p_PartitionID);
                string strSearchText = StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd());
                // Partition, folder, name and at most one date column combine with AND; LIMIT
                // pages the result without a sort.
                if (p_ObjSearch.FilterType == SearchFilterType.SearchByName)
                    baseQuery = @"select * from SysFile where PartitionID IN(" + strPartitionID + ") AND ParentFolderNodeNumber IN ( " + strFolders + " ) AND (Name LIKE '%" + strSearchText + "%') LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByCreated)
                    baseQuery = @"select * from SysFile where  PartitionID IN(" + strPartitionID + ") AND ParentFolderNodeNumber IN ( " + strFolders + " ) AND Created >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Created < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + strSearchText + "%') LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByAccessed)
                    baseQuery = @"select * from SysFile where  PartitionID IN(" + strPartitionID + ") AND  ParentFolderNodeNumber IN ( " + strFolders + " ) AND LastAccess >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND LastAccess < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + strSearchText + "%') LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByModified)
                    baseQuery = @"select * from SysFile where  PartitionID IN(" + strPartitionID + ") AND  ParentFolderNodeNumber IN ( " + strFolders + " ) AND Modified >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Modified < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + strSearchText + "%') LIMIT " + lowerPageBoundary + "," + rowsPerPage;

                myCommand = new SQLiteCommand(baseQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for a page based on the page boundary values, search parameters and partition ids with sorting order
        /// </summary>
        /// <param name="lowerPageBoundary">lower boundary value</param>
        /// <param name="rowsPerPage">number of rows to be displayed in a page</param>
        /// <param name="p_ObjSearch">search reader params</param>
        /// <param name="p_strColName">column name</param>
        /// <param name="strOrder">sorting order</param>
        /// <param name="p_PartitionID">partition ids</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForFolder(int lowerPageBoundary, int rowsPerPage, SearchReaderParams p_ObjSearch, string p_strColName, string strOrder, List<PartitionId> p_PartitionID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            string baseQuery = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                string strFolders = getFoldersCommaSeparated((List<object>)p_ObjSearch.FoldersToSearch);
                string strPartitionID = getPartitionIdCommaSeparated(p_PartitionID);
                string strSearchText = StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd());
                // The same checked column and order serve all four branches.
                string strColName = SafeColumnName(p_strColName);
                string strSortOrder = SafeSortOrder(strOrder);
                // Partition and folder filters as in the unsorted overload, then ORDER BY the
                // checked column without regard to case before the LIMIT.
                if (p_ObjSearch.FilterType == SearchFilterType.SearchByName)
                    baseQuery = @"select * from SysFile where  PartitionID IN(" + strPartitionID + ") AND  ParentFolderNodeNumber IN ( " + strFolders + " ) AND (Name LIKE '%" + strSearchText + "%') ORDER BY " + strColName + " COLLATE NOCASE " + strSortOrder + " LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByCreated)
                    baseQuery = @"select * from SysFile where  PartitionID IN(" + strPartitionID + ") AND  ParentFolderNodeNumber IN ( " + strFolders + " ) AND Created >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Created < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + strSearchText + "%') ORDER BY " + strColName + " COLLATE NOCASE " + strSortOrder + " LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByAccessed)
                    baseQuery = @"select * from SysFile where  PartitionID IN(" + strPartitionID + ") AND  ParentFolderNodeNumber IN ( " + strFolders + " ) AND LastAccess >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND LastAccess < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + strSearchText + "%') ORDER BY " + strColName + " COLLATE NOCASE " + strSortOrder + " LIMIT " + lowerPageBoundary + "," + rowsPerPage;
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByModified)
                    baseQuery = @"select * from SysFile where  PartitionID IN(" + strPartitionID + ") AND  ParentFolderNodeNumber IN ( " + strFolders + " ) AND Modified >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Modified < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + strSearchText + "%') ORDER BY " + strColName + " COLLATE NOCASE " + strSortOrder + " LIMIT " + lowerPageBoundary + "," + rowsPerPage;

                myCommand = new SQLiteCommand(baseQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for folders based on the search parameters grouped by reader id
        /// </summary>
        /// <param name="p_ObjSearch">search reader params</param>
        /// <param name="p_PartitionID">partition ids</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForFolder(SearchReaderParams p_ObjSearch, List<PartitionId> p_PartitionID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            string baseQuery = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // Grouped by reader like the paged grouped search, but with no LIMIT, so every
                // match comes back in one DataSet.
                List<SysFolder> lstObject = new List<SysFolder>();
                string sql = "Select * from SysFile ";
                foreach (var item in (List<object>)p_ObjSearch.FoldersToSearch)
                {
                    SysFolder obje = (SysFolder)item;
                    lstObject.Add(obje);
                }

                var arrtoGroup = lstObject.AsEnumerable().Select(r => new KeyValuePair<string, Int64>(r.FolderID.ReaderID, r.FolderID.FolderNodeNumber)).ToList();
                var arrKeyValue = arrtoGroup.AsEnumerable();
                var arrGroupKey = arrKeyValue.GroupBy(r => r.Key);

                if (p_ObjSearch.FilterType == SearchFilterType.SearchByName)
                {
                    foreach (var item in arrGroupKey)
                    {
                        string key = item.Key;
                        var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                        var strFolders = getFileNodeNumbersCommaSeparated(arrGetValue);
                        sql = sql + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND ParentFolderNodeNumber IN(" + strFolders + ") AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%') UNION ALL Select * from SysFile ";
                    }
                    // With no folders the text holds no capital U and Substring throws; otherwise
                    // the final dangling select is cut off.
                    baseQuery = sql.Substring(0, sql.LastIndexOf('U'));
                }
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByCreated)
                {
                    foreach (var item in arrGroupKey)
                    {
                        string key = item.Key;
                        var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                        var strFolders = getFileNodeNumbersCommaSeparated(arrGetValue);
                        sql = sql + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND ParentFolderNodeNumber IN(" + strFolders + " ) AND Created >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Created < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%') UNION ALL Select * from SysFile ";
                    }
                    baseQuery = sql.Substring(0, sql.LastIndexOf('U'));
                }
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByAccessed)
                {
                    foreach (var item in arrGroupKey)
                    {
                        string key = item.Key;
                        var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                        var strFolders = getFileNodeNumbersCommaSeparated(arrGetValue);
                        sql = sql + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND ParentFolderNodeNumber IN(" + strFolders + " ) AND LastAccess >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND LastAccess < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%') UNION ALL Select * from SysFile ";
                    }
                    baseQuery = sql.Substring(0, sql.LastIndexOf('U'));
                }
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByModified)
                {
                    foreach (var item in arrGroupKey)
                    {
                        string key = item.Key;
                        var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                        var strFolders = getFileNodeNumbersCommaSeparated(arrGetValue);
                        sql = sql + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND ParentFolderNodeNumber IN(" + strFolders + " ) AND Modified >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Modified < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%') UNION ALL Select * from SysFile ";
                    }
                    baseQuery = sql.Substring(0, sql.LastIndexOf('U'));
                }

                myCommand = new SQLiteCommand(baseQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get item count for specific folder and partition id
        /// </summary>
        /// <param name="p_objFolderID">folder node number of current folder</param>
        /// <param name="p_objPartitonID">partition id of current folder</param>
        /// <returns>item count</returns>
        public int getItemCount(FolderID p_objFolderID, List<PartitionId> p_objPartitonID)
        {
            int itemsCount = 0;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // An empty partition list gives 0 without running a query, which avoids a null
                // from getPartitionIdCommaSeparated.
                if (p_objPartitonID.Count > 0)
                {
                    string strPartitionId = getPartitionIdCommaSeparated(p_objPartitonID);

                    // Counts files under that parent node in any listed partition; partitions 2048
                    // and 206848 give IN (2048,206848).
                    strQuery = new StringBuilder(@"select count(CompleteId) from SysFile where ParentFolderNodeNumber = '" + p_objFolderID.FolderNodeNumber + "' AND PartitionID IN (" + strPartitionId + ")");
                    myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                    object result = myCommand.ExecuteScalar();
                    itemsCount = Convert.ToInt32(result);
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
            }
            return itemsCount;
        }

        /// <summary>
        /// To get item count for specific search filter type and text
        /// </summary>
        /// <param name="p_ObjSearch">search reader params</param>
        /// <param name="p_PartitionID">partition ids</param>
        /// <returns>item count</returns>
        public int getItemCount(SearchReaderParams p_ObjSearch, List<PartitionId> p_PartitionID)
        {
            int itemsCount = 0;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            string baseQuery = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // strFolders and strPartitionID are built but not used in the grouped query below.
                // An empty partition list still throws in getPartitionIdCommaSeparated before the
                // count is built.
                string strFolders = getFoldersCommaSeparated((List<object>)p_ObjSearch.FoldersToSearch);
                string strPartitionID = getPartitionIdCommaSeparated(p_PartitionID);

                List<SysFolder> lstSysfolder = new List<SysFolder>();
                // The per-reader SELECTs are wrapped in count(*) over a subquery, which is closed
                // by the ) added after the trailing select is cut.
                string sql = "Select count(*) from (Select * from SysFile ";
                foreach (var item in (List<object>)p_ObjSearch.FoldersToSearch)
                {
                    SysFolder obje = (SysFolder)item;
                    lstSysfolder.Add(obje);
                }
                var arrtoGroup = lstSysfolder.AsEnumerable().Select(r => new KeyValuePair<string, Int64>(r.FolderID.ReaderID, r.FolderID.FolderNodeNumber)).ToList();
                var arrKeyValue = arrtoGroup.AsEnumerable();
                var arrGroupKey = arrKeyValue.GroupBy(r => r.Key);

                if (p_ObjSearch.FilterType == SearchFilterType.SearchByName)
                {
                    foreach (var item in arrGroupKey)
                    {
                        string key = item.Key;
                        var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                        var strFolders1 = getFileNodeNumbersCommaSeparated(arrGetValue);
                        sql = sql + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND ParentFolderNodeNumber IN(" + strFolders1 + ") AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%') UNION ALL Select * from SysFile ";
                    }
                    // Same cut as the paged grouped search; the parenthesis added below ends the
                    // subquery opened in sql.
                    string strFormat = sql.Substring(0, sql.LastIndexOf('U'));
                    baseQuery = strFormat + ")";
                }
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByCreated)
                {
                    foreach (var item in arrGroupKey)
                    {
                        string key = item.Key;
                        var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                        var strFolders1 = getFileNodeNumbersCommaSeparated(arrGetValue);
                        sql = sql + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND ParentFolderNodeNumber IN(" + strFolders1 + " ) AND Created >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Created < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%') UNION ALL Select * from SysFile ";
                    }
                    string strFormat = sql.Substring(0, sql.LastIndexOf('U'));
                    baseQuery = strFormat + ")";
                }
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByAccessed)
                {

                    foreach (var item in arrGroupKey)
                    {
                        string key = item.Key;
                        var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                        var strFolders1 = getFileNodeNumbersCommaSeparated(arrGetValue);
                        sql = sql + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND ParentFolderNodeNumber IN(" + strFolders1 + " ) AND LastAccess >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND LastAccess < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%') UNION ALL Select * from SysFile ";
                    }
                    string strFormat = sql.Substring(0, sql.LastIndexOf('U'));
                    baseQuery = strFormat + ")";
                }
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByModified)
                {
                    foreach (var item in arrGroupKey)
                    {
                        string key = item.Key;
                        var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                        var strFolders1 = getFileNodeNumbersCommaSeparated(arrGetValue);
                        sql = sql + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND ParentFolderNodeNumber IN(" + strFolders1 + " ) AND Modified >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Modified < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%') UNION ALL Select * from SysFile ";
                    }
                    string strFormat = sql.Substring(0, sql.LastIndexOf('U'));
                    baseQuery = strFormat + ")";
                }

                myCommand = new SQLiteCommand(baseQuery, myConn);
                object result = myCommand.ExecuteScalar();
                itemsCount = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
            }
            return itemsCount;
        }

        /// <summary>
        ///  To get item count for specific search filter type and text
        /// </summary>
        /// <param name="p_ObjSearch">search reader params</param>
        /// <param name="strPartitionID">partition id</param>
        /// <returns>item count</returns>
        public int getItemCount(SearchReaderParams p_ObjSearch, PartitionId strPartitionID)
        {
            int itemsCount = 0;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            string baseQuery = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // All readers' folders go into one IN list, narrowed by the single partition
                // below.
                string strFolders = getFoldersCommaSeparated((List<object>)p_ObjSearch.FoldersToSearch);

                // The PartitionId object is written through its ToString text, quoted; it matches
                // when that text is the stored partition number.
                if (p_ObjSearch.FilterType == SearchFilterType.SearchByName)
                    baseQuery = @"select count(CompleteId) from SysFile where  PartitionID='" + EscapeSqlValue(strPartitionID) + "' AND  ParentFolderNodeNumber IN ( " + strFolders + " ) AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%')";
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByCreated)
                    baseQuery = @"select count(CompleteId) from SysFile where  PartitionID='" + EscapeSqlValue(strPartitionID) + "' AND  ParentFolderNodeNumber IN ( " + strFolders + " ) AND Created >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Created < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%')";
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByAccessed)
                    baseQuery = @"select count(CompleteId) from SysFile where  PartitionID='" + EscapeSqlValue(strPartitionID) + "' AND  ParentFolderNodeNumber IN ( " + strFolders + " ) AND LastAccess >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND LastAccess < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%')";
                else if (p_ObjSearch.FilterType == SearchFilterType.SearchByModified)
                    baseQuery = @"select count(CompleteId) from SysFile where  PartitionID='" + EscapeSqlValue(strPartitionID) + "' AND  ParentFolderNodeNumber IN ( " + strFolders + " ) AND Modified >= '" + p_ObjSearch.From.ToString("yyyy-MM-dd HH:mm:ss") + "' AND Modified < '" + p_ObjSearch.To.ToString("yyyy-MM-dd HH:mm:ss") + "' AND (Name LIKE '%" + StoredSqlValue(p_ObjSearch.TextToSearch.TrimStart().TrimEnd()) + "%')";

                myCommand = new SQLiteCommand(baseQuery, myConn);
                object result = myCommand.ExecuteScalar();
                itemsCount = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
            }
            return itemsCount;
        }

        /// <summary>
        /// To convert list of partition id from object to comma seperated string
        /// </summary>
        /// <param name="list">partition id</param>
        /// <returns>comma seperated partition ids</returns>
        private string getPartitionIdCommaSeparated(List<PartitionId> list)
        {
            string strConcatPartitionids = null;
            char[] trimChar = { ',' };
            try
            {

                // Items are taken as object and cast back to PartitionId, each PartitionIdOrOffset
                // being appended with a comma.
                foreach (object item in list)
                {
                    PartitionId itemObject = (PartitionId)item;
                    strConcatPartitionids = strConcatPartitionids + itemObject.PartitionIdOrOffset + ",";
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            // For 2048 and 206848 the result is 2048,206848. An empty list leaves the string null,
            // and TrimEnd throws to the caller because this line is outside the try.
            return strConcatPartitionids.TrimEnd(trimChar);
        }

        /// <summary>
        /// to get all file extensions as a comma seperated string
        /// </summary>
        /// <param name="p_fileExtension">array of file extensions</param>
        /// <returns>comma seperated file extensions</returns>
        public string getAllFileExtensions(string[] p_fileExtension)
        {
            string strFileExt = null;
            char[] trimChar = { ',' };
            try
            {

                // Each extension is appended with a comma: jpg and png give jpg,png once the
                // trailing comma is trimmed.
                foreach (string item in p_fileExtension)
                    strFileExt = strFileExt + item + ",";
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            // An empty array leaves the string null, and TrimEnd then throws to the caller, since
            // this line is outside the try.
            return strFileExt.TrimEnd(trimChar);
        }

        /// <summary>
        /// to convert file node numbers to comma seperated string
        /// </summary>
        /// <param name="list">file node number list</param>
        /// <returns>file node numbers as comma seperated string</returns>
        private string getFileNodeNumbersCommaSeparated(List<long> list)
        {
            string strFileNodeNumbers = null;
            char[] trimChar = { ',' };
            try
            {
                // Appends each number and a comma; 5, 9 and 12 become 5,9,12 once the trailing
                // comma is trimmed.
                foreach (Int64 item in list)
                {
                    Int64 fileNodeNum = item;
                    strFileNodeNumbers = strFileNodeNumbers + fileNodeNum + ",";
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            // As in the other list builders, an empty list leaves null here and TrimEnd throws to
            // the caller.
            return strFileNodeNumbers.TrimEnd(trimChar);
        }

        /// <summary>
        /// Only the Value of each pair is used; the reader-id keys take no part in the text.
        /// </summary>
        private string getFileNodeNumbersCommaSeparated(List<KeyValuePair<string, long>> list)
        {
            string strFileNodeNumbers = null;
            char[] trimChar = { ',' };
            try
            {
                foreach (KeyValuePair<string, long> item in list)
                {
                    Int64 fileNodeNum = item.Value;
                    strFileNodeNumbers = strFileNodeNumbers + fileNodeNum + ",";
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            return strFileNodeNumbers.TrimEnd(trimChar);
        }

        /// <summary>
        /// to convert file node numbers to comma seperated string
        /// </summary>
        /// <param name="p_fileNodeNumbers">file node number array</param>
        /// <returns>file node numbers as comma seperated string</returns>
        private string getFileNodeNumbersCommaSeparated(long[] p_fileNodeNumbers)
        {
            string strFileNodeNumbers = null;
            string Separator = ",";
            // string.Join needs no trimming and turns an empty array into an empty string, where
            // the list overloads throw on empty input.
            strFileNodeNumbers = string.Join(Separator, p_fileNodeNumbers);
            return strFileNodeNumbers;
        }

        /// <summary>
        /// to make a value safe to be placed inside a quoted SQL string literal
        /// </summary>
        /// <param name="value">value to be placed in the query</param>
        /// <returns>value with single quotes doubled</returns>
        private static string EscapeSqlValue(object value)
        {
            // A null value returns null, and concatenating null adds nothing, so a null becomes ''
            // inside the quotes of the query.
            if (value == null)
                return null;
            string text = value.ToString();
            // A doubled quote is how SQL writes a quote inside a literal: it's becomes it''s and
            // is stored and matched as it's. Any object is accepted and turned into text with
            // ToString.
            return text == null ? null : text.Replace("'", "''");
        }

        /// <summary>
        /// to put a name, folder path or search text in a query in the form Insert stores names and
        /// folder paths: without single quotes
        /// </summary>
        /// <param name="value">value to be placed in the query</param>
        /// <returns>value with single quotes removed</returns>
        private static string StoredSqlValue(string value)
        {
            // Quotes are removed, not escaped, the same change the insert builders make to Name,
            // ShortName and FolderPath, so searches compare like with like: it's.txt becomes
            // its.txt.
            return value == null ? null : value.Replace("'", "");
        }

        /// <summary>
        /// to allow only plain column names in ORDER BY clauses
        /// </summary>
        /// <param name="p_ColName">column name</param>
        /// <returns>column name, or empty string when it holds other characters</returns>
        private static string SafeColumnName(string p_ColName)
        {
            // Null or empty is passed through unchanged, which leaves ORDER BY with no column and
            // makes the query fail.
            if (string.IsNullOrEmpty(p_ColName))
                return p_ColName;
            // Any character other than a letter, digit or underscore rejects the whole name: Name
            // passes, Name DESC returns empty because of the space. char.IsLetterOrDigit also
            // accepts non-ASCII letters.
            foreach (char c in p_ColName)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                    return string.Empty;
            }
            return p_ColName;
        }

        /// <summary>
        /// to allow only ASC or DESC as sorting order
        /// </summary>
        /// <param name="p_SortOrder">sorting order</param>
        /// <returns>sorting order, or empty string when it is not ASC or DESC</returns>
        private static string SafeSortOrder(string p_SortOrder)
        {
            if (p_SortOrder == null)
                return string.Empty;
            // Surrounding spaces are trimmed and case is kept: " desc " returns desc, which SQLite
            // accepts in any case.
            string trimmed = p_SortOrder.Trim();
            if (trimmed.Equals("ASC", StringComparison.OrdinalIgnoreCase) || trimmed.Equals("DESC", StringComparison.OrdinalIgnoreCase))
                return trimmed;
            // Anything else, such as ascending, returns empty, and ORDER BY then falls back to
            // SQLite's default ascending order.
            return string.Empty;
        }

        /// <summary>
        /// To get all deleted file data from database
        /// </summary>
        /// <returns>DataSet containing file data</returns>
        public DataSet getDeletedFilesFromDatabase()
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            string strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // IsDeleted is stored as 1 or 0 by the insert builders, so this exact compare
                // matches them. Errors are logged, and ds is null if the failure
                // happened before it was made.
                strQuery = "select * from SysFile where `IsDeleted` = 1";
                myCommand = new SQLiteCommand(strQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all deleted file data from database for a particular reader id
        /// </summary>
        /// <param name="p_ReaderID">reader id along with partition id</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getDeletedFilesFromDatabase(string p_ReaderID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            string strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // Deleted rows of one reader; IsDeleted holds 1 or 0 as written by the insert
                // builders.
                strQuery = "select * from SysFile where `IsDeleted` = 1 and `ReaderID` = '" + EscapeSqlValue(p_ReaderID) + "'";
                myCommand = new SQLiteCommand(strQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all hidden file data from database for a particular reader id
        /// </summary>
        /// <param name="p_ReaderID">reader id along with partition id</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getHiddenFilesFromDatabase(string p_ReaderID)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            string strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // IsHidden was set to 1 at insert when bit value 2 of Attributes was on, so this
                // returns those files for the reader.
                strQuery = "select * from SysFile where `IsHidden` = 1 and `ReaderID` = '" + EscapeSqlValue(p_ReaderID) + "'";
                myCommand = new SQLiteCommand(strQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all deleted folder data from database
        /// </summary>
        /// <returns>DataSet containing folder data</returns>
        public DataSet getDeletedFoldersFromDatabase()
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            string strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // Folder rows flagged deleted; as for files, this compares with the 1 written at
                // insert.
                strQuery = "select * from SysFolder where `IsDeleted` = 1";
                myCommand = new SQLiteCommand(strQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all non deleted file data from database
        /// </summary>
        /// <returns>DataSet containing file data</returns>
        public DataSet getNonDeletedFilesFromDatabase()
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            string strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // The complement of the deleted-files query: rows stored with IsDeleted 0.
                strQuery = "select * from SysFile where `IsDeleted` = 0";
                myCommand = new SQLiteCommand(strQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get all not deleted folder data from database
        /// </summary>
        /// <returns>DataSet containing folder data</returns>
        public DataSet getNonDeletedFoldersFromDatabase()
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            string strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                // Folder rows stored with IsDeleted 0.
                strQuery = "select * from SysFolder where `IsDeleted` = 0";
                myCommand = new SQLiteCommand(strQuery, myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific page range and reader id with node number list
        /// </summary>
        /// <param name="lowerPageBoundary">lower page boundary for pagination</param>
        /// <param name="rowsPerPage">maximum rows to be displayed for each page</param>
        /// <param name="p_fileNodeNumbers">reader ids with file node numbers</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForSpecificMediaFileType(int lowerPageBoundary, int rowsPerPage, List<KeyValuePair<string, long>> p_fileNodeNumbers)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            SQLiteDataReader deviceNameReader = null;
            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                string sql1 = "Select * from SysFile ";

                var arrKeyValue = p_fileNodeNumbers.AsEnumerable();
                // Grouped by reader, one SELECT per reader over its node numbers, joined with
                // UNION ALL as in getFileCountForSelectedFileType.
                var arrGroupKey = arrKeyValue.GroupBy(r => r.Key);
                foreach (var item in arrGroupKey)
                {
                    string key = item.Key;
                    var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                    var strFileNoNumber = getFileNodeNumbersCommaSeparated(arrGetValue);
                    sql1 = sql1 + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND FileNodeNumber IN(" + strFileNoNumber + ") UNION ALL Select * from SysFile ";
                }

                // Cuts the dangling select; an empty pair list has no capital U, so Substring
                // throws and the error is logged.
                string strFormat1 = sql1.Substring(0, sql1.LastIndexOf('U'));
                // LIMIT applies to the whole union, so pages span all readers; 25,25 returns the
                // second page of 25.
                strQuery = new StringBuilder(strFormat1 + " LIMIT " + lowerPageBoundary + "," + rowsPerPage);
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
                return ds;


            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// To get file data for specific page range and reader id with node number list and sorting order
        /// </summary>
        /// <param name="lowerPageBoundary">lower page boundary for pagination</param>
        /// <param name="rowsPerPage">maximum rows to be displayed for each page</param>
        /// <param name="p_fileNodeNumbers">reader ids with file node numbers</param>
        /// <param name="p_ColName">column name</param>
        /// <param name="p_SortOrder">sorting order</param>
        /// <returns>DataSet containing file data</returns>
        public DataSet getPageOfFilesForSpecificMediaFileType(int lowerPageBoundary, int rowsPerPage, List<KeyValuePair<string, long>> p_fileNodeNumbers, string p_ColName, string p_SortOrder)
        {
            DataSet ds = null;
            SQLiteConnection myConn = null;
            StringBuilder strQuery = null;
            SQLiteCommand myCommand = null;
            SQLiteDataAdapter sda = null;
            SQLiteDataReader deviceNameReader = null;

            try
            {
                myConn = _sqliteConnectionInstance;
                if (myConn.State != ConnectionState.Open)
                    myConn.Open();

                string sql1 = "Select * from SysFile ";

                var arrKeyValue = p_fileNodeNumbers.AsEnumerable();
                var arrGroupKey = arrKeyValue.GroupBy(r => r.Key);
                foreach (var item in arrGroupKey)
                {
                    string key = item.Key;
                    var arrGetValue = item.AsEnumerable().Select(r => r.Value).ToArray();
                    var strFileNoNumber = getFileNodeNumbersCommaSeparated(arrGetValue);
                    sql1 = sql1 + "where  ReaderID = '" + EscapeSqlValue(key) + "' AND FileNodeNumber IN(" + strFileNoNumber + ") UNION ALL Select * from SysFile ";
                }

                string strFormat1 = sql1.Substring(0, sql1.LastIndexOf('U'));
                // ORDER BY after a UNION ALL sorts the combined rows, so the page is a slice of
                // all readers' matches in that order.
                strQuery = new StringBuilder(strFormat1 + " ORDER BY " + SafeColumnName(p_ColName) + " COLLATE NOCASE " + SafeSortOrder(p_SortOrder) + " LIMIT " + lowerPageBoundary + "," + rowsPerPage);
                myCommand = new SQLiteCommand(strQuery.ToString(), myConn);
                sda = new SQLiteDataAdapter(myCommand);
                ds = new DataSet();
                sda.Fill(ds);
                return ds;


            }
            catch (Exception ex)
            {
                Logger.Error(ex.StackTrace);
                Logger.Error(ex.Message);
            }
            finally
            {
                strQuery = null;
                if (myCommand != null)
                    myCommand.Dispose();
                if (sda != null)
                    sda.Dispose();
            }
            return ds;
        }

        #endregion

        #endregion

    }
}
