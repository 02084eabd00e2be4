/*
 * Writes a DataTable to a comma-separated text file under a name that does not clash with an
 * existing file: first a header line of columns, then one line per row. Any exception is caught
 * and logged through log4net rather than passed to the caller.
 */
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
            int intCopyNumber = 0;
            try
            {
                // The logger is fetched on each call and kept in the static field that the catch
                // block uses.
                m_objLogFile = LogManager.GetLogger("ExportInCsv");
                string content = null;
                
                string strSavePath = Path.GetDirectoryName(strFilePath);
                string fileName = Path.GetFileName(strFilePath);
                // While the name is taken, it tries "name(0).ext", then "name(1).ext", and so on;
                // if report.csv exists, report(0).csv is tried next.
                while (System.IO.File.Exists(Path.Combine(strSavePath, fileName)))
                {
                    fileName = Path.GetFileNameWithoutExtension(strFilePath);
                    var ext = Path.GetExtension(strFilePath);
                    fileName = fileName + "(" + intCopyNumber + ")" + ext;
                    intCopyNumber = intCopyNumber + 1;
                }
                strSavePath = Path.Combine(strSavePath, fileName);
                StreamWriter swCsv = new StreamWriter(strSavePath, append);
                int icolcount = dtable.Columns.Count;
                for (int i = 0; i < icolcount; i++)
                {
                    swCsv.Write(dtable.Columns[i]);
                    if (i < icolcount - 1)
                    {
                        swCsv.Write(",");
                    }
                }
                swCsv.Write(swCsv.NewLine);
                foreach (DataRow drow in dtable.Rows)
                {
                    for (int i = 0; i < icolcount; i++)
                    {
                        // A DBNull cell gives an empty field, but its separator is still written
                        // so the columns stay aligned.
                        if (!Convert.IsDBNull(drow[i]))
                        {
                            content = drow[i].ToString();
                            // Values are not quoted, so commas are swapped for underscores to keep
                            // fields apart: "Smith, J" becomes "Smith_ J".
                            content = content.Replace(",", "_");
                           
                            swCsv.Write(content);
                        }
                        if (i < icolcount - 1)
                        {
                            swCsv.Write(",");
                        }
                    }
                    swCsv.Write(swCsv.NewLine);
                }
                swCsv.Close();
            }
            catch (Exception ex)
            {
                // The caller gets no sign of failure; only this log entry records it.
                m_objLogFile.Error("Class Name:" + m_strClassName + "Function Name:" + l_strFuncName + ex);
            }
        }
    }
}
