/*
 * Creates the report's COM objects by ProgID through late binding, and writes an export's database
 * form to a stream. Every creation failure surfaces as one exception with a fixed message.
 * ZipExportDBToStream buffers the exported text in memory and writes its byte length as a
 * four-byte prefix. It then copies the text in 2000-byte chunks through a ZOutputStream wrapped
 * around the caller's stream.
 */
using System;

namespace IxmeVio.Net.Report
{
    public class QHelper
    {
        public static IExport CreateExportClass()
        {
            string err="创建QReport.Export对象失败，可能是QReport.dll没注册引起的。";
            object obj = null;
            // Any exception from CreateObject is discarded; a null or non-IExport result then
            // throws the generic exception.
            try { obj = Microsoft.VisualBasic.Interaction.CreateObject("QReport.Export"); } catch (Exception) { }
            IExport exp = obj as IExport;
            if (exp == null)
                throw new Exception(err);
            return exp;
        }

        public static IQPie CreatePieChart()
        {
            string err = "创建QReport.Export对象失败，可能是QReport.dll没注册引起的。";
            object obj = null;
            try { obj = Microsoft.VisualBasic.Interaction.CreateObject("QReport.QPie"); } catch (Exception) { }
            IQPie exp = obj as IQPie;
            if (exp == null)
                throw new Exception(err);
            return exp;
        }

        public static bool ZipExportDBToStream(IExport exp, System.IO.Stream stream)
        {
            object s = exp.ExportToDB();
            //要导出的，都在这里了
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // StreamWriter encodes as UTF-8 by default, so the prefix counts encoded bytes, not
            // characters.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(ms);
            sw.Write(s);
            sw.Flush();
            IxmeVio.Net.ZLib.ZOutputStream zout = new IxmeVio.Net.ZLib.ZOutputStream(stream, -1);
            long ms_len = ms.Length;
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            //写入长度
            zout.WriteByteDirect((byte)(ms_len & 0xff));
            zout.WriteByteDirect((byte)((ms_len >> 8) & 0xff));
            zout.WriteByteDirect((byte)((ms_len >> 16) & 0xff));
            zout.WriteByteDirect((byte)((ms_len >> 24) & 0xff));
            //复制数据流
            try
            {
                CopyStream(ms, zout);
            }
            finally
            {
                // Flush and Close run even if copying throws; the method returns true whenever no
                // exception escapes.
                zout.Flush();
                zout.Close();
                ms.Close();
            }
            return true;
        }

        private static void CopyStream(System.IO.Stream input, System.IO.Stream output)
        {
            byte[] buffer = new byte[2000];
            int len;
            while ((len = input.Read(buffer, 0, 2000)) > 0)
            {
                output.Write(buffer, 0, len);
            }
            output.Flush();
        }
    }
}
