/*
 * Holds the five parts of a database connection string in public fields, with Access-style
 * defaults. ConnString joins them into a "key=value;" string and parses such a string back into
 * the fields.
 */
using System;

namespace IxmeVio.Net.Dataset
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class IConnStr
	{
		public string __type="Access";
		public string __host="localhost";
		public string __db="school.mdb";
		public string __user="Admin";
		public string __pass;

		/// <summary>
		/// CloneTo copies all five fields into t, and CloneFrom copies them the other way; neither
		/// checks t for null.
		/// </summary>
		public void CloneTo(IConnStr t)
		{
			t.__type=__type;
			t.__host=__host;
			t.__db=__db;
			t.__user=__user;
			t.__pass=__pass;
		}

		public void CloneFrom(IConnStr t)
		{
			__type=t.__type;
			__host=t.__host;
			__db=t.__db;
			__user=t.__user;
			__pass=t.__pass;
		}

		public string ConnString
		{
			get
			{
				// Every key is always written, so a null password appears as "Password=;".
				return string.Format("DotNetDBType={0};Data Source={1};Initial Catalog={2};User ID={3};Password={4};",
					__type, __host, __db, __user,__pass);
			}
			set
			{
				// Each part is matched by substring, so a key missing from the value leaves its
				// field unchanged. A matching part without "=" sets its field to an empty string.
				string[] parts=value.Split(';');
				string[] keyValue;
				foreach(string part in parts)
				{
					keyValue=part.Split('=');
					if(part.IndexOf("DotNetDBType")>=0)
						__type=keyValue.Length>=2?keyValue[1]:string.Empty;
					if(part.IndexOf("Data Source")>=0)
						__host=keyValue.Length>=2?keyValue[1]:string.Empty;
					if(part.IndexOf("Initial Catalog")>=0)
						__db=keyValue.Length>=2?keyValue[1]:string.Empty;
					if(part.IndexOf("User ID")>=0)
						__user=keyValue.Length>=2?keyValue[1]:string.Empty;
					if(part.IndexOf("Password")>=0)
						__pass=keyValue.Length>=2?keyValue[1]:string.Empty;
				}
			}
		}
	}
}
