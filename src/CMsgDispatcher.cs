/*
 * Hands received network messages to their handlers. Handlers are registered per message id.
 * The socket's receive thread only queues messages (PushMessage); the game's main thread calls
 * DispatchMessages once a frame, which runs the handler of every queued message in arrival order.
 * A message with no handler is logged and dropped.
 */
using System.Collections.Generic;
using USocket.Messages;
using UnityEngine;

public class CMsgDispatcher
{
    /// <summary>
    /// A message handler: the message id and the message, positioned at the start of its body.
    /// </summary>
    public delegate bool MsgHandler(uint msgType, UMessage msg);

    private static readonly CMsgDispatcher Dispatcher = new CMsgDispatcher();

    private Dictionary<uint, MsgHandler> MsgHandlerDictionary = new Dictionary<uint, MsgHandler>();
    private Queue<UMessage> ReceivedMsgQueue = new Queue<UMessage>();

    private CMsgDispatcher()
    {
    }

    public static CMsgDispatcher GetInstance()
    {
        return Dispatcher;
    }

    /// <summary>
    /// Registers the handler of a message id, replacing an earlier one.
    /// </summary>
    public void RegMsgDictionary(uint msgType, MsgHandler handler)
    {
        MsgHandlerDictionary[msgType] = handler;
    }

    /// <summary>
    /// Queues a received message (any thread).
    /// </summary>
    public void PushMessage(UMessage msg)
    {
        lock (ReceivedMsgQueue)
        {
            ReceivedMsgQueue.Enqueue(msg);
        }
    }

    /// <summary>
    /// Runs the handlers of all queued messages (main thread, once a frame).
    /// </summary>
    public void DispatchMessages()
    {
        while (true)
        {
            UMessage msg;
            lock (ReceivedMsgQueue)
            {
                if (ReceivedMsgQueue.Count == 0)
                {
                    return;
                }
                msg = ReceivedMsgQueue.Dequeue();
            }

            MsgHandler handler;
            if (!MsgHandlerDictionary.TryGetValue(msg.MsgType, out handler))
            {
                Debug.Log("CMsgDispatcher: no handler for message " + msg.MsgType);
                continue;
            }

            handler(msg.MsgType, msg);
        }
    }
}
