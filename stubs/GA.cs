// Stand-in for the analytics plug-in's entry class GA: it records that analytics started and with
// which id, and prints one line. Nothing is sent.
using System;

public class GA
{
    public static readonly GA Instance = new GA();

    public string id;

    public void InitAnalytics(string id)
    {
        this.id = id;
        Console.WriteLine("Analytics started: " + id);
    }
}
