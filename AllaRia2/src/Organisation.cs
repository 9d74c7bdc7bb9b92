/*
 * Holds one organisation's details and moves them between the tab_org table, reached through the
 * shared Program.db, and DataRow sources. Both indexers load a matching row into this same object
 * and return it, or null when nothing matches, so a lookup overwrites the fields of the instance
 * it is called on. Save then updates the row when id is positive, or inserts one and keeps the new
 * identity. The DataRow constructor reads a wider set of columns than tab_org holds and skips the
 * optional ones when absent.
 */
namespace AllaRia2
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Windows.Forms;

    public class Organisation
    {
        private bool _licactive;
        internal int id;

        /// <summary>
        /// tab_org holds only name, inn and kpp, so this fills ShortName, INN and KPP; FullName,
        /// the addresses and the licence flag keep whatever they held before.
        /// </summary>
        public Organisation this[int id]
        {
            get 
            {
                List<SqlCeParameter> par = new List<SqlCeParameter>();
                par.Add(Program.db.pa("id", id));
                DataTable dt = Program.db.GetDataTable("select * from tab_org where org_id = @id",
                    par.ToArray());
                if (dt.Rows.Count == 0)
                {
                    return null;
                }
                else
                {
                    ShortName = dt.Rows[0]["name"].ToString();
                    INN = dt.Rows[0]["inn"].ToString();
                    KPP = dt.Rows[0]["kpp"].ToString();
                    this.id = id;
                    return this;
                }
            }
        }

        /// <summary>
        /// Only the first of several rows with the same inn and kpp is used; its org_id is parsed
        /// into id so that Save updates that row.
        /// </summary>
        public Organisation this[string inn, string kpp]
        {
            get
            {
                List<SqlCeParameter> par = new List<SqlCeParameter>();
                par.Add(Program.db.pa("inn", inn));
                par.Add(Program.db.pa("kpp", kpp));

                DataTable dt = Program.db.GetDataTable("select * from tab_org where inn = @inn and kpp = @kpp",
                    par.ToArray());
                if (dt.Rows.Count == 0)
                {
                    return null;
                }
                else
                {
                    ShortName = dt.Rows[0]["name"].ToString();
                    INN = dt.Rows[0]["inn"].ToString();
                    KPP = dt.Rows[0]["kpp"].ToString();
                    id = int.Parse(dt.Rows[0]["org_id"].ToString());
                    return this;
                }
            }
        }

        public Organisation()
        {
        }

        /// <summary>
        /// INN, FullName, ShortName, Address, FactAddress and IsActiveLic are required. A missing
        /// one throws, the catch writes it to the console, and every property after that point
        /// keeps its default. For example, a row without FactAddress leaves Country, the licence
        /// flag and id unset.
        /// </summary>
        public Organisation(DataRow row)
        {
            try
            {
                if (row.Table.Columns.Contains("OrgId") && row["OrgId"] != DBNull.Value)
                    OrgId = (Int64)row["OrgId"];
                if (row.Table.Columns.Contains("ClientCode"))
                    ClientCode = row["ClientCode"].ToString();
                INN = row["INN"].ToString();
                if (row["KPP"] != DBNull.Value)
                    KPP = row["KPP"].ToString();
                FullName = row["FullName"].ToString();
                ShortName = row["ShortName"].ToString();
                Address = row["Address"].ToString();
                FactAddress = row["FactAddress"].ToString();
                if (row.Table.Columns.Contains("Country"))
                    Country = row["Country"].ToString();
                // BoolParse treats anything other than "False" or "0" as true, so an empty
                // IsActiveLic counts as an active licence.
                _licactive = BoolParse(row["IsActiveLic"].ToString());
                if (row.Table.Columns.Contains("id"))
                    id = (int)row["id"];
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public bool LicActive
        {
            get
            {
                return _licactive;
            }
        }

        public string INN { get; set; }
        public string KPP { get; set; }
        public string ShortName { get; set; }
        public string FullName { get; set; }
        public string Address { get; set; }
        public string FactAddress { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1}", KPP, FullName);
        }

        public Int64 OrgId { get; set; }
        public string ClientCode { get; set; }
        public string Country{ get; set; }

        public string ShortInfo()
        {
            // The warning text is appended only when LicActive is false.
            return string.Format("Наименование: {0}\r\nИНН/КПП: {1}/{2}\r\nФакт Адрес: {3}{4}",
                        ShortName, 
                        INN,
                        KPP,
                        FactAddress,
                        LicActive ? "" : "\nВНИМАНИЕ!!!\nДанная организация не имеет действующих лицензий!!!"
                    );
        }

        /// <summary>
        /// Only INN, KPP and ShortName are stored. GetIdentityInsert returns 0 on failure, so id
        /// stays 0 and the next Save inserts again.
        /// </summary>
        public void Save()
        {
            List<SqlCeParameter> par = new List<SqlCeParameter>();
            par.Add(Program.db.pa("inn", INN));
            par.Add(Program.db.pa("kpp", KPP));
            par.Add(Program.db.pa("short_name", ShortName));
            if (id > 0)
            {
                par.Add(Program.db.pa("id", id));
                Program.db.ExecNonQuery(@"UPDATE [tab_org] SET [inn] = @inn ,[kpp] = @kpp ,[name] = @short_name  WHERE org_id = @id",
                    par.ToArray());
            }
            else
            {
                id = Convert.ToInt32(Program.db.GetIdentityInsert(
                    @"INSERT INTO [tab_org] ([inn] ,[kpp] ,[name])
                    VALUES  (@inn ,@kpp, @short_name)",
                    par.ToArray()));
            }
            if (Program.db.LastError != string.Empty)
            {
                MessageBox.Show(@"Ошибка при записи организации :" + Program.db.LastError);
            }
        }

        /// <summary>
        /// Maps "False" and "0" to false and every other string, "True", "1" and "" included, to
        /// true.
        /// </summary>
        public static bool BoolParse(string obj)
        {
            switch (obj)
            {
                case "False":
                case "0":
                    return false;
                case "True":
                case "1":
                    return true;
                default:
                    return true;
            }
        }

    }
}
