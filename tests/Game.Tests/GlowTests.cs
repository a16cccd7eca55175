using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

/// <summary>
/// The SDK stand-in reads its state file's name from the process environment, which .NET on Linux
/// does not write through, so it is set with libc's setenv. Each test runs its own profile service.
/// </summary>
public class GlowTests : GameTest, IDisposable
{
    private static readonly string Bin = AppContext.BaseDirectory;
    private static readonly string StateFile = Path.Combine(Bin, "glow-sdk.txt");
    private readonly Process _profiles;

    [DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);

    public GlowTests()
    {
        setenv("GLOW_SDK_STATE", StateFile, 1);
        string ids = Path.Combine(Bin, "glow-profiles.json");
        // Client c-17 has the nickname Ann and c-20 an empty one; the service has no entry for any
        // other id.
        File.WriteAllText(ids, "{\"c-17\": \"Ann\", \"c-20\": \"\"}");
        var start = new ProcessStartInfo("python3") { RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(Bin, "../../../../../stubs/ProfilesServer/profiles_server.py"));
        start.ArgumentList.Add(ids);
        start.ArgumentList.Add("0");
        _profiles = Process.Start(start);
        // ReadLine blocks until the service prints its first line, which is used as its URL.
        Environment.SetEnvironmentVariable("GLOW_PROFILES_URL", _profiles.StandardOutput.ReadLine());
    }

    /// <summary>
    /// The class lists IDisposable again, so the interface maps to this method and not to
    /// GameTest.Dispose. It stops the service, then runs the base cleanup.
    /// </summary>
    public new void Dispose()
    {
        _profiles.Kill();
        base.Dispose();
    }

    private static GlowAPI Open(params string[] state)
    {
        Device(state);
        GlowScreen.Open(Args());
        return GameObject.Find("Glow").GetComponent<GlowAPI>();
    }

    private static void Device(params string[] state)
    {
        File.WriteAllLines(StateFile, state);
    }

    /// <summary>Real-time frames until the profile service has answered.</summary>
    private static void Until(Func<bool> done)
    {
        // Stops when done is true or after 50 calls. It does not fail by itself; the assertion
        // after it does.
        for (int i = 0; i < 50 && !done(); i++) GlowScreen.Live(new[] { "0.1" });
    }

    [Fact]
    public void GlowReportsTouchesClientsAndMaskEachFrame()
    {
        // A touch line gives the client id, finger id, x and y: here client 1, finger 2 and y 0.5.
        GlowAPI glow = Open("version 3", "url http://localhost/api/", "mask 5", "client c-9", "client c-3", "touch 1 2 0.25 0.5");
        Assert.True(glow.Available && glow.ClientListAvailable && glow.MultiScreenAvailable);
        Assert.Equal("http://localhost/api/", glow.ClientAPIBaseURL);
        Assert.Equal(new[] { "c-9", "c-3" }, glow.Clients.Select(c => c.clientServiceId));
        GlowAPI.Touch touch = Assert.Single(glow.Touches);
        Assert.Equal((1u, 2u, 0.5f), (touch.clientId, touch.fingerId, touch.position.y));
        Assert.Equal(5u, glow.MultiscreenMask);

        // The new state has two touches and no clients, and after one waited frame both replace
        // the old values.
        Device("version 3", "touch 4 0 1 1", "touch 4 1 0 0");
        Wait(0.1f);
        Assert.Equal(2, glow.Touches.Count);
        Assert.Empty(glow.Clients);
        glow.MultiscreenMask = 6;
        Assert.Equal(6u, glow.MultiscreenMask);
    }

    [Fact]
    public void ReportedVersionPicksTheFeatures()
    {
        // Version 1 gives no client list, version 2 a client list only, and version 7 multiscreen
        // as well. Without multiscreen the mask reads uint.MaxValue, and setting it leaves mask 5
        // in the file.
        foreach (int version in new[] { 1, 2, 7 })
        {
            // The host is reset between versions because the three runs share one test.
            Host.Reset();
            GlowAPI glow = Open("version " + version, "mask 5", "client c-9");
            glow.MultiscreenMask = 3;
            bool all = version == 7;
            Assert.True(glow.Available);
            Assert.Equal(version != 1, glow.ClientListAvailable);
            Assert.Equal(version != 1 ? 1 : 0, glow.Clients.Count);
            Assert.Equal(all, glow.MultiScreenAvailable);
            Assert.Equal(all ? 3u : uint.MaxValue, glow.MultiscreenMask);
            Assert.Contains(all ? "mask 3" : "mask 5", File.ReadAllLines(StateFile));
        }
    }

    [Fact]
    public void OnlyAKnownNonEmptyNicknameRenamesTheUser()
    {
        GlowAPI glow = Open("version 2", "client c-17");
        Until(() => glow.ClientName == "Ann");
        Assert.Equal("Ann", Game.Player.Name);

        // The unknown id c-404 is listed first, and after one frame the name stays Ann.
        Device("version 2", "client c-404", "client c-17");
        GlowScreen.Live(new[] { "0.5" });
        Assert.Equal("Ann", glow.ClientName);

        Device("version 2", "client c-20");
        // c-20 resolves to an empty nickname: ClientName becomes empty, but the player keeps the
        // name Ann.
        Until(() => glow.ClientName == "");
        Assert.Equal("", glow.ClientName);
        Assert.Equal("Ann", Game.Player.Name);
    }

    [Fact]
    public void WithoutTheLibraryTheExampleRunsUnavailable()
    {
        string dir = Path.Combine(Path.GetTempPath(), "glow-nolib-" + Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(Bin, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith("libGlowUnitySDK.so")))
        {
            string copy = Path.Combine(dir, Path.GetRelativePath(Bin, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        var start = new ProcessStartInfo("dotnet", "Example.dll") { WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["GAME_DATA_PATH"] = Path.Combine(dir, "data");
        using (Process example = Process.Start(start))
        {
            // Closing standard input ends the command list. Reading all the output before
            // WaitForExit keeps a full pipe from blocking the child.
            example.StandardInput.Write("open glow\nwait 0.2\nshow\n");
            example.StandardInput.Close();
            string output = example.StandardOutput.ReadToEnd();
            example.WaitForExit();
            // The copy is deleted before the asserts, so it is removed even when one of them
            // fails. The mask 4294967295 is uint.MaxValue.
            Directory.Delete(dir, true);
            Assert.Contains("Could not find SDK library", output);
            Assert.Contains("Available=False ClientListAvailable=False MultiScreenAvailable=False", output);
            Assert.Contains("MultiscreenMask=4294967295", output);
            Assert.DoesNotContain("error:", output);
        }
    }
}
