using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

// The game servers Steam lists, one entry per server.
public class ServerBrowser : MonoBehaviour
{
    public static ServerBrowser sb;

    [Serializable]
    public class steamServer
    {
        public gameserveritem_t server = new gameserveritem_t();
        public string ip;
        public string version;
    }

    public List<steamServer> steamServers = new List<steamServer>();

    void Awake()
    {
        sb = this;
    }

    // Steam gives IPv4 addresses as one number, most significant byte first.
    public static string ipToString(uint ip)
    {
        return (ip >> 24) + "." + ((ip >> 16) & 255) + "." + ((ip >> 8) & 255) + "." + (ip & 255);
    }
}
