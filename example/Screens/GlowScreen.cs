// The Glow SDK wrapper on an object of the scene; `show` prints what it reports.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class GlowScreen
{
    public static void Open(Dictionary<string, string> args)
    {
        Scene.Activate(Scene.Root("Glow", typeof(GlowAPI)));
        Host.Frame(Program.FRAME);
    }

    public static void Show(string[] args)
    {
        GlowAPI glow = GameObject.Find("Glow").GetComponent<GlowAPI>();
        Console.WriteLine("Available=" + glow.Available + " ClientListAvailable=" + glow.ClientListAvailable + " MultiScreenAvailable=" + glow.MultiScreenAvailable + " Version=" + glow.Version);
        Console.WriteLine("ClientAPIBaseURL=" + glow.ClientAPIBaseURL + " MultiscreenMask=" + glow.MultiscreenMask);
        Console.WriteLine("touches=" + string.Join(" ", glow.Touches.Select(t => t.clientId + "/" + t.fingerId + t.position)));
        Console.WriteLine("clients=" + string.Join(",", glow.Clients.Select(c => c.clientServiceId)) + " ClientName=" + glow.ClientName);
    }

    /// <summary>"mask <bits>": sets the multiscreen mask, which MultiscreenMask reads back.</summary>
    public static void Mask(string[] args)
    {
        GameObject.Find("Glow").GetComponent<GlowAPI>().MultiscreenMask = uint.Parse(args[0]);
    }

    /// <summary>"live <seconds>": frames paced in real time, so that a profile request (real HTTP) can be answered.</summary>
    public static void Live(string[] args)
    {
        for (float t = 0f; t < float.Parse(args[0]); t += Program.FRAME)
        {
            Thread.Sleep(33);
            Host.Frame(Program.FRAME);
        }
    }
}
