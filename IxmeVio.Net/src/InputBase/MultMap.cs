/*
 * Chained drop-down lists are described here: a map is an ordered list of steps, and each step
 * pairs a form field with an SQL statement and a default value, so each list's options depend on
 * the choices made in the lists before it. Maps are loaded from and saved to a MultMaps XML
 * element, deep-copied through Clone, and looked up by their Text. To fill a list, the chosen
 * values of earlier steps become key0, key1 and so on. GetMapSQL then picks the step's statement
 * and substitutes those keys, GetMapValues runs it and reads key/label pairs, and BuildCombo
 * renders the pairs as an HTML select. BuildScript wraps a template chosen by step count and fills
 * in the field names.
 */
using System;
using System.Collections.Generic;
using IxmeVio.Net.IData;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;

namespace IxmeVio.Net.InputBase
{
    /// <summary>
    /// Steps are held in order, and a step's position decides how many preceding keys its query
    /// receives.
    /// </summary>
    public class MultMap : List<MultMap.Step>
    {
        /// <summary>
        /// Map name, matched by FindMuleMap and written as the Name attribute.
        /// </summary>
        public string Text;
        public MultMap()
        { }
        /// <summary>
        /// Appends copies of the other map's steps rather than replacing them, so calling it on a
        /// non-empty map keeps its old steps in front; Clone avoids this by starting from a new
        /// map.
        /// </summary>
        public void CloneFrom(MultMap map)
        {
            Text = map.Text;
            for (int i = map.Count, j = 0; j < i; j++)
            {
                Step step = map[j];
                AddStep(step.Field, step.SQL, step.DefVal);
            }
        }
        public MultMap Clone()
        {
            MultMap map = new MultMap();
            map.CloneFrom(this);
            return map;
        }
        /// <summary>
        /// Linear search returning the first map whose Text equals name exactly, or null when none
        /// matches or the list is empty.
        /// </summary>
        public static MultMap FindMuleMap(List<MultMap> from, string name)
        {
            foreach (MultMap map in from)
            {
                if (map.Text == name)
                    return map;
            }
            return null;
        }
        /// <summary>
        /// Empties the target first, then adds a clone of each source map, so step objects are not
        /// shared between the two lists.
        /// </summary>
        public static void CloseTo(List<MultMap> from, List<MultMap> to)
        {
            to.Clear();
            for (int i = from.Count, j = 0; j < i; j++)
                to.Add(from[j].Clone());
        }

        //xml
        public static void ReadMultMapsFromXML(XmlNode nodeRoot, List<MultMap> maps)
        {
            // Reads into a new list and then replaces the caller's list with clones of it, so a
            // missing or misnamed root leaves maps empty.
            List<MultMap> maps1 = ReadMultMapsFromXML(nodeRoot);
            CloseTo(maps1, maps);
        }
        public static List<MultMap> ReadMultMapsFromXML(XmlNode nodeRoot)
        {
            List<MultMap> maps = new List<MultMap>();
            if (nodeRoot == null) return maps;
            // Any root other than MultMaps yields an empty list rather than an error, and children
            // not named Map are skipped below.
            if (nodeRoot.Name != "MultMaps") return maps;
            foreach (XmlNode cnode in nodeRoot.ChildNodes)
            {
                if (cnode.Name != "Map") continue;
                MultMap map = new MultMap();
                map.Text = XmlHelper.ReadAttribFromXML(cnode, "Name");
                map.ReadFromXML(cnode);
                maps.Add(map);
            }
            return maps;
        }
        public static XmlNode WriteMultMapsXML(XmlDocument doc, List<MultMap> maps)
        {
            XmlNode node = doc.CreateElement("MultMaps");
            foreach (MultMap map in maps)
            {
                XmlNode node1 = map.WriteXML(doc);
                if (node1 != null) node.AppendChild(node1);
            }
            return node;
        }
        public void ReadFromXML(XmlNode nodeRoot)
        {
            if (nodeRoot == null) return;
            if (nodeRoot.Name != "Map") return;
            // Existing steps are dropped before reading, and only Field and SQL are taken from
            // each Step element, so DefVal stays empty after loading.
            this.Clear();
            foreach (XmlNode cnode in nodeRoot.ChildNodes)
            {
                if (cnode.Name != "Step") continue;
                Step s = new Step();
                s.Field = XmlHelper.ReadAttribFromXML(cnode, "Field");
                s.SQL = XmlHelper.ReadAttribFromXML(cnode, "SQL");
                this.Add(s);
            }
        }
        public XmlNode WriteXML(XmlDocument doc)
        {
            XmlNode node = doc.CreateElement("Map");
            // Only Name, Field and SQL are written; DefVal is not stored in the XML.
            XmlHelper.WriteAttribToXml(doc, node, "Name", Text);
            foreach (Step s in this)
            {
                XmlNode node1 = doc.CreateElement("Step");
                node.AppendChild(node1);
                XmlHelper.WriteAttribToXml(doc, node1, "Field", s.Field);
                XmlHelper.WriteAttribToXml(doc, node1, "SQL", s.SQL);
            }
            return node;
        }

