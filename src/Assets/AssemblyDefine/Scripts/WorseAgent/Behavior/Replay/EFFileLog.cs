using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 把日志追加写入persistentDataPath下的文件
/// </summary>
public class EFFileLog : MonoBehaviour
{
    public string fileName = "game.log";

    public void LogCallBack(string condition, string stackTrace, LogType type)
    {
        string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + type + "] " + condition + "\n";
        if (!string.IsNullOrEmpty(stackTrace))
        {
            line += stackTrace + "\n";
        }
        File.AppendAllText(Path.Combine(Application.persistentDataPath, fileName), line);
    }
}
