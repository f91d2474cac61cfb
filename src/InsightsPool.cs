/*
 * Collects logged errors of severity 6 or higher as InsightsMessage objects in a queue that
 * GetMessage drains one at a time, returning null when empty. The static constructor hooks
 * MyDebug.MessageLogged on first use of the class, and AddMessage drops repeats by exception
 * message and stops adding after 51 entries.
 */
using Android.Util;
using Common;
using System;
using System.Collections.Generic;
using System.Linq;

public static class InsightsPool
{
    static InsightsPool()
    {
        MyDebug.MessageLogged += MyDebug_MessageLogged;
    }

    static void MyDebug_MessageLogged(int severity_0_to_10, string error_description, Exception e)
    {        
        if (severity_0_to_10 < 6)
            return;
        
        // A description alone becomes a new exception; with both, the description wraps e as inner
        // exception; with neither, nothing is added.
        if (e == null)
        {
            if (error_description != null)
                  AddMessage(new Exception(error_description));                
        }
        else
        {
            if (error_description == null)
                  AddMessage(e);
            else
                AddMessage(new Exception(error_description, e));
        }
    }

    public static Queue<InsightsMessage> MessageQueue = new Queue<InsightsMessage>();
    static List<InsightsMessage> last_messages = new List<InsightsMessage>();

    public static InsightsMessage AddMessage(Exception e)
    {               
        // Tags the message with the current Java thread object.
        return AddMessage(e, Java.Lang.Thread.CurrentThread());        
    }

    public static InsightsMessage AddMessage(Exception e, object t)
    {
        // last_messages is never emptied here, so once it holds 51 entries every call returns
        // null.
        if (last_messages.Count > 50)
            return null;

        //don't allow more than 1 identical message
        var dup = last_messages.FirstOrDefault(l => l.Exception.Message == e.Message);
        // A repeat returns the earlier message object without queueing it again, even if that one
        // was already dequeued.
        if (dup != null)
            return dup;

        var msg = new InsightsMessage(e, t);
        last_messages.Add(msg);
        MessageQueue.Enqueue(msg);
        return msg;
    }

    public static InsightsMessage GetMessage()
    {
        if (MessageQueue.Count == 0)
            return null;

        return MessageQueue.Dequeue();
    }

    public class InsightsMessage
    {
        public InsightsMessage(Exception e, object t)
        {
            Exception = e;
            Thread = t;
            Parameters = new Dictionary<string, string>();
        }

        public Dictionary<string,string> Parameters { get; private set; }
        public Exception Exception { get; private set; }
        public object Thread { get; private set; }
    }
}
