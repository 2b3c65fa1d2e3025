/*
 * Plays the PLC side of a register gateway on Redis. A background thread polls every 20 ms and
 * answers the read and write flags of each watched key through that key's "H"-prefixed hash. Once
 * Handshake holds four keys, the thread also drives the Receive and Complete bits. Dispose stops
 * the thread and waits for it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using StackExchange.Redis;

namespace Base.Tests
{
    /// <summary>
    /// Plays the PLC-to-Redis gateway for the tests: serves the read flag ([0]) and write flag ([2])
    /// of each watched register key, and, for a handshake, the PLC's Receive and Complete bits.
    /// </summary>
    sealed class Gateway : IDisposable
    {
        readonly IDatabase db;
        readonly string[] keys;
        readonly Dictionary<string, string> plcValues;
        /// <summary>
        /// Volatile, so the loop sees the false that Dispose writes from another thread.
        /// </summary>
        volatile bool run = true;
        readonly Thread thread;
        public string[] Handshake;   // Start, Request, Receive, Complete keys

        public Gateway(IDatabase db, Dictionary<string, string> plcValues, params string[] keys)
        {
            this.db = db; this.keys = keys; this.plcValues = plcValues;
            // A background thread does not keep the test process alive if Dispose is never called.
            thread = new Thread(Loop) { IsBackground = true };
            thread.Start();
        }

        void Loop()
        {
            while (run)
            {
                foreach (var key in keys)
                {
                    string s = db.StringGet(key);
                    // A missing key reads as null, and a value under three characters has no write
                    // flag at index 2.
                    if (s == null || s.Length < 3) continue;
                    if (s[0] == '1')
                    {
                        if (plcValues.TryGetValue(key, out var v)) db.HashSet("H" + key, "Value", v);
                        // StringSetRange overwrites only that character, so the write flag at
                        // index 2 is left as it is.
                        db.StringSetRange(key, 0, "0");
                    }
                    if (s[2] == '1')
                    {
                        db.HashSet("H" + key, "Value", db.HashGet("H" + key, "WriteValue"));
                        db.StringSetRange(key, 2, "0");
                    }
                }
                if (Handshake != null)
                {
                    bool start = Bit(0), request = Bit(1), receive = Bit(2);
                    // Receive is set only while it is off, so a held request is answered once;
                    // Receive and Complete drop together when Request drops.
                    if (start && request && !receive) { Set(2, "1"); Set(3, "1"); }
                    if (!request && receive) { Set(2, "0"); Set(3, "0"); }
                }
                Thread.Sleep(20);
            }
        }

        bool Bit(int i) => db.HashGet("H" + Handshake[i], "Value") == "1";
        void Set(int i, string v) => db.HashSet("H" + Handshake[i], "Value", v);

        public void Dispose() { run = false; thread.Join(); }
    }
}
