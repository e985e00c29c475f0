using UnityEngine;

/// <summary>Formats the waiting times shown when abandoning or redeploying is refused.</summary>
public static class ContractAbandoner
{
    /// <summary>Whole seconds as m:ss, rounded up; e.g. 600 gives "10:00" and 59.2 gives "1:00".</summary>
    public static string FormatTime(float seconds)
    {
        int s = Mathf.CeilToInt(seconds);
        return (s / 60) + ":" + (s % 60).ToString("00");
    }
}
