/*
 * Holds a rectangle as four grid corners, all -1 until set, readable per coordinate or as packed
 * ints with x in the high 16 bits and y in the low 16. SetPos orders each axis so the first corner
 * is the smaller one, while the single-coordinate setters keep that order by dragging the opposite
 * edge along. MoveTo shifts without resizing, and Margen grows the box to cover another.
 */
using System;
using System.Xml;

namespace IxmeVio.Net.InputBase
{
    public class Box
    {
        int __x0 = -1;
        int __y0 = -1;
        int __x1 = -1;
        int __y1 = -1;

        public Box()
        {
        }

        public Box(int p0, int p1)
        {
            SetPos(p0, p1);
        }

        public void SetPos(int x0, int y0, int x1, int y1)
        {
            __x0 = x0;
            __y0 = y0;
            __x1 = x1;
            __y1 = y1;

            // Swaps so x0 <= x1 and y0 <= y1; SetPos(5, 9, 2, 3) stores (2, 3)-(5, 9).
            if (__x0 > __x1)
            {
                int t = __x1;
                __x1 = __x0;
                __x0 = t;
            }
            if (__y0 > __y1)
            {
                int t = __y1;
                __y1 = __y0;
                __y0 = t;
            }
        }

        public void SetPos(int p0, int p1)
        {
            // p0 = 0x00030005 gives x0 = 3, y0 = 5; the shift is arithmetic, so a negative packed
            // value yields a negative x.
            SetPos(p0 >> 16, p0 & 65535, p1 >> 16, p1 & 65535);
        }

        public int X0
        {
            // The Int16 cast makes a stored 40000 read back as -25536.
            get { return (Int16)__x0; }
            set
            {
                __x0 = value;
                // Setting X0 past X1 pulls X1 to the same value, collapsing the width to zero
                // instead of swapping.
                if (__x1 < __x0)
                {
                    __x1 = value;
                }
            }
        }
        public int Y0
        {
            get { return (Int16)__y0; }
            set
            {
                __y0 = value;
                if (__y1 < __y0)
                {
                    __y1 = value;
                }
            }
        }
        public int X1
        {
            get { return (Int16)__x1; }
            set
            {
                __x1 = value;
                if (__x0 > __x1)
                {
                    __x0 = value;
                }
            }
        }
        public int Y1
        {
            get { return (Int16)__y1; }
            set
            {
                __y1 = value;
                if (__y0 > __y1)
                {
                    __y0 = value;
                }
            }
        }

        public int Pos0
        {
            get
            {
                // Packs the raw fields: x0 = 2, y0 = 7 gives (2 << 16) + 7 = 131079.
                int pos = __x0;
                pos <<= 16;
                pos += __y0;
                return pos;
            }
            set
            {
                int x = value >> 16;
                int y = value & 65535;

                // The low half passes through Int16, so 65535 becomes -1.
                X0 = (Int16)x;
                Y0 = (Int16)y;
            }
        }
        public int Pos1
        {
            get
            {
                int pos = X1;
                pos <<= 16;
                pos += Y1;
                return pos;
            }
            set
            {
                int x = value >> 16;
                int y = value & 65535;

                X1 = (Int16)x;
                Y1 = (Int16)y;
            }
        }
        public void MoveTo(int pos)
        {
            // -1 means no position and leaves the box unchanged.
            if (pos == -1)
            {
                return;
            }

            int x = pos >> 16;
            int y = pos & 65535;
            MoveTo(x, y);
        }

        public void MoveTo(int x, int y)
        {
            // Negatives clamp to 0 and size is kept: (2,3)-(5,9) moved to (10,-4) becomes
            // (10,0)-(13,6).
            if (x < 0) { x = 0; }
            if (y < 0) { y = 0; }

            int dx = __x1 - __x0;
            int dy = __y1 - __y0;

            __x0 = x;
            __y0 = y;
            __x1 = __x0 + dx;
            __y1 = __y0 + dy;
        }


        public void ClonePosTo(Box box)
        {
            box.SetPos(__x0, __y0, __x1, __y1);
        }

        public void ClonePosFrom(Box box)
        {
            // Goes through the Int16 getters and SetPos, so the copy is reordered.
            SetPos(box.X0, box.Y0, box.X1, box.Y1);
        }

        public void Margen(Box box)
        {
            // Grows to the union of both boxes; an unset box keeps -1 as its minimum corner.
            __x0 = Math.Min(__x0, box.X0);
            __y0 = Math.Min(__y0, box.Y0);
            __x1 = Math.Max(__x1, box.X1);
            __y1 = Math.Max(__y1, box.Y1);
        }

        public void ReadPosFromXML(XmlNode node)
        {
            // Assigned directly with no reordering; a missing or non-numeric attribute becomes -1.
            __x0 = XmlHelper.ReadAttribFromXMLAsInt(node, "x0");
            __y0 = XmlHelper.ReadAttribFromXMLAsInt(node, "y0");
            __x1 = XmlHelper.ReadAttribFromXMLAsInt(node, "x1");
            __y1 = XmlHelper.ReadAttribFromXMLAsInt(node, "y1");
        }
    }
}
