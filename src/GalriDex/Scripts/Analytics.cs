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

    // The bucket [buckets[i], buckets[i+1]) the value falls in, as text ("1-9", or "0" for a bucket of one value);
    // empty when the value is outside all buckets.
    public static string ToRange(int value, int[] buckets) {
        for (int i = 0; i < buckets.Length - 1; i++) {
            if (value >= buckets[i] && value < buckets[i + 1]) {
                int last = buckets[i + 1] - 1;
                return last == buckets[i] ? buckets[i].ToString() : buckets[i] + "-" + last;
            }
        }
        return string.Empty;
    }
}
