// Stand-in for the Unity Gaming Services analytics SDK: sends nothing; it logs the events it records to the console
// while data collection is on, and logs each flush.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Services.Core;

namespace Unity.Services.Analytics
{
    public interface IAnalyticsService
    {
        void StartDataCollection();
        void StopDataCollection();
        void RecordEvent(CustomEvent customEvent);
        void Flush();
    }

    public static class AnalyticsService
    {
        public static IAnalyticsService Instance { get; } = new LoggingAnalyticsService();

        private sealed class LoggingAnalyticsService : IAnalyticsService
        {
            private bool _collecting;
            private int _pending;

            public void StartDataCollection()
            {
                _collecting = true;
                Console.WriteLine($"[analytics stand-in] data collection started (environment: {UnityServices.EnvironmentName}, user: {UnityServices.ExternalUserId})");
            }

            public void StopDataCollection()
            {
                _collecting = false;
                _pending = 0;
                Console.WriteLine("[analytics stand-in] data collection stopped");
            }

            public void RecordEvent(CustomEvent customEvent)
            {
                if (!_collecting)
                {
                    return;
                }
                _pending++;
                string parameters = string.Join(", ", customEvent.Parameters.Select(p => $"{p.Key}={p.Value}"));
                Console.WriteLine($"[analytics stand-in] event {customEvent.Name} (user: {UnityServices.ExternalUserId}) {parameters}");
            }

            public void Flush()
            {
                Console.WriteLine($"[analytics stand-in] flush: {_pending} event(s)");
                _pending = 0;
            }
        }
    }

    public class CustomEvent
    {
        private readonly List<KeyValuePair<string, object>> _parameters = new List<KeyValuePair<string, object>>();

        public CustomEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }

        internal IReadOnlyList<KeyValuePair<string, object>> Parameters => _parameters;

        public void Add(string key, object value)
        {
            _parameters.Add(new KeyValuePair<string, object>(key, value));
        }
    }
}
