/*
 * Serializable data types for server connections. A ServerSet is one configured endpoint, picked
 * by its description through CommManager.Settings and passed to the OAuth calls. PingResult
 * carries the outcome and duration of a ping, and RootPingResult wraps it as a root object.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using Newtonsoft.Json;

namespace Template.Client
{
    [Serializable]
    public class ServerSet
    {
        public string description;
        public string baseUrl;
        public string ip;
        public bool checkSafeVersion;
        public bool pingBeforeCalls;
        public float maxPingDelay;
        public int tenantdId;
        public int callAttempts;
    }

    [Serializable]
    public class RootPingResult
    {
        public PingResult pingResult = new PingResult();

        public RootPingResult(){}
        /// <summary>
        /// Stores a copy made by Tools.CloneJson, so changes to the argument do not reach this
        /// wrapper.
        /// </summary>
        public RootPingResult(PingResult pingResult)
        {
            this.pingResult = Template.Helpers.Tools.CloneJson(pingResult);
        }
    }

    [Serializable]
    public class PingResult
    {
        public bool pingSuccess;
        public float pingDuration;

        public PingResult(){}
        public PingResult(bool pingSuccess, float pingDuration)
        {
            this.pingSuccess = pingSuccess;
            this.pingDuration = pingDuration;
        }
    }
}
