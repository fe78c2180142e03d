/*
 * Runs SQL Server commands through ADO.NET and returns results as bools, ints, single values,
 * tables, data sets, lists or dictionaries. Most methods open a fresh SqlConnection from the
 * constructor's connection string, attach it to the command, execute and close it again, so no
 * connection is held between calls. String overloads wrap the text in a parameterless SqlCommand
 * and forward to the SqlCommand overload. SqlExec and SqlExecSingle let exceptions reach the
 * caller, while the others turn them into 0, null, an empty container or an "Error" dictionary
 * entry. Several methods dispose the command passed to them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

namespace Zverejnovanie
{
    class Sql
    {
        
        /// <summary>
        /// Set only by the constructors: gDbConnectionError repeats gDbConnection unless a separate
        /// string is given, and ErrorTrapEnabled is false unless TrapErrors is passed.
        /// </summary>
        bool ErrorTrapEnabled;
        string gDbConnection;
        string gDbConnectionError;

        public Sql(string DbConString)
        {
            gDbConnection = DbConString;
            gDbConnectionError = DbConString;
            ErrorTrapEnabled = false;
        }

        public Sql(string DbConString, bool TrapErrors)
        {
            gDbConnection = DbConString;
            gDbConnectionError = DbConString;
            ErrorTrapEnabled = TrapErrors;
        }

        public Sql(string DbConString,string DbConErrorString)
        {
            gDbConnection = DbConString;
            gDbConnectionError = DbConErrorString;
            ErrorTrapEnabled = false;
        }

        public Sql(string DbConString, string DbConErrorString, bool TrapErrors)
        {
            gDbConnection = DbConString;
            gDbConnectionError = DbConErrorString;
            ErrorTrapEnabled = TrapErrors;
        }

        public bool SqlExec(String cSql)
        {
            SqlCommand sqlCom = new SqlCommand(cSql);
            return SqlExec(sqlCom);
        }
        /// <summary>
        /// True only when ExecuteNonQuery reports at least one affected row; a statement touching
        /// none, or one under SET NOCOUNT ON (which reports -1), gives false. Open and execute
        /// errors propagate, though the using block still closes the connection.
        /// </summary>
        public bool SqlExec(SqlCommand sqlCom)
        {
            bool bOK = false;

            using (SqlConnection dbCon = new SqlConnection(gDbConnection))
            {
                sqlCom.Connection = dbCon;
                // Copies the connection string's Connect Timeout (15 seconds by default) to the
                // command, replacing the command's own default of 30 seconds.
                sqlCom.CommandTimeout = dbCon.ConnectionTimeout;
                sqlCom.Connection.Open();

                if (sqlCom.ExecuteNonQuery() > 0)
                    bOK = true;
            }

            return bOK;
        }

        public int SqlExecIdent(string cSql)
        {
            SqlCommand sqlCom = new SqlCommand(cSql);
            return SqlExecIdent(sqlCom);
        }

        /// <summary>
        /// The caller's command text is changed in place and the command is disposed afterwards, so
        /// the command cannot be reused. Any exception, including a failed open, is reported as 0,
        /// and so is a statement that inserts no identity (SQL NULL).
        /// </summary>
        public int SqlExecIdent(SqlCommand sqlCom)
        {
            //Objekty pre komunikaciu s DB
            Object retObj;
            SqlConnection dbCon = new SqlConnection(gDbConnection);

            SqlCommand identCom = null;
            try
            {

                dbCon.Open();
                sqlCom.Connection = dbCon;


                // For example, "INSERT INTO T(a) VALUES(1)" becomes "SET NOCOUNT ON;INSERT INTO
                // T(a) VALUES(1);SELECT SCOPE_IDENTITY() AS NewID;". NOCOUNT keeps row counts from
                // coming before the identity value, and SCOPE_IDENTITY leaves out ids made by
                // triggers.
                sqlCom.CommandText = "SET NOCOUNT ON;" + sqlCom.CommandText
                    + ";SELECT SCOPE_IDENTITY() AS NewID;";


                // After NOCOUNT the first column of the first row is NewID; SCOPE_IDENTITY is
                // numeric, so an id of 42 arrives as decimal 42 and is parsed back through its
                // text "42".
                retObj = sqlCom.ExecuteScalar();

            }
            catch (Exception eCatch)
            {
                retObj = 0;
            }
            finally
            {
                dbCon.Close();
                if (identCom != null)
                {
                    identCom.Dispose();
                }
                sqlCom.Dispose();
            }
            // After an error retObj is a boxed 0, so int.Parse receives "0".
            return retObj == DBNull.Value ? 0 : int.Parse(retObj.ToString());
        }
        /// <summary>
        /// The command text is used as is, so the statement itself must select the value returned
        /// here. Errors and SQL NULL yield 0, and the command is disposed.
        /// </summary>
        public int SqlExecIdentOut(SqlCommand sqlCom)
        {
            //Objekty pre komunikaciu s DB
            Object retObj;
            SqlConnection dbCon = new SqlConnection(gDbConnection);

            try
            {

                dbCon.Open();
                sqlCom.Connection = dbCon;


                //SQL naplni aj premennu OUTPUT do cSql.Parameters

                retObj = sqlCom.ExecuteScalar();

            }
            catch (Exception eCatch)
            {
                retObj = 0;
            }
            finally
            {
                dbCon.Close();
                sqlCom.Dispose();
            }
            // A scalar whose text is not an integer, such as 3.5 or a name, makes int.Parse throw
            // here, outside the try.
            return retObj == DBNull.Value ? 0 : int.Parse(retObj.ToString());
        }

        public itemType SqlExecSingle<itemType>(string cSql, itemType defaultObj) where itemType :IComparable
        {
            SqlCommand sqlCom = new SqlCommand(cSql);
            return SqlExecSingle(sqlCom, defaultObj);
        }

        /// <summary>
        /// Returns the first column of the first row converted by Convert.ChangeType, or defaultObj
        /// when there are no rows (null) or the value is SQL NULL (DBNull); a COUNT(*) of 7 read as
        /// int gives 7. Failed conversions and SQL errors throw to the caller, and the command is
        /// not disposed.
        /// </summary>
        public itemType SqlExecSingle<itemType>(SqlCommand sqlCom,itemType defaultObj) where itemType :IComparable
        {
            //Nastavi defaultnu hodnotu
            itemType retObj = defaultObj;

            //Otvor spojenie s DB
            using (SqlConnection dbCon = new SqlConnection(gDbConnection))
            {
                //Pripravi SQLCOMMAND objekt na vykonavanie
                sqlCom.Connection = dbCon;
                sqlCom.CommandTimeout = dbCon.ConnectionTimeout;
                sqlCom.Connection.Open();

                //spusti SQL OBJEKT
                Object sqlObj = sqlCom.ExecuteScalar();

                if (sqlObj == DBNull.Value)
                {
                    retObj = defaultObj;
                }
                else
                {
                    if (sqlObj == null)
                    { retObj = defaultObj; }
                    else
                    {
                        retObj = (itemType)Convert.ChangeType(sqlObj, typeof(itemType));
                    }

                }
            }
            return retObj;
        }

        public DataTable SqlExecDT(String cSql)
        {
            SqlCommand sqlCom = new SqlCommand(cSql);
            return SqlExecDT(sqlCom);
        }

        /// <summary>
        /// Fills a DataSet and returns only its first result set, named table1. Any exception,
        /// including a failed open, returns an empty DataTable without columns, so zero rows may
        /// mean an error or an empty result.
        /// </summary>
        public DataTable SqlExecDT(SqlCommand sqlCom)
        {
            DataTable retObj = null;
            SqlConnection dbCon = new SqlConnection(gDbConnection);
            SqlDataAdapter dAdapter = null;
            DataSet dsTemp = new DataSet();

            try
            {
                dbCon.Open();
                sqlCom.Connection = dbCon;

                dAdapter = new SqlDataAdapter(sqlCom);
                dAdapter.Fill(dsTemp, "table1");
                retObj = dsTemp.Tables["table1"];
            }
            catch (Exception eCatch)
            {
                retObj = new DataTable();

            }
            finally
            {
                dbCon.Close();
                if (dAdapter != null)
                {
                    dAdapter.Dispose();
                }
                // If Open failed, sqlCom.Connection is still whatever the caller set, so that
                // connection is closed here too.
                sqlCom.Connection?.Close();
                dsTemp.Dispose();
            }
            return retObj;
        }
        public long SqlExecRowCount(string cSql)
        {
            SqlCommand sqlCom = new SqlCommand(cSql);
            return SqlExecRowCount(sqlCom);
        }
        /// <summary>
        /// Loads the whole first result set into memory just to count it; since SqlExecDT turns
        /// errors into an empty table, a failure counts as 0.
        /// </summary>
        public long SqlExecRowCount(SqlCommand sqlCom)
        {
            return SqlExecDT(sqlCom).Rows.Count;
        }

        public DataSet SqlExecDS(String cSql)
        {
            SqlCommand sqlCom = new SqlCommand(cSql);
            return SqlExecDS(sqlCom);
        }

        /// <summary>
        /// Like SqlExecDT but keeps every result set, which the adapter names Table, Table1 and so
        /// on; errors give an empty DataSet. Output parameters are set once Fill has read all
        /// results.
        /// </summary>
        public DataSet SqlExecDS(SqlCommand sqlCom)
        {
            DataSet retObj = null;
            SqlConnection dbCon = new SqlConnection(gDbConnection);
            DataSet dsTemp = new DataSet();

            try
            {
                dbCon.Open();
                sqlCom.Connection = dbCon;
                //SQL naplni aj premennu OUTPUT do cSql.Parameters
                SqlDataAdapter dAdapter = new SqlDataAdapter(sqlCom);
                dAdapter.Fill(dsTemp);

                retObj = dsTemp;
            }
            catch (Exception eCatch)
            {
                retObj = new DataSet();
            }
            finally
            {
                dbCon.Close();
                sqlCom.Connection?.Close();
                dsTemp.Dispose();
            }
            return retObj;
        }
        /// <summary>
        /// Unlike the other methods this uses the caller's connection, which must already be open
        /// and stay open while the returned XmlReader is read. Errors return null, and the command
        /// is disposed either way.
        /// </summary>
        public XmlReader SqlExecXMLReader(SqlCommand sqlCom,SqlConnection dbCon)
        {
            sqlCom.Connection = dbCon;
            XmlReader retObj = null;

            try
            {
                retObj = sqlCom.ExecuteXmlReader();
            }
            catch (Exception eCatch)
            {
                retObj = null;
            }
            finally
            {
                sqlCom.Dispose();
            }
            return retObj;
        }
        /// <summary>
        /// Converts column 0 of each row to itemType, so rows 1, 2, 3 read as int give [1, 2, 3].
        /// Any error, even a failed conversion midway, drops the rows already read and returns an
        /// empty list.
        /// </summary>
        public List<itemType> SqlExecList<itemType>(SqlCommand sqlCom) where itemType : IComparable
        {
            List<itemType> retObj = new List<itemType>();

            //Otvor spojenie s DB
            SqlConnection dbCon;

            dbCon = new SqlConnection(gDbConnection);

            SqlDataReader sqlReader = null;

            try
            {
                //Pripravi SQLCOMMAND objekt na vykonavanie
                dbCon.Open();
                sqlCom.Connection = dbCon;

                sqlReader = sqlCom.ExecuteReader(CommandBehavior.CloseConnection);

                while (sqlReader.Read())
                {
                    retObj.Add((itemType)Convert.ChangeType(sqlReader.GetValue(0), typeof(itemType)));
                }
                return retObj;

            }
            catch (Exception eCatch)
            {
                retObj = new List<itemType>();
                return retObj;
            }
            finally
            {
                dbCon.Close();
                if (sqlReader != null) { sqlReader.Close(); }
            }
        }
        /// <summary>
        /// Maps column 0 to column 1 row by row; a duplicate key makes Add throw into the catch.
        /// There the dictionary keeps the pairs already added and gains the key converted from
        /// "Error" with the exception message as value. A key type that "Error" cannot convert to,
        /// such as int, throws out of the catch instead.
        /// </summary>
        public Dictionary<itemType, itemType1> SqlExecDictionary<itemType,itemType1>(SqlCommand sqlCom) where itemType : IComparable
                                                                                                        where itemType1:IComparable
        {
            Dictionary<itemType,itemType1> retObj = new Dictionary<itemType, itemType1>();

            //Otvor spojenie s DB
            SqlConnection dbCon;

            dbCon = new SqlConnection(gDbConnection);

            SqlDataReader sqlReader = null;

            try
            {
                //Pripravi SQLCOMMAND objekt na vykonavanie
                dbCon.Open();
                sqlCom.Connection = dbCon;

                sqlReader = sqlCom.ExecuteReader(CommandBehavior.CloseConnection);

                while (sqlReader.Read())
                {
                    retObj.Add(
                        (itemType)Convert.ChangeType(sqlReader.GetValue(0), typeof(itemType)),
                        (itemType1)Convert.ChangeType(sqlReader.GetValue(1), typeof(itemType1)));
                }
                return retObj;

            }
            catch (Exception eCatch)
            {
                retObj.Add((itemType)Convert.ChangeType("Error", typeof(itemType)), (itemType1)Convert.ChangeType(eCatch.Message, typeof(itemType1)));
                return retObj;
            }
            finally
            {
                dbCon.Close();
                if (sqlReader != null) { sqlReader.Close(); }
            }
        }

    }
}
