/*
 * On registers a handler for each event name, Emit sends a payload with a callback, and Send takes
 * a built message.
 */
using System;
using SocketIOClient.Messages;

namespace SocketIOClient
{
    public interface IEndPointClient
    {
        void On(String eventName, Action<IMessage> action);
        void Emit(string eventName, object payload, Action<object> callBack);
        void Send(IMessage msg);
    }
}
