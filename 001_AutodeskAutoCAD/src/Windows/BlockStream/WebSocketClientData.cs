/*
 * Pairs a ClientWebSocket with the conversation id it serves.
 */
using System;
using System.Net.WebSockets;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
  class WebSocketClientData : IDisposable
  {
    ClientWebSocket mWSClient;
    string mConversationId;

    public WebSocketClientData(string conversationId)
    {
      mConversationId = conversationId;
      mWSClient = new ClientWebSocket();
    }
    /// <summary>
    /// Empty instance: WebSocketClient returns null here, so callers must check before use.
    /// </summary>
    public WebSocketClientData()
    {
      mConversationId = "";
      mWSClient = null;
    }
    public ClientWebSocket WebSocketClient
    {
      get { return mWSClient; }
    }
    public string ConversationID
    {
      get
      {
        return mConversationId;
      }
      set
      {
        mConversationId = value;
      }
    }

    /// <summary>
    /// Only clears the id; the socket itself is not closed or disposed here.
    /// </summary>
    public void Dispose()
    {
      mConversationId = null;
    }
  }
}
