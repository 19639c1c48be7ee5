using System;
using WebSocketSharp;
using WebSocketSharp.Net.WebSockets;

namespace WebSocketSharp.Server
{
  /// <summary>
  /// Defines the methods and properties for the session in a WebSocket service.
  /// </summary>
  public interface IWebSocketSession
  {
    #region Properties

    /// <summary>
    /// Gets the information from the handshake request.
    /// </summary>
    /// <value>
    ///   <para>
    ///   A <see cref="WebSocketContext"/> that contains the information
    ///   from the handshake request.
    ///   </para>
    ///   <para>
    ///   It provides read-only properties and methods not in
    ///   the <see cref="WebSocket"/> class.
    ///   </para>
    /// </value>
    WebSocketContext Context { get; }

    /// <summary>
    /// Gets the unique ID of the session for the service.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> that contains the unique ID of the session.
    /// </value>
    string ID { get; }

    /// <summary>
    /// Gets the time that the session has started.
    /// </summary>
    /// <value>
    /// A <see cref="DateTime"/> that represents the time that the session has started.
    /// </value>
    DateTime StartTime { get; }

    /// <summary>
    /// Gets the state of the <see cref="WebSocket"/> connection for the session.
    /// </summary>
    /// <value>
    /// One of the <see cref="WebSocketState"/> enum values, indicates the state of
    /// the <see cref="WebSocket"/> connection for the session.
    /// </value>
    WebSocketState State { get; }

    #endregion
  }
}
