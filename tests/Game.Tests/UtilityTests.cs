/*
 * Checks small utilities: list shuffling, placeholder replacement, padding an image to multiples
 * of 16, rebinding material shaders by name, queued threads run by ThreadManager, and the NAT
 * helper before discovery. Texture rows are compared as strings of R and B, one per column, so a
 * misplaced pad shows exactly where it went wrong.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class UtilityTests : GameTest
{
    [Fact]
    public void ShuffleReachesEveryOrderAndRepeatsWithTheSeed()
    {
        Random.InitState(11);
        var orders = new HashSet<string>();
        // 300 shuffles of three from one seed are far more than needed to reach each of the six
        // orders.
        for (int i = 0; i < 300; i++)
        {
            var list = new List<int> { 0, 1, 2 };
            list.Shuffle();
            orders.Add(string.Join(",", list));
        }
        // Fisher–Yates: all six orders of three (a swap that skips the slot itself would give only two).
        Assert.Equal(6, orders.Count);

        var a = Enumerable.Range(0, 10).ToList();
        var b = Enumerable.Range(0, 10).ToList();
        Random.InitState(5);
        a.Shuffle();
        Random.InitState(5);
        b.Shuffle();
        // The same seed gives the same order, and the result still holds each of 0 to 9 exactly
        // once.
        Assert.Equal(a, b);
        Assert.Equal(Enumerable.Range(0, 10), a.OrderBy(x => x));
    }

    [Fact]
    public void ReplaceVarsWithDictReplacesEveryKey()
    {
        var vars = new Dictionary<string, string> { { "{name}", "Pato" }, { "{laps}", "3" } };
        // The repeated {name} shows that every occurrence is replaced, not only the first.
        Assert.Equal("Pato wins in 3 laps, Pato!", "{name} wins in {laps} laps, {name}!".ReplaceVarsWithDict(vars));
    }

    static Texture2D Filled(int width, int height, Color color)
    {
        var tex = new Texture2D(width, height);
        for (int x = 0; x < width; x++) for (int y = 0; y < height; y++) tex.SetPixel(x, y, color);
        return tex;
    }

    static string Columns(Texture2D tex, int row)
    {
        var s = new System.Text.StringBuilder();
        // Colours must match exactly: any blended or unset pixel shows as '?' and fails the
        // comparison.
        for (int x = 0; x < tex.width; x++) s.Append(tex.GetPixel(x, row) == Color.red ? 'R' : tex.GetPixel(x, row) == Color.black ? 'B' : '?');
        return s.ToString();
    }

    [Fact]
    public void ImageFunctionsPadsBothSidesToAMultipleOf16WithBlackKeepingEveryColumn()
    {
        var f = new ImageFunctions();
        f.setImage(Filled(101, 3, Color.red));
        // Each pad writes into the texture passed in, and padHeight works on the width-padded
        // image, which gives 112 × 16.
        f.padWidth(new Texture2D(112, 3));
        var padded = new Texture2D(112, 16);
        f.padHeight(padded);
        var size = f.getBMPSize();
        Assert.Equal((112, 16), (size.Width, size.Height));

        // 101 needs 11 more columns: 5 on the left, 6 on the right; 3 rows need 13: 6 below, 7 above.
        Assert.Equal(new string('B', 5) + new string('R', 101) + new string('B', 6), Columns(padded, 7));
        // Column 50 lies inside the red span 5 to 105, so it is red only in rows 6 to 8.
        for (int y = 0; y < 16; y++)
            Assert.Equal(y >= 6 && y < 9 ? 'R' : 'B', Columns(padded, y)[50]);

        // An even padding keeps the last column: 100 needs 6 on each side.
        f.setImage(Filled(100, 1, Color.red));
        padded = new Texture2D(112, 1);
        f.padWidth(padded);
        Assert.Equal(new string('B', 6) + new string('R', 100) + new string('B', 6), Columns(padded, 0));
        // And the last row: 50 needs 7 below and 7 above.
        f.setImage(Filled(1, 50, Color.red));
        padded = new Texture2D(1, 64);
        f.padHeight(padded);
        Assert.Equal(new string('B', 7) + new string('R', 50) + new string('B', 7), string.Concat(Enumerable.Range(0, 64).Select(y => Columns(padded, y))));
    }

    [Fact]
    public void ReApplyShadersAndReloadShaderRebindEachMaterialToTheShaderOfItsName()
    {
        foreach (bool extension in new[] { false, true })
        {
            var car = new GameObject("Car");
            var materials = new List<Material>();
            foreach (var shaderPath in new[] { "Shaders/Toon", "Shaders/Glass" })
            {
                var part = new GameObject("Part", typeof(MeshRenderer));
                part.transform.SetParent(car.transform);
                // A shader loaded with the asset, not the one the player knows by that name.
                var m = new Material(Resources.Load<Shader>(shaderPath));
                part.GetComponent<MeshRenderer>().material = m;
                materials.Add(m);
            }
            // This precondition makes sure the loaded shader differs from the one Shader.Find
            // returns; otherwise the rebinding would prove nothing.
            Assert.NotSame(Shader.Find("Toon"), materials[0].shader);

            // Both ways are run: the extension call acts at once, and the component acts after one
            // frame.
            if (extension) car.ReloadShader();
            else { car.AddComponent<ReApplyShaders>(); EngineHost.RunFrames(1); }

            Assert.Same(Shader.Find("Toon"), materials[0].shader);
            Assert.Same(Shader.Find("Glass"), materials[1].shader);
        }
    }

    [Fact]
    public void ThreadManagerRunsQueuedThreadsOneAfterAnother()
    {
        var events = new System.Collections.Concurrent.ConcurrentQueue<string>();
        var manager = new GameObject("Threads").AddComponent<ThreadManager>();
        manager.MaxThreads = 1;
        var threads = new List<UnityThread>();
        for (int i = 0; i < 2; i++)
        {
            var t = new GameObject("Worker" + i).AddComponent<UnityThread>();
            int updates = 0;
            // Each worker counts its own steps because updates is declared inside the loop. The
            // step delegate returns true on its third call, which ends the thread and runs finish
            // with the count.
            t.SetupThread((th, d) => { events.Enqueue("start " + d); return true; },
                          (th, d) => ++updates == 3,
                          (th, d) => { events.Enqueue("finish " + d + " after " + updates); return true; }, i, 1);
            threads.Add(t);
        }
        threads.ForEach(manager.AddThread);

        // Polls with short sleeps until both workers are destroyed, which Unity's == null reports,
        // and fails after the 2000 limit.
        Assert.True(EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(2); return threads.All(t => t == null); }, 2000));
        // With MaxThreads at 1, worker 1 starts only after worker 0 has finished.
        Assert.Equal(new[] { "start 0", "finish 0 after 3", "start 1", "finish 1 after 3" }, events);
        Assert.Empty(manager.threads);
    }

    [Fact]
    public void NatRefusesPortActionsBeforeDiscoveryFindsAGateway()
    {
        var e = Assert.Throws<System.Exception>(() => UPnP.NAT.ForwardPort("127.0.0.1", 7777, System.Net.Sockets.ProtocolType.Udp, "race"));
        Assert.Contains("Discover()", e.Message);
        string ip = "unset";
        Assert.Throws<System.Exception>(() => UPnP.NAT.GetExternalIP(ref ip));
        // The failed lookup leaves the ref argument unchanged.
        Assert.Equal("unset", ip);
    }
}
