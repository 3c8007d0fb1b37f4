/*
 * Shows one field of an edit form in a ComboBox and reads its value back. BuildDisplayControl sets
 * the box's style from the field's ShowType, fills it from the field's dictionary and selects the
 * entry matching the current value. It also records a map from each displayed text to the value to
 * return, which getValue uses to turn the shown text back into a key or value.
 */
using System;
using IxmeVio.Net.InputLib;
using System.Windows.Forms;
using IxmeVio.Net.Dataset;
using System.Collections.Specialized;

namespace IxmeVio.Net.InputCS
{
    class ComboBoxField :IFieldDisplay
    {


        private NameValueCollection mapDic = null;
        /// <summary>
        /// One ComboBox is created per instance and reused, so BuildDisplayControl, getControl and
        /// getValue all work on the same control.
        /// </summary>
        private ComboBox box = new ComboBox();

        public override Control BuildDisplayControl(EditField field, object oValue)
        {
            if (field.IsReadOnly)
                box.Enabled = false;
            string fieldname = field.FieldName;
            if (oValue != null)
                box.Text = oValue.ToString();
            
            string s = "";

            if (oValue != null)
                s = info.FormatValue(fieldname, oValue);

            // The checks use IndexOf, so "dropdownlist" matches the first branch and also the
            // later "dropdown" check. For example, ShowType "DropDownList" gives a non-editable
            // box whose Text is still set to the formatted value.
            string type = field.ShowType.ToLower();
            //type=select ,下拉框,不可编辑
            //type=dropdown, 可编辑下拉框, 
            if (type.IndexOf("select") >= 0 || type.IndexOf("dropdownlist") >= 0)
            {
                box.DropDownStyle = ComboBoxStyle.DropDownList;
            }
            else if (type.IndexOf("dropdown") >= 0)
            {
                box.DropDownStyle = ComboBoxStyle.DropDown;
            }
            RealField refield = field as RealField;
            IxmeVio.Net.InputLib.Dic dic = null;
            if (type.IndexOf("dropdown") >= 0)
            {
                //可编辑
                box.Text = s;
            }

            if (refield != null)
                dic = refield.Dic;
            if (dic != null)
            {
                // A NameValueCollection built this way compares keys case-insensitively. When two
                // items share the same display text, the later item's mapping replaces the earlier
                // one.
                mapDic = new NameValueCollection();

                int nTotal = dic.Count;
                for (int i = 0; i < nTotal; i++)
                {
                    IxmeVio.Net.InputLib.DicItem item = dic[i];
                    int index=box.Items.Add(item.Value);
                    // With DicIsFillKey, the current value is matched against item keys and the
                    // key is what getValue returns. Otherwise the display text is matched and
                    // returned as is.
                    if (refield.DicIsFillKey)
                    {
                        mapDic[item.Value] = item.Key;
                        if(item.Key==s)
                            box.SelectedIndex =index;
                    }
                    else
                    {
                        mapDic[item.Value] = item.Value;
                        if (item.Value == s)
                            box.SelectedIndex =index;

                    }

                    IxmeVio.Net.InputLib.QHelper.ReleaseObject(item);

                }
                IxmeVio.Net.InputLib.QHelper.ReleaseObject(dic);
            }

            return box;

        }



        public override object getValue()
        {
            // Text typed into an editable box that is not in the map, or that maps to an empty
            // string, is returned unchanged.
            if (mapDic == null)
                return box.Text;
            
            object o = mapDic[box.Text];
            if (o == null)
                return box.Text;

            string s=o.ToString();
            if (string.IsNullOrEmpty(s))
                return box.Text;

            return s;
            
        }

        public override Control getControl()
        {
            return box;
        }



    }
}
