/*
 * Reads, checks, deletes and writes text files, each found by joining a directory and a file name
 * with "/". CheckFile also accepts a full path. The methods share no state, so they can be called
 * in any order.
 */
using UnityEngine;

using System;
using System.IO;

namespace BraleVel
{
    public class FileTools
    {
        public static string LoadFile(string path, string name)
        {
            // The whole file is read into one string. A missing file makes the StreamReader
            // constructor throw, and that exception reaches the caller.
            string fileName = path + "/" + name;
            StreamReader sr = new StreamReader(fileName);
            string infoString = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();

            return infoString;
        }
        //检查文件是否存在(通过路径和文件名)
        public static bool CheckFile(string path, string name)
        {
            return CheckFile(path + "/" + name);
        }
        //检查文件是否存在(通过完整路径文件名)
        public static bool CheckFile(string url)
        {
            FileInfo fileInfo = new FileInfo(url);
            return fileInfo.Exists;
        }
        //删除指定文件 文件路径+文件名 
        public static void DeleteFile(string path, string name)
        {
            // Any exception from the delete is swallowed, so the caller gets no sign that it
            // failed.
            try
            {
                string fileName = path + "/" + name;
                File.Delete(fileName);
            }
            catch (Exception)
            {
                return;
            }
        }
        public static void CreateFile(string path, string name, string info)
        {
            StreamWriter sw;
            // Passing false for append overwrites an existing file. WriteLine adds a line break
            // after info.
            sw = new StreamWriter(path + "/" + name, false);
            Debug.Log("写入成功"+name);
            sw.WriteLine(info);
            sw.Close();
            sw.Dispose();
        }
    }
}
