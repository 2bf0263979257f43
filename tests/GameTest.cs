using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in and the game's singletons are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs the start's scene on a reset engine, with the game's output captured, and the
/// location lookup and the analytics collector served by a listener on 127.0.0.1.
/// </summary>
public abstract class GameTest : IDisposable
{
    private static readonly HttpListener _server = StartServer();
    private static readonly TextWriter _console = Console.Out;

    /// <summary>What the lookup answers: "country,address", or null for a lookup that doesn't answer (503).</summary>
    protected static string Country = "DE,127.0.0.1";
    protected static readonly List<string> Collected = new List<string>();
    protected readonly StringWriter Output = new StringWriter();

    protected GameTest()
    {
        Engine.Reset();
        Country = "DE,127.0.0.1";
        lock (Collected) Collected.Clear();
        Console.SetOut(Output);
    }

    public void Dispose() => Console.SetOut(_console);

    private static HttpListener StartServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        var server = new HttpListener();
        server.Prefixes.Add(address);
        server.Start();
        Environment.SetEnvironmentVariable("IPAPI_URI", address + "lookup");
        Environment.SetEnvironmentVariable("ANALYTICS_URI", address);
        new Thread(() =>
        {
            while (true)
            {
                var context = server.GetContext();
                var answer = context.Request.Url.AbsolutePath == "/lookup" ? Country : "ok";
                if (answer == "ok") lock (Collected) Collected.Add(context.Request.Url.PathAndQuery);
                if (answer == null) context.Response.StatusCode = 503;
                else context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer));
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return server;
    }

    protected static void Frames(int count = 1)
    {
        for (var i = 0; i < count; i++) Engine.Frame(Scene.FRAME);
    }

    /// <summary>Runs frames until the condition holds, as the game waits on its web requests.</summary>
    protected static void RunUntil(Func<bool> condition)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out");
            Thread.Sleep(5);
            Frames();
        }
    }

    protected static void Click(string name) => Engine.Find(name).GetComponent<Button>().onClick.Invoke();

    protected static string TextOf(string name) => Engine.Find(name)?.GetComponent<Text>().text;

    /// <summary>Answers the parental gate's question, rightly or wrongly.</summary>
    protected static void AnswerGate(bool right)
    {
        var question = TextOf("Question").Split(' ');
        var product = (int.Parse(question[0]) * int.Parse(question[2])).ToString();
        Click(new[] { "Answer1", "Answer2", "Answer3" }.First(answer => (TextOf(answer) == product) == right));
    }
}
