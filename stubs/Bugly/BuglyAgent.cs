// Stand-in for the Bugly crash-reporting SDK (BuglyAgent): keeps its settings, the custom log lines and the exceptions it would report.
using System.Collections.Generic;
using UnityEngine;

public enum LogSeverity { LogInfo, LogException }

public static class BuglyAgent
{
    public static bool DebugMode, AutoQuit;
    public static string AppId, UserId;
    public static LogSeverity AutoReportLevel;
    public static readonly List<string> Logs = new List<string>(), Reports = new List<string>();

    public static void ConfigDebugMode(bool enable) { DebugMode = enable; }
    public static void InitWithAppId(string appId) { AppId = appId; }
    public static void SetUserId(string userId) { UserId = userId; }
    public static void ConfigAutoReportLogLevel(LogSeverity level) { AutoReportLevel = level; }
    public static void ConfigAutoQuitApplication(bool autoQuit) { AutoQuit = autoQuit; }

    // Exceptions the game logs are reported (kept in Reports) when the reporting level lets them through.
    public static void EnableExceptionHandler()
    {
        Application.logMessageReceived -= OnLog;
        Application.logMessageReceived += OnLog;
    }

    static void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception && AutoReportLevel <= LogSeverity.LogException) Reports.Add(condition + "\n" + stackTrace);
    }

    public static void PrintLog(LogSeverity level, string format, params object[] args)
    {
        Logs.Add(level + ": " + string.Format(format, args));
    }
}
