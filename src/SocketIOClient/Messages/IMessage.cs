/*
 * A read-only view of a socket message in which only Endpoint is settable. JsonEncodedMessage is
 * obsolete and returns the same type as Json, which replaces it.
 */
using System;

namespace SocketIOClient.Messages
{
    public interface IMessage
    {
        SocketIOMessageTypes MessageType { get; }
        String RawMessage { get; }
        String Event { get; }
        int? AckId { get; }
        String Endpoint { get; set; }
        String MessageText { get; }
        JsonEncodedEventMessage Json { get; }
        [Obsolete(".JsonEncodedMessage has been deprecated. Please use .Json instead.")]
        JsonEncodedEventMessage JsonEncodedMessage { get; }
        string Encoded { get; }
    }
}
