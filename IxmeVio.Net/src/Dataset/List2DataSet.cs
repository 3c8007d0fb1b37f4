/*
 * Builds a DataSet with one DataTable from a list whose elements all share one runtime type.
 * SetListData stores the list and clears the cached type and set. GetDataSet checks the element
 * types, makes columns from public properties and then public fields whose types come from the
 * core library, and fills one row per element by reading those members through reflection. The
 * DataSet is kept in a field and owned by this object, so Dispose disposes it.
 */
using System;
using System.Collections.Generic;

using System.Reflection;
using System.Collections;
using System.Data;
namespace IxmeVio.Net.Dataset
{
    [System.Runtime.InteropServices.ComVisible(false)]
    class List2DataSet:IDisposable
    {
        public List2DataSet()
        {
            
        }
        private IList m_List;

        /// <summary>
        /// Clearing m_Type and m_DataSet makes the next GetDataSet rebuild from the new list
        /// instead of reusing the type or set from the previous one.
        /// </summary>
        public void SetListData(IList value)
        {
            m_List = value;
            m_Type = null;
            m_DataSet = null;
        }
        public DataSet GetDataSet()
        {
            if (m_List == null)
            {
                return null;
            } 

            // InitType throws when element types differ, so a mixed list surfaces as an exception
            // out of GetDataSet rather than as a null result.
            if(!InitType())
                return null;


           
            // Starting with null makes the first Init call create the table and add it to
            // m_DataSet. The second call sees it non-null and adds its columns to the same table,
            // so property columns come before field columns.
            DataTable dataTable = null;
            PropertyInfo[] propertyInfos= this.InitDataSetColumnsByPropertys(ref dataTable);
            FieldInfo[] fieldInfos = this.InitDataSetColumnsByFields(ref dataTable);

            //第二步添加行数据
            if (dataTable != null)
            {
                
                if (m_List != null)
                {
                    

                    // Each element becomes one row: for a list of 3 objects with public properties
                    // Name (string) and Age (int), the table gets columns Name and Age and 3 rows.
                    foreach (object obj in m_List)
                    {
                        DataRow dataRow = dataTable.NewRow();
                        
                        foreach (PropertyInfo property in propertyInfos)
                        {
                            object val = property.GetValue(obj, null);
                            // Null member values are stored as DBNull.Value, since a DataRow cell
                            // holds DBNull rather than null for missing data.
                            dataRow[property.Name] = val ?? DBNull.Value;
                        }

                        foreach (FieldInfo field in fieldInfos)
                        {
                            object val = field.GetValue(obj);
                            dataRow[field.Name] = val ?? DBNull.Value;
                        }

                        dataTable.Rows.Add(dataRow);
                    }

                }
            }
            
            

            // The same cached DataSet is returned on every call until SetListData gives a new list.
            // A second call adds another table to it, and Dispose destroys the set handed out here.
            return m_DataSet;
        }
        DataSet m_DataSet = null;

        public void Dispose()
        {
            if (m_List != null)
            {
                m_List = null;
            }
            if (m_Type != null)
            {
                m_Type = null;
            }
            if (m_DataSet != null)
            {
                m_DataSet.Dispose();
                m_DataSet = null;
            }
            GC.Collect();
        }
        

        /// <summary>
        /// 初始化列表泛型类型
        /// </summary>
        Type m_Type = null;
        /// <summary>
        /// Records the type of the first element in m_Type and throws if any later element has a
        /// different exact type, so a derived type counts as different. An empty list leaves m_Type
        /// null, so no columns are made and GetDataSet returns a set with one empty table.
        /// </summary>
        private bool InitType()
        {
            foreach (object obj in m_List)
            {
                if (m_Type == null)
                {
                    m_Type = obj.GetType();
                    
                }
                else
                {
                    //类型不一样。
                    if (m_Type != obj.GetType())
                    {
                        throw new Exception("not same type in list");
                    }
                    
                }
            }
            return true;
        }

