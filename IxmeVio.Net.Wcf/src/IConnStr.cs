/*
 * Holds one connection's settings (database type, host, catalog, user, password, service address)
 * with defaults, and converts them to and from one semicolon-separated key=value string. CloneTo
 * and CloneFrom copy all six fields between two instances in opposite directions.
 */
using System;

namespace IxmeVio.Net.Wcf
{
    public class IConnStr
    {
        internal string __type = "sql";
        internal string __host = "localhost";
        internal string __db = "master";
        internal string __user = "sa";
        /// <summary>
        /// With no default, this stays null until set, and the getter then writes "Password=" with
        /// nothing after it.
        /// </summary>
        internal string __pass;
        internal string __url = "http://localhost:8088/IxmeVio.svc";

        /// <summary>
        /// Overwrites every field of t with this instance's values; CloneFrom copies the other way.
        /// </summary>
        internal void CloneTo(IConnStr t)
        {
            t.__type = __type;
            t.__host = __host;
            t.__db = __db;
            t.__user = __user;
            t.__pass = __pass;
            t.__url = __url;
        }

        internal void CloneFrom(IConnStr t)
        {
            __type = t.__type;
            __host = t.__host;
            __db = t.__db;
            __user = t.__user;
            __pass = t.__pass;
            __url = t.__url;
        }

        internal string ConnString
        {
            get
            {
                // The keys written here are the same ones the setter matches, so a string from the
                // getter reads back into the same fields.
                return string.Format("DotNetDBType={0};Data Source={1};Initial Catalog={2};User ID={3};Password={4};URL={5}",
                    __type, __host, __db, __user, __pass, __url);
            }
            set
            {
                // Splitting on ';' has no escaping, so a password containing ';' is cut short when
                // read back.
                string[] parts = value.Split(";".ToCharArray());
                foreach (string part in parts)
                {
                    // Keys not present leave their field unchanged.
                    string[] keyValue = part.Split("=".ToCharArray(), 2);
                    // Keys are trimmed and compared case-sensitively, while values keep their
                    // spaces, so "URL= x" stores " x"; unknown keys are ignored.
                    if (keyValue[0].Trim() == "DotNetDBType")
                    {
                        __type = (keyValue.Length >= 2) ? keyValue[1] : string.Empty;
                    }
                    if (keyValue[0].Trim() == "Data Source")
                    {
                        __host = (keyValue.Length >= 2) ? keyValue[1] : string.Empty;
                    }
                    if (keyValue[0].Trim() == "Initial Catalog")
                    {
                        __db = (keyValue.Length >= 2) ? keyValue[1] : string.Empty;
                    }
                    if (keyValue[0].Trim() == "User ID")
                    {
                        __user = (keyValue.Length >= 2) ? keyValue[1] : string.Empty;
                    }
                    if (keyValue[0].Trim() == "Password")
                    {
                        __pass = (keyValue.Length >= 2) ? keyValue[1] : string.Empty;
                    }
                    if (keyValue[0].Trim() == "URL")
                    {
                        __url = (keyValue.Length >= 2) ? keyValue[1] : string.Empty;
                    }
                }
            }
        }
    }
}