        //steps
        public void AddStep(string fieldname, string sql, string value)
        {
            Step s = new Step();
            s.Field = fieldname;
            s.SQL = sql;
            s.DefVal = value;
            this.Add(s);
        }
        /// <summary>
        /// Returns null, not an exception, for an index outside 0..Count-1.
        /// </summary>
        public Step GetItem(int stepno)
        {
            if (stepno < 0) return null;
            if (stepno >= this.Count) return null;
            return this[stepno];
        }
        /// <summary>
        /// Same bounds rule as GetItem, but yields an empty string.
        /// </summary>
        public string GetStepKey(int stepno)
        {
            if (stepno < 0) return string.Empty;
            if (stepno >= this.Count) return string.Empty;
            return this[stepno].Field;
        }

        public string BuildScript()
        {
            string script = string.Empty;
            int count = this.Count;
            // Templates exist for two to six steps; any other count leaves the script empty, so
            // only the bare script tags are returned.
            if (count == 2) script = QHelper.scripts2;
            if (count == 3) script = QHelper.scripts3;
            if (count == 4) script = QHelper.scripts4;
            if (count == 5) script = QHelper.scripts5;
            if (count == 6) script = QHelper.scripts6;
            script = script.Insert(0, @"<script type=""text/javascript"">" + "\n");
            script += "\n</script>\n";
            // Placeholders f1..fN are replaced in step order, e.g. with steps Province and City,
            // f1 becomes Province and f2 becomes City.
            for (int i = 0; i < count; i++)
            {
                Step step = this[i];
                script = script.Replace(string.Format("f{0}", i + 1), step.Field);
            }
            return script;
        }
        public string BuildCombo(IQConnection conn, string name)
        {
            return BuildCombo(conn, name, string.Empty);
        }
        /// <summary>
        /// Walks the steps in order, collecting each earlier step's DefVal as a key. At the step
        /// whose Field equals name, it queries with the keys gathered so far and returns the
        /// select. For the third step, keys holds the first two DefVals, so GetMapSQL uses the
        /// third statement. Returns an empty string if no step with that field yields a non-null
        /// query result.
        /// </summary>
        public string BuildCombo(IQConnection conn, string name, string value)
        {
            List<string> keys = new List<string>();
            for (int i = this.Count, j = 0; j < i; j++)
            {
                Step step = this[j];
                if (step.Field == name)
                {
                    // The new value stays in the step, so later BuildCombo calls use it as the key
                    // for the steps that follow.
                    step.DefVal = value;
                }
                List<KeyValuePair<string, string>> pair = null;
                if (name == step.Field)
                {   //取数据
                    pair = GetMapValues(conn, keys);
                }
                keys.Add(step.DefVal);

                if (pair != null) return BuildCombo(pair, step.Field, value);
            }
            return string.Empty;
        }
        /// <summary>
        /// Works like the name-based form, but picks the step by zero-based index and uses its
        /// stored DefVal as the selection; an out-of-range index gives an empty string.
        /// </summary>
        public string BuildCombo(IQConnection conn, int fieldno)
        {
            List<string> keys = new List<string>();
            for (int i = this.Count, j = 0; j < i; j++)
            {
                Step step = this[j];
                List<KeyValuePair<string, string>> pair = null;
                if (fieldno == j)
                {   //取数据
                    pair = GetMapValues(conn, keys);
                }
                keys.Add(step.DefVal);

                if (pair != null) return BuildCombo(pair, step.Field, step.DefVal);
            }
            return string.Empty;
        }
        /// <summary>
        /// Renders one select per step, concatenated, each filtered by the DefVals of all steps
        /// before it; a step whose query yields null still emits an empty select.
        /// </summary>
        public string BuildCombo(IQConnection conn)
        {
            List<string> keys = new List<string>();
            string str = string.Empty;
            for (int i = this.Count, j = 0; j < i; j++)
            {
                Step step = this[j];
                List<KeyValuePair<string, string>> pair = GetMapValues(conn, keys);
                keys.Add(step.DefVal);
                str += BuildCombo(pair, step.Field, step.DefVal);
            }
            return str;
        }
        /// <summary>
        /// Writes a select whose name and id are the field, with HTML-encoded keys and labels; a
        /// null list gives an empty select.
        /// </summary>
        private string BuildCombo(List<KeyValuePair<string, string>> comboxvalues, string id, string defval)
        {
            string str = string.Format(@"<select name='{0}' id='{0}'>" + "\n", id);
            if (comboxvalues == null) return str + "</select>\n";
            foreach (KeyValuePair<string, string> kp in comboxvalues)
            {
                string kstr = string.Format(@"  <option value='{0}' selected='false'>{1}</option>" + "\n", System.Net.WebUtility.HtmlEncode(kp.Key), System.Net.WebUtility.HtmlEncode(kp.Value));
                if (!string.IsNullOrEmpty(defval))
                {
                    // The first option whose key or label equals defval is marked selected, and
                    // clearing defval stops later duplicates from also being marked. For example,
                    // defval "2" with options (1,a),(2,b) marks only the second.
                    if (defval == kp.Key || defval == kp.Value)
                    {
                        kstr = kstr.Replace(@" selected='false'", @" selected='true'");
                        defval = string.Empty;
                    }
                }
                // Unselected options lose the placeholder attribute entirely.
                kstr = kstr.Replace(@" selected='false'", string.Empty);
                str += kstr;
            }
            str += "</select>\n";
            return str;
        }

