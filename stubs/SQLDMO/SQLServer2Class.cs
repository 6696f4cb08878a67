// Stand-in for SQL-DMO (SQL Server's Distributed Management Objects, a COM library): the
// SQLServer2 object's list of the servers installed on a machine. The servers listed are the
// PostgreSQL servers running on this machine (see the SQL Server stand-in, SqlServerStandIn).
namespace SQLDMO
{
    using System;

    public class SQLServer2Class
    {
        public SQLServer2Class()
        {
        }

        /// <summary>
        /// The server names of the servers running on the named machine; only this machine's
        /// servers can be listed.
        /// </summary>
        public NameList ListInstalledInstances(string server)
        {
            return new NameListClass(SqlServerStandIn.SqlServer.ListLocalServers());
        }
    }
}
