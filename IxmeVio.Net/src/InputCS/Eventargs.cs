/*
 * Carry data for two events. One holds a form, a ListViewItem, a read-only flag and a string map;
 * the other holds a ListViewItem, copies of old and new field values, a cancel flag and a change
 * kind.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace IxmeVio.Net.InputCS
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BeforePopupEditFormEventArgs : EventArgs
    {
        public Dictionary<String, String> flag = null;
        public InputHelper info = null;
        public bool bReadOnly = false;
        public Form frm = null;
        public System.Windows.Forms.ListViewItem item = null;
    }

   

    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListViewChangeEventArgs : EventArgs
    {
        public System.Windows.Forms.ListViewItem __item = null;
        public Hashtable __fieldOldVals = new Hashtable();
        public Hashtable __fieldNewVals = new Hashtable();
        public bool __cancel = false;
        public enumListViewDataChangeType __change = enumListViewDataChangeType.enumDataChangeNone;

        /// <summary>
        /// Copies each entry into this object's own tables, so adding or removing keys in the
        /// caller's tables afterwards does not change these, though the values themselves are
        /// shared. A null table leaves the matching one empty.
        /// </summary>
        public ListViewChangeEventArgs(Hashtable OldVals, Hashtable NewVals)
        {
            if (OldVals != null)
            {
                foreach (object key in OldVals.Keys)
                {
                    this.__fieldOldVals[key] = OldVals[key];
                }
            }
            if (NewVals != null)
            {
                foreach (object key in NewVals.Keys)
                {
                    this.__fieldNewVals[key] = NewVals[key];
                }
            }
        }
    }

   
}
