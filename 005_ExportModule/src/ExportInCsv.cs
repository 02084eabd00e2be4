using log4net;
using System;
using System.Data;
using System.IO;

namespace ExportModule
{
    class ExportInCsv
    {
        string m_strClassName;
        private static ILog m_objLogFile;

        public ExportInCsv()
        {
            m_strClassName = "ExportInCsv";
        }

        public void CreateCSVfile(DataTable dtable, string strFilePath,Boolean append)
        {
            string l_strFuncName = "CreateCSVfile";
            int temp = 0;
            try
            {
                m_objLogFile = LogManager.GetLogger("ExportInCsv");
                string content = null;
                
                string strFilePath2 = Path.GetDirectoryName(strFilePath);
                string fileName = Path.GetFileName(strFilePath);
                while (System.IO.File.Exists(Path.Combine(strFilePath2, fileName)))
                {
                    // Each retry rebuilds the name from the original path, so candidates are
                    // "name(0).ext", "name(1).ext" and so on, never "name(0)(1).ext".
                    fileName = Path.GetFileNameWithoutExtension(strFilePath);
                    var ext = Path.GetExtension(strFilePath);
                    fileName = fileName + "(" + temp + ")" + ext;
                    temp = temp + 1;
                }
                strFilePath2 = Path.Combine(strFilePath2, fileName);
                // The loop only picks a name that does not exist yet, so append has no earlier
                // content to add to here.
                StreamWriter sw2 = new StreamWriter(strFilePath2, append);
                int icolcount = dtable.Columns.Count;
                for (int i = 0; i < icolcount; i++)
                {
                    // A DataColumn writes as its ColumnName, giving the header line.
                    sw2.Write(dtable.Columns[i]);
                    if (i < icolcount - 1)
                    {
                        sw2.Write(",");
                    }
                }
                sw2.Write(sw2.NewLine);
                foreach (DataRow drow in dtable.Rows)
                {
                    for (int i = 0; i < icolcount; i++)
                    {
                        // A DBNull value leaves the field empty, but the separator is still
                        // written so columns stay aligned.
                        if (!Convert.IsDBNull(drow[i]))
                        {
                            content = drow[i].ToString();
                            // Commas become underscores because values are not quoted; a comma
                            // would shift every later column.
                            content = content.Replace(",", "_");
                           
                            sw2.Write(content);
                        }
                        if (i < icolcount - 1)
                        {
                            sw2.Write(",");
                        }
                    }
                    sw2.Write(sw2.NewLine);
                }
                sw2.Close();
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the caller gets no exception, and the writer is not
                // closed on this path.
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + l_strFuncName + ex);
            }
        }
    }
}
