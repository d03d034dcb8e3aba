// Stand-in for the Google Cloud Messaging plug-in: a push service that never registers this device, so no callback is ever raised.
using System;
using System.Collections.Generic;

public static class GCM
{
    public static void Initialize() { }

    public static void Register(params string[] senderIds) { }

    public static void SetErrorCallback(Action<string> onError) { }

    public static void SetRegisteredCallback(Action<string> onRegistered) { }

    public static void SetUnregisteredCallback(Action<string> onUnregistered) { }

    public static void SetMessageCallback(Action<Dictionary<string, object>> onMessage) { }

    public static void SetDeleteMessagesCallback(Action<int> onDeleteMessages) { }
}
