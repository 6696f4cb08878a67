using System;
using System.Windows.Forms;

namespace BelneLia.APED.AspenProperties
{
	/// <summary>
	/// Picks the SQL Server instance (and the sqlcmd program) that the databases are restored to.
	/// </summary>
	public class ApRestoreDB : Form
	{
		public ApRestoreDB()
		{
			throw new NotImplementedException("Job 8 (switch from SQLLocalDB to SQL Server) is not implemented yet.");
		}

		public void SetSwitch()
		{
			throw new NotImplementedException("Job 8 (switch from SQLLocalDB to SQL Server) is not implemented yet.");
		}

		public bool IsCancel()
		{
			throw new NotImplementedException("Job 8 (switch from SQLLocalDB to SQL Server) is not implemented yet.");
		}

		public string sqlInstanceName
		{
			get { throw new NotImplementedException("Job 8 (switch from SQLLocalDB to SQL Server) is not implemented yet."); }
		}

		public string sqlCMDPath
		{
			get { throw new NotImplementedException("Job 8 (switch from SQLLocalDB to SQL Server) is not implemented yet."); }
		}
	}
}
