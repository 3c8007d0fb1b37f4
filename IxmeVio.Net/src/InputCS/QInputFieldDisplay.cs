/*
 * Builds WinForms input controls for form fields and places them in a parent control. The first
 * Create overload picks an IFieldDisplay class from the field's ShowType and attaches the
 * InputHelper. The second overload asks that class to build its control, names the control after
 * the field and positions it from the field's pixel geometry. CreateLabel and CreateButton place
 * static text the same way. Each display class keeps one control for its lifetime and reads the
 * entered value back from it through getValue.
 */
using System;
using System.Windows.Forms;
using IxmeVio.Net.InputLib;

namespace IxmeVio.Net.InputCS
{
    class FieldDisplay 
    {
        internal static IFieldDisplay Create(Control parent,InputHelper info,EditField field,Object oValue)
        {
             // A null here means ShowType was null or matched no keyword, and nothing is added to
             // the parent.
             IFieldDisplay c = NewDisplayControl(field);
             if (c == null) return null;
             c.info = info;
             return Create(parent, c, field, oValue);
         }

        //重新设置
        internal static IFieldDisplay Create(Control parent, IFieldDisplay disfield, EditField field, Object oValue)
        {
             if (disfield == null) return null;
             Control c = disfield.BuildDisplayControl(field, oValue);
             //基全属性设置
             c.Name = field.FieldName;
            // The control joins the parent before its bounds are set, so Left, Top, Width and
            // Height apply to an already-parented control.
            parent.Controls.Add(c);
            c.Left = field.LeftInPix;
            c.Top = field.TopInPix;
            // Each size is one pixel smaller than the field box: a 100x20 field gives a 99x19
            // control, leaving a one-pixel gap on the right and bottom.
            c.Width = field.WidthInPix - 1;
            c.Height = field.HeightInPix - 1;
            return disfield;
        }

        /// <summary>
        /// 根据"E-ShowType"属性，得到相应的
        /// "控件绘署"对象
        /// </summary>
        private static IFieldDisplay NewDisplayControl(EditField field)
        {
             String s = field.ShowType;
             if (s == null) return null;
             // Lower-casing makes the keyword match case-insensitive.
             s = s.ToLower();
             IFieldDisplay c = null;
             // Substring tests run in this order, so the first match wins. "DateEdit" becomes
             // "dateedit", which contains "edit", so it gets a TextBoxField rather than a
             // DateTimeField. Any ShowType containing "select" or "dropdown" becomes a combo box,
             // whatever else it contains.
             if (s.IndexOf("select") >=0 || s.IndexOf("dropdown")>=0 || s.IndexOf("dropdownlist")>=0)  c = new ComboBoxField();
             else if (s.IndexOf("edit") >=0 || s.IndexOf("editbox")>=0 || s.IndexOf("textbox")>=0)  c = new TextBoxField();
             else if (s.IndexOf("date") >=0 || s.IndexOf("datetime")>=0) c = new DateTimeField();
             return c;
         }

        /// <summary>
        /// 创建标签栏
        /// </summary>
        public static Label CreateLabel(Control parent,LabelField field)
        {
            Label lbl = new Label();
            // Only the low four bits of Align count. For example, 0x12 gives 2, which is
            // MiddleRight. Values other than 0 and 2 keep the control's default alignment.
            if ((field.Align & 0xF) == 0) lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            else if ((field.Align & 0xF) == 2) lbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            lbl.Left = field.LeftInPix;
            lbl.Top = field.TopInPix;
            lbl.Width = field.WidthInPix-1;
            lbl.Height = field.HeightInPix -1;
            lbl.Text = field.Text;
            parent.Controls.Add(lbl);
            return lbl;
        }

        public static Button CreateButton(Control parent, LabelField field)
        {
            Button btn = new Button();
            // Same alignment rule as the label: 0 is centred, 2 is right-aligned, and anything
            // else keeps the button's default.
            if ((field.Align & 0xF) == 0) btn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            else if ((field.Align & 0xF) == 2) btn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            btn.Left = field.LeftInPix;
            btn.Top = field.TopInPix;
            btn.Width = field.WidthInPix - 1;
            btn.Height = field.HeightInPix - 1;
            btn.Text = field.Text;
            parent.Controls.Add(btn);
            return btn;
        }
    }

    /// <summary>
    /// 可编辑的文本
    /// </summary>
    class TextBoxField : IFieldDisplay {
        /// <summary>
        /// This single TextBox is configured and returned on every BuildDisplayControl call, so
        /// building twice reuses the same control.
        /// </summary>
        private TextBox textBox1 = new TextBox();
        public override Control BuildDisplayControl(EditField field, object oValue) {
            // Read-only disables the whole box rather than setting TextBox.ReadOnly.
            if (field.IsReadOnly)            textBox1.Enabled = false;
            if (oValue != null) textBox1.Text = oValue.ToString();
            // Multiline lets the Height set by Create take effect; a single-line TextBox keeps a
            // font-based height.
            textBox1.Multiline =true;
            return textBox1;
        }

        public override object getValue() {
            // The value always comes back as the box's string, never as a typed value.
            return textBox1.Text;
        }

        public override System.Windows.Forms.Control getControl() {
            return textBox1;
        }
    }

    /// <summary>
    /// 日期时间
    /// </summary>
    class DateTimeField : IFieldDisplay {
        private System.Windows.Forms.DateTimePicker dateTimePicker1 = new DateTimePicker();
        public override Control BuildDisplayControl(EditField field, object oValue) {
            if (field.IsReadOnly) dateTimePicker1.Enabled = false;
            dateTimePicker1.Format = DateTimePickerFormat.Custom;
            // Reads ShowType again, so it must be non-null here. Only a type containing "datetime"
            // shows the time; "date" alone shows the date only.
            String s = field.ShowType.ToLower();
            if (s.IndexOf("datetime") >= 0)
                dateTimePicker1.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            else
                dateTimePicker1.CustomFormat = "yyyy-MM-dd";
            // Values that are not DateTime, such as a date string, are ignored, and the picker
            // keeps its default of the current date and time.
            if (oValue != null && oValue is DateTime)
                dateTimePicker1.Value = Convert.ToDateTime(oValue);

            return dateTimePicker1;
        }

        public override object getValue() {
            // A picker always holds a date, so even a field the user never touched returns one.
            return dateTimePicker1.Value;
        }

        public override System.Windows.Forms.Control getControl() {
            return dateTimePicker1;
        }
    }

    /// <summary>
    /// Wraps a DatasEditControl that is either created here or supplied by the caller.
    /// BuildDisplayControl ignores the field and value, and getValue gives null, so the data is
    /// saved through DataSave instead.
    /// </summary>
    class DatasListViewField : IFieldDisplay {
        private DatasEditControl ctrl = null;
        public DatasListViewField() {
            ctrl = new DatasEditControl();
        }
        public DatasListViewField(DatasEditControl c) {
            ctrl = c;
        }

        public override Control BuildDisplayControl(EditField field, object oValue) {
            return ctrl;
        }

        public override object getValue() {
            return null;
        }

        public override System.Windows.Forms.Control getControl() {
            return ctrl;
        }

        public override void DataSave() {
            if (ctrl == null) return;
            ctrl.DataSave(true);
        }

    }
}