        /// <summary>
        /// 为DataTable初始化列
        /// </summary>
        private PropertyInfo[] InitDataSetColumnsByPropertys(ref DataTable dataTable)
        {
            if(m_DataSet==null)
                m_DataSet = new DataSet();
            if (dataTable == null)
            {
                dataTable = new DataTable();
                m_DataSet.Tables.Add(dataTable);
            }
            
            List<PropertyInfo> propertyinfos = new List<PropertyInfo>();
            //第一步添加表的列头
            if (m_Type != null)
            {
                //获取PropertyInfo
                PropertyInfo[] propertys = m_Type.GetProperties();
                // GetProperties returns the public properties, both instance and static.
                if (propertys != null && propertys.Length > 0)
                {
                    foreach (PropertyInfo property in propertys)
                    {
                        // Only members that produced a column are returned, so the row loop reads
                        // exactly the members that have a matching column.
                        if (this.AddDataTableColumns(dataTable, property))
                        {
                            propertyinfos.Add(property);
                        }
                    }
                }
            }
            return propertyinfos.ToArray();
            
        }

        /// <summary>
        /// 为DataTable初始化列
        /// </summary>
        private FieldInfo[] InitDataSetColumnsByFields(ref DataTable dataTable)
        {
            if (m_DataSet == null)
                m_DataSet = new DataSet();
            if (dataTable == null)
            {
                dataTable = new DataTable();
                m_DataSet.Tables.Add(dataTable);
            }

            List<FieldInfo> fieldinfos = new List<FieldInfo>();
            //第一步添加表的列头
            if (m_Type != null)
            {
                //获取FieldInfo
                FieldInfo[] fields = m_Type.GetFields();
                // GetFields returns public fields only, so the private backing fields of
                // properties do not become extra columns.
                if (fields != null && fields.Length > 0)
                {
                    foreach (FieldInfo field in fields)
                    {
                        if (this.AddDataTableColumns(dataTable, field))
                        {
                            fieldinfos.Add(field);
                        }
                    }
                }
            }
            return fieldinfos.ToArray();

        }

        private bool AddDataTableColumns(DataTable datatable, FieldInfo member)
        {
            if (datatable == null || member == null)
                return false;
            DataColumn dataColumn = this.CreateDataColumn(member);
            if (dataColumn != null)
            {
                datatable.Columns.Add(dataColumn);
                return true;
            }
            return false;
        }

        private bool AddDataTableColumns(DataTable datatable, PropertyInfo property)
        {
            if (datatable == null || property==null)
                return false;
            DataColumn dataColumn = this.CreateDataColumn(property);
            if (dataColumn != null)
            {
                datatable.Columns.Add(dataColumn);
                return true;
            }
            return false;
        }

        private DataColumn CreateDataColumn(PropertyInfo property)
        {
            // Only properties whose type comes from the core library (int, string, DateTime and
            // the like) become columns. Properties of custom types and indexers are skipped.
            if (!property.PropertyType.Module.ScopeName.Equals(typeof(object).Module.ScopeName, StringComparison.InvariantCultureIgnoreCase) || property.GetIndexParameters().Length > 0)
            {
                return null;
            }
            
                // The column takes the member's name and declared type, and the row loop later
                // writes values under that same name.
                DataColumn dataColumn = new DataColumn(property.Name, property.PropertyType);
                return dataColumn;
           
         }
        private DataColumn CreateDataColumn(FieldInfo field)
        {
            // As with properties, only fields whose type comes from the core library become columns.
            if (!field.FieldType.Module.ScopeName.Equals(typeof(object).Module.ScopeName, StringComparison.InvariantCultureIgnoreCase))
            {
                return null;

            }

            DataColumn dataColumn = new DataColumn(field.Name, field.FieldType);
            return dataColumn;
            

        }

        


    }
}
