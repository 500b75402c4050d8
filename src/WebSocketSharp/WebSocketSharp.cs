using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;

namespace WebSocketSharp
{
  ///<summary> Determines how to byte order when converting multi-byte data. </summary>
  public enum ByteOrder : byte
  {
    ///<summary> Little endian. </summary>
    Little = 0,

    ///<summary> Big endian. </summary>
    Big
  }

  ///<summary> Indicates whether the payload is compressed or not. </summary>
  public enum CompressionMethod : byte
  {
    ///<summary> No compression. </summary>
    None = 0,

    ///<summary> DEFLATE. </summary>
    Deflate
  }

  /// <summary>
  /// Fin, Mask and Rsv each stand for a single frame header bit, so only 0 and 1 are meaningful.
  /// </summary>
  internal enum Fin : byte
  {
    /// <summary>
    /// More marks a fragment that is followed by further continuation frames.
    /// </summary>
    More = 0,
    Final = 1
  }

  /// <summary>
  /// In the WebSocket protocol, frames sent from client to server must be masked, and frames sent
  /// from server to client must not be.
  /// </summary>
  internal enum Mask : byte
  {
    Unmask = 0,
    Mask = 1
  }

  ///<summary>Indicates the WebSocket frame type based on the WebSocket frame opcode.</summary>
  public enum Opcode : byte
  {
    ///<summary>Indicates a continuation frame.</summary> 
    Cont = 0x0,

    ///<summary>Indicates a frame of a text data.</summary>
    Text = 0x1,

    ///<summary>Indicates a frame of a binary data.</summary>
    Binary = 0x2,

    ///<summary>Indicates a connection close frame.</summary>
    Close = 0x8,

    ///<summary>Indicates a ping frame.</summary>
    Ping = 0x9,

    ///<summary>Indicates a pong frame.</summary>
    Pong = 0xa
  }

  /// <summary>
  /// This stays Off unless a negotiated extension sets it; DEFLATE compression uses the first
  /// reserved bit.
  /// </summary>
  internal enum Rsv : byte
  {
    Off = 0,
    On = 1
  }

  ///<summary>Represents the state of a WebSocket connection.</summary>
  public enum WebSocketState : ushort
  {
    ///<summary>Equivalent to numeric value 0. Indicates that the connection has not yet been established.</summary>
    Connecting = 0,

    ///<summary>Equivalent to numeric value 1. Indicates that the connection has been established, and communication is possible.</summary>
    Open = 1,

    ///<summary>Equivalent to numeric value 2. Indicates that the connection is going through the closing handshake,
    ///or the close method has been invoked.</summary>
    Closing = 2,

    ///<summary>Equivalent to numeric value 3. Indicates that the connection has been closed or could not be opened.</summary>
    Closed = 3
  }
}

namespace WebSocketSharp.Net
{
  ///<summary>Contains the values of the HTTP authentication schemes.</summary>
  [ Flags]
  public enum AuthenticationSchemes
  {
    ///<summary>Indicates that no authentication is allowed.</summary>
    None = 0,

    ///<summary>Indicates digest authentication.</summary>
    Digest = 1,

    ///<summary>Indicates basic authentication.</summary>
    Basic = 1 << 3,

    ///<summary>Indicates that the client is allowed to not be authenticated.</summary>
    Anonymous = 1 << 15
  }

  /// <summary>
  /// The states advance in declaration order as a chunked body is read: data, its end, then trailer
  /// headers.
  /// </summary>
  internal enum InputChunkState
  {
    None,
    Body,
    BodyFinished,
    Trailer,
  }

  /// <summary>
  /// The request line is parsed before the headers, following the order of an HTTP message.
  /// </summary>
  internal enum InputState
  {
    RequestLine,
    Headers,
  }

  /// <summary>
  /// CR is tracked before LF, so a line ends only on the CRLF pair.
  /// </summary>
  internal enum LineState
  {
    None,
    CR,
    LF
  }
}
