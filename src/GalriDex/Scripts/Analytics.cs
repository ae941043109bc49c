using System.Collections.Generic;
using UnityEngine;

// Game analytics. The analytics service is not part of the game: each event is written to the log.
public static class Analytics {
    public static void LogEvent(string eventName, Dictionary<string, string> parameters = null, bool timed = false) {
        string text = "Analytics: " + eventName;
        if (parameters != null) {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> pair in parameters) {
                pairs.Add(pair.Key + "=" + pair.Value);
            }
            text += " {" + string.Join(", ", pairs.ToArray()) + "}";
        }
        if (timed) {
            text += " (timed)";
        }
        Debug.Log(text);
    }

    // The bucket [buckets[i], buckets[i+1]) the value falls in, as text ("1-9", or "1" for a bucket of one value);
    // empty below the second bound (nothing to report: an unused unit slot) and above the last.
    public static string ToRange(int value, int[] buckets) {
        for (int i = 1; i < buckets.Length - 1; i++) {
            if (value >= buckets[i] && value < buckets[i + 1]) {
                int last = buckets[i + 1] - 1;
                return last == buckets[i] ? buckets[i].ToString() : buckets[i] + "-" + last;
            }
        }
        return string.Empty;
    }
}
