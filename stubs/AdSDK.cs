// Stand-in for the AdSDK ad and analytics service: it prints each event; nothing is sent anywhere.
using System;

public static class AdSDK
{
    public static void SendEvent(string name) => Console.WriteLine("AdSDK event: " + name);

    public static void SendEventMap(string name, string key, string value) => Console.WriteLine("AdSDK event: " + name + " " + key + "=" + value);
}
