using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DavinciConnector;
using DavinciServer;
using SpitfireApi;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in and the game keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, against one server stand-in, with PlayerPrefs in a file of
/// the test run's own.
/// </summary>
public static class Host
{
    private static readonly string folder = Directory.CreateTempSubdirectory("windowcleaner").FullName;
    public static readonly byte[] SharedKey = Encoding.UTF8.GetBytes(GameScene.SharedKey);
    public static readonly DavinciServerStandIn Server = StartServer();

    private static DavinciServerStandIn StartServer()
    {
        // A test blocks the pool thread it runs on while it plays frames; the answers it waits for
        // come on other pool threads, which the pool is otherwise slow to add on two cores.
        ThreadPool.SetMinThreads(8, 8);
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(folder, "playerprefs.json"));
        DavinciServerStandIn server = new DavinciServerStandIn(SharedKey, Path.Combine(folder, "users.json"));
        server.Start();
        return server;
    }

    /// <summary>
    /// A first start: nothing saved but what the seed saves.
    /// </summary>
    public static GameScene NewGame(Action seed = null)
    {
        Engine.Unload();
        PlayerPrefs.DeleteAll();
        if (seed != null)
        {
            seed();
        }
        return Restart();
    }

    /// <summary>
    /// Quits and starts again, going on from what was saved.
    /// </summary>
    public static GameScene Restart()
    {
        GameScene scene = GameScene.Load(Server.Url);
        scene.Play(1f / 60f);
        return scene;
    }

    /// <summary>
    /// Drags the sponge over the whole window, a row every 20 pixels, as the README shows.
    /// </summary>
    public static void WipeWindow(GameScene scene)
    {
        for (int y = 280; y <= 680; y += 20)
        {
            scene.Drag(new Vector3(40f, y, 0f), new Vector3(500f, y, 0f));
        }
    }

    /// <summary>
    /// Wipes the window and plays on until the next window is in progress.
    /// </summary>
    public static void FinishWindow(GameScene scene)
    {
        WipeWindow(scene);
        scene.Play(4.5f);
    }

    public static string Text(GameScene scene, string name)
    {
        return scene.Find(name).GetComponent<Text>().text;
    }

    /// <summary>
    /// Plays until the condition holds, for at most that much game time.
    /// </summary>
    public static void PlayUntil(GameScene scene, Func<bool> condition, float seconds = 30f)
    {
        for (float t = 0f; t < seconds && !condition(); t += 0.1f)
        {
            scene.Play(0.1f);
        }
        Assert.True(condition(), "not within " + seconds + " s");
    }

    /// <summary>
    /// Plays until every persisted request, the events among them, has been answered.
    /// </summary>
    public static void PlayUntilSent(GameScene scene)
    {
        PlayUntil(scene, () => PlayerPrefs.GetString("persisted_requests", "[]").Contains("[]"));
    }

    public static GameScene LoggedIn()
    {
        GameScene scene = NewGame();
        PlayUntil(scene, () => Spitfire.Instance.QueueExecutor.LoggedIn && Spitfire.Instance.QueueExecutor.GetRequestsOut() == 0);
        return scene;
    }

    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// The test's own server: every request gets that status and message, encrypted as the
    /// Davinci server does.
    /// </summary>
    public static HttpListener Listen(string url, int status, string message)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(async () =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    byte[] salt = Encryption.HexStringToByteArray(context.Request.Headers["payload-session"]);
                    byte[] body = Encoding.UTF8.GetBytes(Encryption.Encrypt(SharedKey, salt, "{\"message\":\"" + message + "\"}"));
                    context.Response.StatusCode = status;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
                // Closed by the test.
            }
            catch (ObjectDisposedException)
            {
            }
        });
        return listener;
    }

    /// <summary>
    /// What the stand-ins and the server write to standard output while the action runs.
    /// </summary>
    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
