namespace GARTARO.C1.Framework;

/// <summary>
/// Writes one trace line a call, with its level and tag, to the console.
/// </summary>
public static class Log
{
    public enum TraceLevel
    {
        Info
    }

    public enum TraceTag
    {
        IdentityManager
    }

    public static void LogLine(TraceLevel argLevel, TraceTag argTag, string argMessage)
    {
        Console.WriteLine($"[{argLevel}] [{argTag}] {argMessage}");
    }
}
