/*
 * Appends timestamped lines to a per-day log file in a Log folder under the application base
 * directory. A single static lock serializes every writer, so concurrent callers neither
 * interleave lines nor collide on the file.
 */
using System;
using System.IO;

namespace UploadFile
{
	public class LogHelper
	{
        /// <summary>
        /// Static, so every thread in the process locks the same instance.
        /// </summary>
        private static object _lock_log = new object();

        public static void WriteLog(string strLog)
        {
            // Null or empty messages are dropped without touching the disk.
            if (string.IsNullOrEmpty(strLog)) return;
            FileStream fs = null;
            StreamWriter sw = null;
            //防止多线程冲突
            lock (_lock_log)
            {
                try
                {

                    //文件的保存路径，使用相对路径  
                    //相对路径转换为绝对路径  
                    string path = string.Format(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "{0}", "Log");
                    //验证路径是否存在
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    //定义文件名  
                    string fileName = Path.Combine(path, string.Format("UploadFile{0}.log", DateTime.Now.ToString("yyyyMMdd")));

                    // Any attribute set other than exactly Normal, such as ReadOnly or ReadOnly
                    // combined with Archive, is reset so the append can open the file.
                    if (File.Exists(fileName) && File.GetAttributes(fileName) != FileAttributes.Normal)
                        File.SetAttributes(fileName, FileAttributes.Normal);

                    // Append mode creates the file if it is missing, so the first message of each
                    // day starts that day's file.
                    fs = new FileStream(fileName, FileMode.Append, FileAccess.Write);
                    sw = new StreamWriter(fs);
                    //开始写入  
                    sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + strLog);
                    //清空缓冲区  
                    sw.Close();
                    fs.Close();
                }
                catch
                {
                    // Failures are swallowed and the message is lost. Logging never throws to the
                    // caller, and any stream that was opened is closed.
                    if (sw != null)
                        sw.Close();
                    if (fs != null)
                        fs.Close();

                }
            }
        }
	}
}
