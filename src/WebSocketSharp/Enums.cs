namespace WebSocketSharp
{
  /// <summary>
  /// Indicates the byte order.
  /// </summary>
  public enum ByteOrder : byte
  {
    /// <summary>
    /// Indicates that the byte order is little-endian.
    /// </summary>
    LITTLE = 0,
    /// <summary>
    /// Indicates that the byte order is big-endian.
    /// </summary>
    BIG = 1
  }

  /// <summary>
  /// Indicates the compression method used to compress a message.
  /// </summary>
  public enum CompressionMethod : byte
  {
    /// <summary>
    /// Indicates non compression.
    /// </summary>
    NONE = 0,
    /// <summary>
    /// Indicates using DEFLATE.
    /// </summary>
    DEFLATE = 1
  }

  /// <summary>
  /// Indicates the FIN flag to a message.
  /// </summary>
  /// <remarks>
  /// If `FIN` is `FINAL`, a message has reached the end.
  /// </remarks>
  internal enum Fin : byte
  {
    /// <summary>
    /// Equivalent to numeric value 0.
    /// Indicates more message parts are coming.
    /// </summary>
    MORE = 0,
    /// <summary>
    /// Equivalent to numeric value 1.
    /// Indicates the final message part.
    /// </summary>
    FINAL = 1
  }

  /// <summary>
  /// Indicates the log level.
  /// </summary>
  public enum LogLevel
  {
    /// <summary>
    /// Indicates the bottom log level.
    /// </summary>
    TRACE,
    /// <summary>
    /// Indicates the 2nd log level.
    /// </summary>
    DEBUG,
    /// <summary>
    /// Indicates the 3rd log level.
    /// </summary>
    INFO,
    /// <summary>
    /// Indicates the 4th log level.
    /// </summary>
    WARN,
    /// <summary>
    /// Indicates the 5th log level.
    /// </summary>
    ERROR,
    /// <summary>
    /// Indicates the top log level.
    /// </summary>
    FATAL
  }

  /// <summary>
  /// Indicates the mask bit for the frame.
  /// </summary>
  /// <remarks>
  /// Every client message must be masked.
  /// </remarks>
  internal enum Mask : byte
  {
    /// <summary>
    /// Equivalent to numeric value 0. Indicates not masked.
    /// </summary>
    UNMASK = 0,
    /// <summary>
    /// Equivalent to numeric value 1. Indicates masked.
    /// </summary>
    MASK = 1
  }

  /// <summary>
  /// Indicates the type of a frame.
  /// </summary>
  public enum Opcode : byte
  {
    /// <summary>
    /// Equivalent to numeric value 0.
    /// Indicates continuation frame.
    /// </summary>
    CONT = 0,
    /// <summary>
    /// Equivalent to numeric value 1.
    /// Indicates text frame.
    /// </summary>
    TEXT = 1,
    /// <summary>
    /// Equivalent to numeric value 2.
    /// Indicates binary frame.
    /// </summary>
    BINARY = 2,
    /// <summary>
    /// Equivalent to numeric value 8.
    /// Indicates connection close frame.
    /// </summary>
    CLOSE = 8,
    /// <summary>
    /// Equivalent to numeric value 9.
    /// Indicates ping frame.
    /// </summary>
    PING = 9,
    /// <summary>
    /// Equivalent to numeric value 10.
    /// Indicates pong frame.
    /// </summary>
    PONG = 10
  }

  /// <summary>
  /// Indicates whether the <see cref="WebSocket"/> has masked
  /// the payload data for a frame or not.
  /// </summary>
  internal enum Rsv : byte
  {
    /// <summary>
    /// Equivalent to numeric value 0.
    /// Indicates OFF.
    /// </summary>
    OFF = 0,
    /// <summary>
    /// Equivalent to numeric value 1.
    /// Indicates ON.
    /// </summary>
    ON = 1
  }

  /// <summary>
  /// Indicates the state of a <see cref="WebSocket"/> connection.
  /// </summary>
  public enum WebSocketState : ushort
  {
    /// <summary>
    /// Equivalent to numeric value 0.
    /// Indicates that the handshake has not yet started.
    /// </summary>
    CONNECTING = 0,
    /// <summary>
    /// Equivalent to numeric value 1.
    /// Indicates that the connection has been
    /// established, and the communication is possible.
    /// </summary>
    OPEN = 1,
    /// <summary>
    /// Equivalent to numeric value 2.
    /// Indicates that the close process or close handshake
    /// has now started.
    /// </summary>
    CLOSING = 2,
    /// <summary>
    /// Equivalent to numeric value 3.
    /// Indicates that the connection has been closed, or
    /// cannot be opened.
    /// </summary>
    CLOSED = 3
  }
}
