/*
 * Declares what a field editor provides: build a control for a field and its initial value, expose
 * that control and its current value, and optionally save.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IxmeVio.Net.InputCS
{
    [ComVisible(false)]
    public abstract class IFieldDisplay :  IxmeVio.Net.InputLib.QHelper.IFieldDisplay
    {
       public abstract Control BuildDisplayControl(IxmeVio.Net.InputLib.EditField field, object oValue);
       public abstract object getValue();
       public abstract Control getControl();
       public virtual void DataSave()
       {

       }
       public virtual void DataWriteToMem()
       {

       }
       public InputHelper info = null;
    }
}
