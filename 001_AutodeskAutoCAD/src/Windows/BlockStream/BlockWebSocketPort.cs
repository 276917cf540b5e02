/*
 * Hands out local TCP ports for WebSocket servers, one per conversation id, and tracks which
 * process serves each one. A port counts as free when no active TCP listener holds it and no other
 * conversation has been given it. AcquireWebSocketPort records a port with process id -1, and
 * UpdateWebSocketPort later fills in the process. QueryWebSocketPortProcessID checks that this
 * process is still running, and ReleaseWebSocketPort drops the entry.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
  class BlockWebSocketPort
  {
    /// <summary>
    /// Static, so every caller shares it; keyed by conversation id.
    /// </summary>
    private static System.Collections.Concurrent.ConcurrentDictionary<string, PortProcessInfo>
    requestPortDict = new System.Collections.Concurrent.ConcurrentDictionary<string, PortProcessInfo>();
    private static readonly object acquirePortLock = new object();

    class PortProcessInfo
    {
      /// <summary>
      /// -1 marks a value not yet known.
      /// </summary>
      private int mLocalServerUsingPort = -1;
      private int mLocalServerProccessId = -1;
      public PortProcessInfo()
      {
      }
      public PortProcessInfo(int port, int processId)
      {
        Port = port;
        ProcessId = processId;
      }
      public PortProcessInfo(PortProcessInfo other)
      {
        Port = other.Port;
        ProcessId = other.ProcessId;
      }
      public int Port
      {
        get { return mLocalServerUsingPort; }
        set { mLocalServerUsingPort = value; }
      }
      public int ProcessId
      {
        get { return mLocalServerProccessId; }
        set { mLocalServerProccessId = value; }
      }
    }

    /// <summary>
    /// A snapshot taken at call time, so a port can be claimed right after it is read.
    /// </summary>
    public static HashSet<int> getPortsUsed()
    {
      // Get the ports of all active TCP listeners
      IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
      IPEndPoint[] listeners = properties.GetActiveTcpListeners();
      HashSet<int> usingPorts = new HashSet<int>();
      foreach (var listener in listeners)
      {
        usingPorts.Add(listener.Port);
      }
      return usingPorts;
    }

    public static int getAvailablePort(int startFromPort = 3000)
    {
      var usingPorts = getPortsUsed();
      int port = startFromPort;
      // Scans upward to 65534; if every port is busy it falls back to returning startFromPort.
      for (int i = port; i < 65535; i++)
      {
        if (!usingPorts.Contains(i))
        {
          return i;
        }
      }
      System.Console.WriteLine("cannot find unsed port");
      return port;
    }

    public static bool isPortUsed(int portId)
    {
      var usingPorts = getPortsUsed();
      return usingPorts.Contains(portId);
    }

    /// <summary>
    /// Repeated calls for one conversation return the same port. The check and the add run under
    /// one lock, and ports already assigned to other conversations are skipped.
    /// </summary>
    public static int AcquireWebSocketPort(string converstionId)
    {
      lock (acquirePortLock)
      {
        if (requestPortDict.TryGetValue(converstionId, out var existingeProcessInfo))
        {
          return existingeProcessInfo.Port;
        }

        // The OS listener list misses ports handed out but not yet opened, so ports already in
        // this map are excluded too.
        var assignedPorts = new HashSet<int>();
        foreach (var info in requestPortDict.Values)
        {
          assignedPorts.Add(info.Port);
        }
        int port = getAvailablePort();
        // Example: conversation A got 3000 but has not opened it yet, so for B getAvailablePort
        // returns 3000 again and the loop retries from 3001.
        while (assignedPorts.Contains(port) && port < 65534)
        {
          port = getAvailablePort(port + 1);
        }
        // The process id stays -1 until UpdateWebSocketPort sets it.
        requestPortDict.TryAdd(converstionId, new PortProcessInfo(port, -1));
        return port;
      }
    }

    public static int ReleaseWebSocketPort(string converstionId)
    {
      PortProcessInfo removedPortInfo;
      // Returns the freed port, or -1 if the id had no entry.
      if (requestPortDict.TryRemove(converstionId, out removedPortInfo))
      {
        Console.WriteLine(removedPortInfo.Port);
        return removedPortInfo.Port;
      }
      else
      {
        Console.WriteLine("Could not find the specified key.");
      }
      return -1;
    }

    public static int UpdateWebSocketPort(string converstionId, int processId)
    {
      PortProcessInfo existingeProcessInfo;
      // Runs outside acquirePortLock; an unknown id returns -1.
      if (requestPortDict.TryGetValue(converstionId, out existingeProcessInfo))
      {
        existingeProcessInfo.ProcessId = processId;
        requestPortDict[converstionId] = existingeProcessInfo;
        return existingeProcessInfo.Port;
      }
      else
      {
        Console.WriteLine("Could not find the specified key.");
      }
      return -1;
    }

    public static int QueryWebSocketPortProcessID(string converstionId, int portNum)
    {
      if (requestPortDict.TryGetValue(converstionId, out var portProcessInfo))
      {
        try
        {
          // The stored port must match and the stored id must name a running process;
          // GetProcessById throws for a process that is not running, including the initial -1, and
          // that is caught and returned as -1.
          if (portProcessInfo.Port == portNum && System.Diagnostics.Process.GetProcessById(portProcessInfo.ProcessId) != null)
            return portProcessInfo.ProcessId;
        }
        catch (Exception)
        {
          return -1;
        }
      }
      return -1;
    }
  }
}
