/*
 * Keeps one SQL Server Compact database file ready and gives typed access to its tables.
 * Construction resolves the file path, builds the schema from the create block of the embedded XML
 * when the file is missing or its v table is empty, then runs the numbered update blocks until the
 * version read back from v reaches dbver. Only after that is the object recorded as the shared
 * instance. Each query helper opens its own exclusive connection, runs one command and closes it;
 * failures go to the console and a fallback value comes back instead of an exception. The table
 * methods build parameter lists with pa and pass them to those helpers to store requests and their
 * results in input and res, and mark checks in check and nums.
 */
namespace AllaRia2
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;

    public class DBWork
    {
        /// <summary>
        /// The create block runs once on a fresh file and ends by writing version 1 into v. Each
        /// update block vN moves the database from N-1 to N and ends by inserting row N into v,
        /// which is what GetDbVersion reads back. A new version needs a vN element here and dbver
        /// raised to N. UpgradeDB looks elements up by the exact name "v"+N, so a missing element
        /// makes Element return null, and that upgrade step stops with an error.
        /// </summary>
        private const string scheme = @"<db>
<create>
      <q>CREATE TABLE [v] ([cid] int NOT NULL IDENTITY (1,1), [ver] int NOT NULL, [date] datetime NOT NULL)</q>
      <q>CREATE TABLE [res] ([iid] int NOT NULL, [date] datetime NOT NULL, [error] bit NOT NULL, [resxml] nvarchar(4000) NULL)</q>
      <q>CREATE TABLE [input] ([iid] int NOT NULL  IDENTITY (1,1), [date] datetime NOT NULL, [qtype] int NOT NULL, [q1] nvarchar(100) NOT NULL, [q2] nvarchar(100) NOT NULL, [q3] nvarchar(100) NULL, [success] bit NULL, [err] bit NULL, [hasDouble] int NULL, [offline] bit NULL)</q>
      <q>ALTER TABLE [v] ADD CONSTRAINT [PK_v] PRIMARY KEY ([cid])</q>
      <q>ALTER TABLE [res] ADD CONSTRAINT [PK_res] PRIMARY KEY ([iid])</q>
      <q>ALTER TABLE [input] ADD CONSTRAINT [PK_input] PRIMARY KEY ([iid])</q>
      <q>CREATE UNIQUE INDEX [idx_ver] ON [v] ([cid] ASC)</q>
      <q>CREATE UNIQUE INDEX [idx_input] ON [input] ([iid] ASC)</q>
      <q>insert into v (ver,date) values (1,getdate())</q>
</create>
<update>
    <v2>
        <q>ALTER TABLE [input] ADD COLUMN [barcode] nvarchar(100) NULL</q>
        <q>insert into v (ver,date) values (2,getdate())</q>
    </v2>
    <v3>
        <q>CREATE TABLE [protocol] ([id] int not null IDENTITY(1,1), [ReqId] int NOT NULL, [date] datetime NOT NULL, org_id int not null)</q>
        <q>CREATE TABLE [tab_org] ([org_id] int NOT NULL IDENTITY(1,1), inn nvarchar(15), kpp nvarchar(15), name nvarchar(255))</q>
        <q>insert into v (ver,date) values (3,getdate())</q>
    </v3>
    <v4>
        <q>ALTER TABLE [protocol] ADD security INT NULL</q>
        <q>insert into v (ver,date) values (4,getdate())</q>
    </v4>
    <v5>
        <q>CREATE TABLE [check] ([id] int not null IDENTITY(1,1), [scandate] datetime NOT NULL, [pdf] nvarchar(80) NOT NULL, [dm] nvarchar(50) NULL, [status] int NOT NULL, [resdate] datetime null, [rescount] int null, [nid] int null, [result] nvarchar(4000) )</q>
        <q>CREATE UNIQUE INDEX [idx_check] ON [check] ([id] ASC)</q>
        <q>CREATE INDEX [idx_checkdate] ON [check] ([scandate] ASC)</q>
        <q>CREATE INDEX [idx_checkstatus] ON [check] ([status] ASC)</q>
        <q>CREATE TABLE [nums] ([id] int not null IDENTITY(1,1), series nchar(3), number nchar(9), marktype int, checkId int)</q>
        <q>CREATE UNIQUE INDEX [idx_nums] ON [nums] ([id] ASC)</q>
        <q>CREATE INDEX [idx_numsDub] ON [nums] ([series] ASC,number ASC, marktype ASC)</q>
        <q>insert into v (ver,date) values (5,getdate())</q>
    </v5>
</update></db>
";

        /// <summary>
        /// These numbers are what check.status stores. getOfflineRecCount and getOfflineRecords
        /// select 1 (Автоном) and 4 (Неполучен) by literal value, so renumbering members changes
        /// which rows those queries return.
        /// </summary>
        public enum checkStatus {Новый = 0, Автоном, Получен, ОшибкаПроверки, Неполучен = 4, Ошибка = 8 }

        /// <summary>
        /// Must match the highest vN block in scheme. Init throws if the stored version is still
        /// below this after UpgradeDB.
        /// </summary>
        private const int dbver = 5; //текущая версия обновляемого файла
        /// <summary>
        /// Organisation.Save shows a message box when this holds text.
        /// </summary>
        public string LastError = string.Empty;

        /// <summary>
        /// Init makes this absolute, under Tools.GetCurrentDirectory, only while it still equals
        /// this default name; Init(string) builds the absolute path itself.
        /// </summary>
        private string _dbfile = "local.sdf";

        /// <summary>
        /// Static, so it is shared by every DBWork object. Once any Init completes, later Init
        /// calls return at once, so a second DBWork given another file name stores its own _dbfile
        /// but skips creating and upgrading that file.
        /// </summary>
        private static DBWork _instance;
        public DBWork()
        {
            Init();
        }

        public DBWork(string dbfile)
        {
            Init(dbfile);
        }

        /// <summary>
        /// An instance property, so a DBWork must already exist to reach it. It runs Init on this
        /// object only if no instance is recorded yet, and returns the shared object, which need
        /// not be this one.
        /// </summary>
        public DBWork Instance
        {
            get
            {
                if (_instance == null)
                {
                    Init();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The order is create, upgrade, then re-read the version. For a file at version 3,
        /// GetDbVersion returns 3 and UpgradeDB(3) applies v4 and v5; the second check then reads 5
        /// and the instance is recorded. UpgradeDB reports errors but does not throw, so that
        /// second check is what turns a failed upgrade into an exception. _instance then stays
        /// null, and the next Init tries again.
        /// </summary>
        private void Init()
        {
            if (_instance != null) return;
            Trace.WriteLine("Инициализация базы данных", "Information");
            if (_dbfile == "local.sdf")
            {
                _dbfile = Tools.GetCurrentDirectory()+"\\"+_dbfile;
            }

            // A database that cannot be read makes CheckDb throw, so its file is never recreated.
            if (!File.Exists(_dbfile) || (!CheckDb()))
            {
                CreateDb();
            }
            // GetDbVersion goes through GetScalar, so an empty v or a failed query reads as 0 here
            // and also leads into UpgradeDB.
            if (GetDbVersion() < dbver)
            {
                UpgradeDB(GetDbVersion());
            }
            if (GetDbVersion() < dbver)
            {
                throw new Exception("Ошибка обновления БД.");
            }
            // Set last, so the instance is recorded only for a file that reached dbver.
            _instance = this;
        }

        /// <summary>
        /// Инициализация базы данных
        /// </summary>
        /// <param name="dbfile">Файл базы данных</param>
        private void Init(string dbfile)
        {
            // dbfile is taken as relative to the current directory and joined with a backslash.
            // Init then skips its own path step, because the name no longer equals the default.
            _dbfile = string.Format("{0}\\{1}", Tools.GetCurrentDirectory(), dbfile);
            Init();
        }

        /// <summary>
        /// Функция генерирует строку подключения
        /// </summary>
        /// <returns>Строка подключения</returns>
        private string GetCStr() { return string.Format(@"Data Source = '{0}';mode=Exclusive;", _dbfile); }

        /// <summary>
        /// Создает только один раз при определенных условиях.
        /// Файл базы данных
        /// Таблицы 
        /// Индексы
        /// </summary>
        private void CreateDb()
        {
            // Init also calls this for an existing file whose v table is empty, so the old file is
            // removed before CreateDatabase builds a new one under the same path.
            if (File.Exists(_dbfile)) File.Delete(_dbfile);
            SqlCeEngine ce = new SqlCeEngine(GetCStr());
            // This step only creates the empty file; the tables come from the create block run
            // below.
            ce.CreateDatabase();
            ce.Dispose();

            SqlCeConnection conn = null;

            try
            {
                // The create statements run without a transaction. The version-1 insert is the
                // last statement, so a failure after v exists leaves v empty; CheckDb then returns
                // false on the next start and the file is rebuilt.
                conn = new SqlCeConnection(GetCStr());
                conn.Open();
                SqlCeCommand cmd = conn.CreateCommand();

                //находим все тэги запросов на создание таблиц.
                IEnumerable<string> query =
                    from c in XElement.Parse(scheme).Element("create").Elements("q")
                    select (string)c;

                //перебираем все запросы в XML и исполняем
                foreach (string strText in query)
                {
                    cmd.CommandText = strText;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                // The error is shown and not thrown. Init then reads version 0, UpgradeDB finds no
                // v1 block, and Init ends by throwing.
                MessageBox.Show("Ошибка создания базы данных" + "\n" + e.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// сжатие базы данных
        /// </summary>
        public void Compact()
        {
            // This connection string has no exclusive mode. Shrink reclaims unused pages in place,
            // which lowers the size GetDbSize reports afterwards.
            SqlCeEngine engine = new SqlCeEngine("Data Source = " + _dbfile);
            try
            {
                engine.Shrink();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Отсутствуют требуемые бибилиотеки! Обновите версию!");
            }

            
            engine.Dispose();
        }

        /// <summary>
        /// Функция считывает размер базы данных
        /// </summary>
        /// <returns>Размер файла в байтах</returns>
        public long GetDbSize()
        {
            // Reads the file length on disk, not a figure from inside the database.
            FileInfo dbfile = new FileInfo(_dbfile);
            return dbfile.Length;
        }

        /// <summary>
        /// Функция возвращает текущую версию базы
        /// </summary>
        /// <returns>числовое значение</returns>
        public int GetDbVersion()
        {
            // Rows written in one upgrade run get nearly the same getdate(), so the identity cid
            // breaks ties. If versions 4 and 5 land in the same second, the higher cid returns 5.
            // ExecuteScalar gives null on an empty v, and Convert.ToInt32 turns that into 0.
            return Convert.ToInt32(GetScalar(@"select top (1) ver from v order by date desc, cid desc"));
        }

        /// <summary>
        /// Обновление БД
        /// </summary>
        /// <param name="CurrentVersion">Текущая версия</param>
        private void UpgradeDB(int CurrentVersion)
        {
            SqlCeConnection conn = null;
            SqlCeTransaction tr = null;
            try
            {
                conn = new SqlCeConnection(GetCStr());
                conn.Open();

                // Each version gets its own transaction and commits before the next one starts.
                // Starting from CurrentVersion 3, i takes 4 and then 5; if v5 fails, v4 stays
                // committed and only v5 is rolled back.
                for (int i = CurrentVersion+1; i <= dbver; i++)
                {
                    SqlCeCommand cmd = conn.CreateCommand();
                    tr = conn.BeginTransaction();

                    //находим все тэги запросов на создание таблиц.
                    IEnumerable<string> query =
                        from c in XElement.Parse(scheme)
                            .Element("update")
                            .Element(@"v"+i.ToString())
                            .Elements("q")
                        select (string)c;

                    //перебираем все запросы в XML и исполняем
                    foreach (string strText in query)
                    {
                        cmd.CommandText = strText;
                        // Binds every statement of this version to the current transaction, so
                        // Rollback in the catch undoes all of them together.
                        cmd.Transaction = tr;
                        cmd.ExecuteNonQuery();
                    }

                    tr.Commit();
                }

            }
            catch (Exception e)
            {
                // tr refers to the transaction begun most recently, so only the step in progress
                // is undone.
                if (tr != null) tr.Rollback();
                MessageBox.Show("Ошибка обновления базы данных" + "\n" + e.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Функция возвращает таблицу с данными на основе запроса
        /// </summary>
        /// <param name="query"> запрос</param>
        /// <returns>таблица данных</returns>
        public DataTable GetDataTable(string query)
        {
            return GetDataTable(query, null);
        }

        /// <summary>
        /// Функция возвращает таблицу с данными на основе запроса
        /// </summary>
        /// <param name="query"> запрос</param>
        /// <returns>таблица данных</returns>
        public DataTable GetDataTable(string query, SqlCeParameter[] par)
        {
            // Errors are written to the console and an empty table is returned, so a failed query
            // looks to callers like one with no rows.
            SqlCeConnection conn = null;
            DataSet ds = new DataSet();
            try
            {
                conn = new SqlCeConnection(GetCStr());
                conn.Open();
                SqlCeDataAdapter da = new SqlCeDataAdapter(query, conn);
                //передача параметров в запрос
                if (par != null)
                    da.SelectCommand.Parameters.AddRange(par);
                // The parameters are attached to the adapter's SelectCommand before Fill, so named
                // placeholders such as @id resolve.
                da.Fill(ds);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                conn.Close();
            }


            // A successful Fill puts the result in Tables[0]. If Fill never ran, the DataSet has
            // no tables and a new empty table is returned instead.
            if (ds.Tables.Count > 0)
                return ds.Tables[0];
            else
                return new DataTable();
        }

        /// <summary>
        /// функция возвращает Identity вставленной строки
        /// </summary>
        /// <param name="query">TSQL версия 1 запроса</param>
        /// <returns>данные в колонке Identity</returns>
        public object GetIdentityInsert(string query)
        {
            return GetIdentityInsert(query, null);
        }

        /// <summary>
        /// функция возвращает Identity вставленной строки
        /// </summary>
        /// <param name="query">TSQL версия 1 запроса</param>
        /// <param name="par">List SqlCeParameters</param>
        /// <returns>данные в колонке Identity</returns>
        public object GetIdentityInsert(string query, SqlCeParameter[] par)
        {
            SqlCeConnection conn = null;
            // Stays 0 when anything fails, so callers that convert the result get 0 instead of a
            // new identity.
            object res = 0;
            try
            {
                conn = new SqlCeConnection(GetCStr());
                conn.Open();
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = query;
                if (par != null)
                    cmd.Parameters.AddRange(par);
                cmd.ExecuteNonQuery();

                // SQL Server Compact runs one statement per command, so the identity is read with
                // a second command on the same open connection. @@identity is tied to that
                // connection and would not be available after Close.
                cmd = conn.CreateCommand();
                cmd.CommandText = "select @@identity";
                res = cmd.ExecuteScalar();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                conn.Close();
            }
            return res;
        }

        /// <summary>
        /// Получить скалярное значение по запросу
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <returns>Запрошенное значение</returns>
        public object GetScalar(string query)
        {
            return GetScalar(query, null);
        }

        /// <summary>
        /// Получить скалярное значение по запросу
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <returns>Запрошенное значение</returns>
        public object GetScalar(string query, SqlCeParameter[] par)
        {
            SqlCeConnection conn = null;
            // Starts as boxed 0, so a failed query returns 0, while a query that matches no row
            // returns null from ExecuteScalar. getFirstId and GetResult rely on that null.
            object res = 0;
            try
            {
                conn = new SqlCeConnection(GetCStr());
                conn.Open();
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = query;
                if (par != null) cmd.Parameters.AddRange(par);
                res = cmd.ExecuteScalar();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                conn.Close();
            }

            return res;
        }

        /// <summary>
        /// Выполнить не возвращающую результат команду
        /// </summary>
        public void ExecNonQuery(string query)
        {
            ExecNonQuery(query, null);
        }

        /// <summary>
        /// Выполнить не возвращающую результат команду
        /// </summary>
        /// <param name="query">SQL</param>
        /// <param name="par">List SqlCeParameters</param>
        public void ExecNonQuery(string query, SqlCeParameter[] par)
        {
            SqlCeConnection conn = null;
            try
            {
                conn = new SqlCeConnection(GetCStr());
                conn.Open();
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = query;
                if (par != null) cmd.Parameters.AddRange(par);
                // ExecuteScalar runs the statement just as a non-query would; its result is
                // discarded.
                cmd.ExecuteScalar();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Проверка данных в БД
        /// </summary>
        /// <returns> true - существует </returns>
        private bool CheckDb()
        {
            // Unlike GetScalar, a failed query is not taken for an empty v: the error is thrown,
            // so a file held by another program is not deleted by CreateDb.
            SqlCeConnection conn = new SqlCeConnection(GetCStr());
            try
            {
                conn.Open();
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = @"select count(*) from v";
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Функция создает SqlCe параметры
        /// </summary>
        /// <param name="pname">Имя параметра</param>
        /// <param name="pvalue">Значение</param>
        /// <returns>сформированный параметр</returns>
        public SqlCeParameter pa(string pname, object pvalue)
        {
            // Maps a C# null to DBNull.Value, so nullable columns such as q3, dm or hasDouble can
            // be written from null arguments.
            return new SqlCeParameter(pname, pvalue == null ? DBNull.Value : pvalue);
        }

        /// <summary>
        /// Проверка повторного запроса
        /// </summary>
        /// <param name="qtype">номер запрос</param>
        /// <param name="q1">параметр 1</param>
        /// <param name="q2">параметр 2</param>
        /// <param name="q3">параметр 3</param>
        /// <returns>-1 нет, ид запроса  - есть</returns>
        public int HasPrevQuery(int qtype, string q1, string q2, string q3)
        {
            // isnull(q3,'') lets a stored NULL q3 match an empty search value. Rows come newest
            // first, so the first row's iid is the latest matching request.
            string sql = "select * from input where qtype = @qtype and q1 = @q1 and q2 = @q2 and isnull(q3,'') = @q3 order by date desc";
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("qtype", qtype));
            par.Add(pa("q1", q1));
            par.Add(pa("q2", q2));
            // For a null or empty q3, the placeholder becomes the literal '' and no q3 parameter
            // is added. For example, qtype 1, "a", "b", null ends in the condition isnull(q3,'') =
            // ''.
            if (q3==null||q3=="")
            {
                sql = sql.Replace("@q3", "''");
            }
            else
            {
                par.Add(pa("q3", q3 == null ? String.Empty : q3));
            }
            DataTable dt = this.GetDataTable(sql, par.ToArray());
            if (dt.Rows.Count > 0)
                return (int)dt.Rows[0]["iid"];
            else
                return -1;
        }


        /// <summary>
        /// Добавление запроса в БД
        /// </summary>
        /// <param name="qtype">тип запроса 1 - статус, 2 -карточка, 3-организация</param>
        /// <param name="q1">параметр 1</param>
        /// <param name="q2">параметр 2</param>
        /// <param name="q3">параметр 3</param>
        /// <param name="offline">флаг офлайна</param>
        /// <param name="prev_id">ип предыдущего запроса - если он есть</param>
        /// <param name="barcode">штрихкод или его образ</param>
        public int AddInput(int qtype, string q1, string q2, object q3, bool offline, int prev_id, string barcode)
        {
            // hasDouble receives prev_id, the iid that HasPrevQuery found. The method returns the
            // new iid, or 0 when the insert fails inside GetIdentityInsert.
            string sql = "insert into [input] (date,qtype,q1,q2,q3,offline, hasDouble, barcode) values (getdate(),@qtype,@q1,@q2,@q3,@offline, @prev_id, @barcode )";
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("qtype", qtype));
            par.Add(pa("q1", q1));
            par.Add(pa("q2", q2));
            par.Add(pa("q3", q3));
            par.Add(pa("offline", offline ? 1 : 0));
            par.Add(pa("barcode", barcode));
            // HasPrevQuery's -1 for no earlier request, or any negative value, is stored as NULL
            // instead of a number.
            par.Add(pa("prev_id", prev_id < 0 ? DBNull.Value : (object)prev_id));
            return Convert.ToInt32(GetIdentityInsert(sql, par.ToArray()));
        }

        /// <summary>
        /// Записать результат выполнения в БД
        /// </summary>
        /// <param name="QueryId">Ид запроса</param>
        /// <param name="ResultXml">XML результат</param>
        /// <param name="error">флаг ошибки запроса</param>
        public void AddResult(int QueryId, string ResultXml, bool error)
        {
            // iid is the primary key of res, so a second result for the same request fails, and
            // ExecNonQuery only writes that failure to the console.
            string sql = @"insert into res (iid,date,resxml,error) values (@iid,getdate(), @resxml, @error)";
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("iid", QueryId));
            par.Add(pa("resxml", ResultXml));
            par.Add(pa("error", error));
            ExecNonQuery(sql, par.ToArray());
        }

        /// <summary>
        /// Список неотправленных запросов в указанном диапазоне
        /// </summary>
        /// <param name="startDate">дата с</param>
        /// <param name="stopDate">дата по</param>
        /// <returns>список запросов</returns>
        internal DataTable getUploading(string startDate, string stopDate)
        {
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            // The date strings get the start and end of day appended, so both whole days are
            // included; the strings must be in a form the engine can convert to datetime.
            par.Add(pa("start", startDate + " 00:00:00"));
            par.Add(pa("stop", stopDate + " 23:59:59"));
            return GetDataTable(@"select * from input where date between @start and @stop", par.ToArray());
        }


        internal string getData(string id)
        {
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("id", id));
            // Returns the result's date as text. When there is no res row, Convert.ToString(null)
            // gives an empty string; when the query fails, GetScalar's 0 gives "0".
            return Convert.ToString(GetScalar(@"select date from res where iid = @id", par.ToArray()));
        }

        internal string getUploadingXML(int iid)
        {
            // Reads through the shared Program.db, not this object, and passes a non-empty stored
            // resxml to pack.UnZip.
            string gz = Program.db.GetResult(iid);
            if (gz != string.Empty)
                return pack.UnZip(gz);
            else return string.Empty;
        }

        internal void UpdateInput(int req_id, bool success)
        {
            List<SqlCeParameter> ppar = new List<SqlCeParameter>();
            ppar.Add(pa("id", req_id));
            // success is written into the SQL as a literal 1 or 0. Clearing offline removes the
            // request from GetOfflineRec and GetOfflineRecCount.
            string psql = string.Format(@"update [input] set offline = 0, success = {0} where iid = @id", success ? "1" : "0");
            ExecNonQuery(psql, ppar.ToArray());
        }

        /// <summary>
        /// Получить результат
        /// </summary>
        /// <param name="requestId">Ид запроса</param>
        /// <returns>rsult.xml</returns>
        internal string GetResult(int requestId)
        {
            // requestId is an int, so it is joined into the SQL directly. With no row, GetScalar
            // returns null and this method returns an empty string; a NULL resxml comes back as
            // DBNull, whose text is also empty.
            object obj = GetScalar(@"select resxml from res where iid = "+requestId);
            if (obj!=null)
                return obj.ToString();
            return string.Empty;
        }

        /// <summary>
        /// возвращает последние запросы
        /// </summary>
        /// <param name="DispayedRecord">кол во записей</param>
        /// <returns>список запросов</returns>
        internal DataTable GetLast(int DispayedRecord)
        {
            // The left join keeps requests that have no result: rid is 0 for them, and a NULL
            // success shows as 0.
            return GetDataTable(string.Format(@"select top({0}) i.iid id, i.date, offline, COALESCE(success,0) success, COALESCE(r.iid,0) rid, q1, q2, q3, barcode  from [input] i left outer join res r on r.iid = i.iid  order by i.iid desc", DispayedRecord));
        }

        internal DataTable GetStatus(int req_id)
        {
            // Both tables have a date column, so the request's date is renamed req_date and the
            // result's date keeps the name date.
            string sql = @"select i.iid, qtype, i.date req_date, q1, q2, q3,barcode, COALESCE(success,0) success, COALESCE(err,0) err, hasDouble, offline, r.date from [input] i left outer join res r on r.iid = i.iid  where i.iid = @id";
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("id", req_id));
            return GetDataTable(sql,par.ToArray());
        }

        internal DataTable GetOfflineRec()
        {
            return GetDataTable(@"select * from [input] where offline = 1");
        }

        internal int GetOfflineRecCount()
        {
            // A direct cast works here because count(*) returns int, and GetScalar's failure value
            // is a boxed int 0 as well.
            return (int)GetScalar(@"select count(*) from [input] where offline = 1");
        }

        internal DataTable GetReq(int req_id)
        {
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("id", req_id));
            return GetDataTable(@"select * from [input] where iid = @id",
                par.ToArray());
        }

        internal int GetMaxId()
        {
            // COALESCE makes an empty table give 0 instead of NULL.
            return Convert.ToInt32(GetScalar(@"select COALESCE(max(iid),0) from input"));
        }

        #region Протокол проверки митки
        internal int getMaxCheckId()
        {
            return Convert.ToInt32(GetScalar(@"select COALESCE(max(id),0) from [check]"));
        }

        internal int addCheck(string pdf, string dm, checkStatus status)
        {
            // scandate is set to now and status to the given value; result, rescount, resdate and
            // nid stay NULL until addResult fills them. Returns the new id, or 0 on failure.
            string sql = "insert into [check] (scandate,pdf,dm,status) values (getdate(),@pdf,@dm,@status)";
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("pdf", pdf));
            par.Add(pa("dm", dm));
            par.Add(pa("status",(int)status));
            return Convert.ToInt32(GetIdentityInsert(sql, par.ToArray()));
        }

        internal DataRow getCheck(int checkId)
        {
            string sql = "select * from [check] where id = @id";

            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("id", checkId));
            DataTable dt = GetDataTable(sql, par.ToArray());
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        internal DataRow addResult(int checkId, string result, int resCount, checkStatus status, int numid)
        {
            // Updates the row, then reads it back with a separate query. An unknown checkId
            // updates nothing and returns null.
            string sql = "update [check] set status=@status, result=@result, rescount= @rescount, resdate=getdate(), nid = @numid  where id = @id";
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("id", checkId));
            par.Add(pa("result", result));
            par.Add(pa("rescount", resCount));
            par.Add(pa("status", (int)status));
            par.Add(pa("numid", numid));
            ExecNonQuery(sql, par.ToArray());

            sql = "select * from [check] where id = @id";

            par = new List<SqlCeParameter>();
            par.Add(pa("id", checkId));
            DataTable dt = GetDataTable(sql, par.ToArray());
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        internal void setStatus(int checkId, checkStatus status)
        {
            string sql = "update [check] set status=@status where id = @id";
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("id", checkId));
            par.Add(pa("status", (int)status));
            ExecNonQuery(sql, par.ToArray());
        }

        internal int getStatus(int checkId)
        {
            string sql = "select status from [check] where id = @id";
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("id", checkId));
            // An unknown id gives a null scalar, which converts to 0, the same number as status
            // Новый.
            return Convert.ToInt32( GetScalar(sql, par.ToArray()));
        }

        internal int getOfflineRecCount()
        {
            // Status numbers 1 and 4 match checkStatus.Автоном and checkStatus.Неполучен.
            string sql = "select count (*) from [check] where status in (1,4)";
            return Convert.ToInt32(GetScalar(sql));
        }

        internal DataTable getOfflineRecords()
        {
            string sql = "select * from [check] where status in (1,4)";
            return GetDataTable(sql);
        }

        internal int getFirstId(string series, string number, int marktype)
        {
            // idx_numsDub indexes these three columns and is not unique, so several checks can
            // share one mark number. Without ORDER BY, which matching checkId comes back is up to
            // the engine.
            string sql = "select checkId from [nums] where series = @ser and number = @num and marktype = @mark";
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("ser", series));
            par.Add(pa("num", number));
            par.Add(pa("mark", marktype));
            object o = GetScalar(sql, par.ToArray());
            // Null means no match and maps to -1; a failed query instead returns GetScalar's 0.
            if (o == null)
                return -1;
            else return Convert.ToInt32(o);
        }

        internal DataRow getMarkNumById(int numId)
        {
            // Matches numId against the checkId column. When nothing matches, it returns a new
            // detached row with the same columns, all DBNull, so callers never receive null.
            DataTable dt = GetDataTable("select * from nums where checkId = " + numId);
            if (dt.Rows.Count == 0)
                return dt.NewRow();
            else 
                return dt.Rows[0];
        }


        internal void addMarkNum(string series, string number, int marktype, int checkId)
        {
            // Writes one row per mark; getFirstId later finds an earlier check for the same
            // series, number and type through these rows.
            string sql = "insert into [nums] (series,number,marktype,checkId) values (@ser,@num, @mark, @id)";
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("ser", series));
            par.Add(pa("num", number));
            par.Add(pa("mark", marktype));
            par.Add(pa("id", checkId));
            ExecNonQuery(sql, par.ToArray());
        }

        internal DataTable getLastRecords(int DispayedRecord)
        {
            // The count is placed into TOP through string formatting, and rows come newest id
            // first.
            return GetDataTable(string.Format(@"select top ({0}) id, pdf, dm, scandate, status, nid from [check] order by id desc", DispayedRecord));
        }

        internal DataTable getRecordsByDateRange(string startDate, string stopDate)
        {
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(pa("start", startDate + " 00:00:00"));
            par.Add(pa("stop", stopDate + " 23:59:59"));
            // Uses the same whole-day bounds as getUploading, but on check.scandate.
            return GetDataTable(@"select * from [check] where scandate between @start and @stop", par.ToArray());
        }

        #endregion
    }
}
