namespace WebSocketSharp.Server
{
  /// <summary>
  /// Indicates the state of a <see cref="HttpServer"/> or
  /// <see cref="WebSocketServer"/> instance.
  /// </summary>
  internal enum ServerState
  {
    /// <summary>
    /// Equivalent to numeric value 0.
    /// Indicates that the server has not yet started, or has been stopped.
    /// </summary>
    READY = 0,
    /// <summary>
    /// Equivalent to the numeric value 1.
    /// Indicates that the server is still running.
    /// </summary>
    START = 1,
    /// <summary>
    /// Equivalent to numeric value 2.
    /// Indicates that the shutdown process for the server has started.
    /// </summary>
    SHUTDOWN = 2,
    /// <summary>
    /// Equivalent to numeric value 3.
    /// Indicates that the server has been down.
    /// </summary>
    STOP = 3
  }
}