        public List<KeyValuePair<string, string>> GetMapValues(IQConnection conn)
        {
            // A null key list means no keys, so the first step's statement is used.
            return GetMapValues(conn, (IList)null);
        }
        public List<KeyValuePair<string, string>> GetMapValues(IQConnection conn, string key0, string key1, string key2)
        {
            List<string> keys = new List<string>();
            keys.Add(key0);
            keys.Add(key1);
            keys.Add(key2);
            return GetMapValues(conn, keys);
        }
        public List<KeyValuePair<string, string>> GetMapValues(IQConnection conn, string key0, string key1)
        {
            List<string> keys = new List<string>();
            keys.Add(key0);
            keys.Add(key1);
            return GetMapValues(conn, keys);
        }
        public List<KeyValuePair<string, string>> GetMapValues(IQConnection conn, string key)
        {
            List<string> keys = new List<string>();
            keys.Add(key);
            return GetMapValues(conn, keys);
        }
        public List<KeyValuePair<string, string>> GetMapValues(IQConnection conn, IList keys)
        {
            NameValueCollection maps = new NameValueCollection();
            // Each list item becomes keyN by position. A null item becomes an empty string but
            // still counts as present, which moves GetMapSQL on to a later step.
            for (int i = 0; keys != null && i < keys.Count; i++)
            {
                maps[string.Format("key{0}", i)] = Convert.ToString(keys[i]);
            }
            return GetMapValues(conn, maps);
        }
        public List<KeyValuePair<string, string>> GetMapValues(IQConnection conn, NameValueCollection maps)
        {
            List<KeyValuePair<string, string>> kvs = new List<KeyValuePair<string, string>>();
            string sql = GetMapSQL(maps);
            // Returns null, not an empty list, when no statement applies; BuildCombo treats null
            // differently from a query with no rows.
            if (string.IsNullOrEmpty(sql))
            {   //无效
                return null;
            }
            IQRecordset rs = conn.Execute(sql);
            // Column 0 is read as the option key and column 1 as its label, row by row until EOF.
            while (!rs.EOF)
            {
                string k = Convert.ToString(rs.GetCollect(0));
                string v = Convert.ToString(rs.GetCollect(1));
                kvs.Add(new KeyValuePair<string, string>(k, v));
                rs.MoveNext();
            }
            return kvs;
        }
        public string GetMapSQL(IList keys)
        {
            // Unlike the GetMapValues overload, a null list here returns an empty string instead
            // of the first statement.
            if (keys == null) return string.Empty;
            NameValueCollection maps = new NameValueCollection();
            for (int i = 0; i < keys.Count; i++)
            {
                maps[string.Format("key{0}", i)] = Convert.ToString(keys[i]);
            }
            return GetMapSQL(maps);
        }
        public string GetMapSQL(NameValueCollection maps)
        {
            List<string> strs = new List<string>();
            foreach (Step step in this)
            {
                strs.Add(step.SQL);
            }
            int count = strs.Count;
            string str = string.Empty;
            if (count == 0)
            {
                return string.Empty; //找不到对象
            }
            int ind = 0;
            // Finds the highest keyN present, checking key10 down to key0, and sets ind one past
            // it. Keys beyond key10 are ignored, and a gap such as key0 missing with key1 present
            // still gives ind 2.
            for (int i = 10; i >= 0; i--)
            {
                string k = string.Format("key{0}", i);
                string[] strvalues = maps.GetValues(k);
                if (strvalues != null && strvalues.Length > 0)
                {
                    ind = i + 1;
                    break;
                }
            }
            // With ind keys, the statement of step ind is used; for example, key0 and key1 set
            // with three steps selects the third statement. If there are no more steps than keys,
            // str stays empty.
            if (count > ind)
                str = strs[ind]; //前面是取值语句，本语句为取名语句
            for (int i = 0; i < ind; i++)
            {
                string kstr = string.Format("key{0}", i);
                string vstr = maps[kstr];
                // Single quotes are doubled before the value replaces the [keyN] token, so a value
                // like it's stays inside an SQL string literal.
                if (vstr != null) vstr = vstr.Replace("'", "''");
                str = str.Replace("[" + kstr + "]", vstr);
            }
            // A one-step map always returns its only statement unsubstituted, whatever keys were
            // passed.
            if (count == 1)
                str = strs[0]; //只有一条语句。名值直接在语台中获取
            return str;
        }

        /// <summary>
        /// One level of the chain: the form field it fills, the statement that lists its options,
        /// and the currently chosen value.
        /// </summary>
        public class Step
        {
            public string Field = string.Empty;
            public string SQL = string.Empty;
            public string DefVal = string.Empty;
        }
    }
}
