// The operator's jobs, as an operator runs them on the cabinet: the service menu and its screens,
// the volume buttons, the debug overlay, the log window, the keyboard, the update and log export.
// One machine boots for the class; each test starts in attract, and the settings files are put back
// as they were when the class ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public sealed class OperatorFixture : IDisposable
{
    public readonly Harness h;
    const string settings = "/game/game_settings";
    readonly Dictionary<string, byte[]> before = new Dictionary<string, byte[]>();

    public OperatorFixture()
    {
        if (Directory.Exists(settings))
        {
            foreach (string f in Directory.GetFiles(settings))
            {
                before[f] = File.ReadAllBytes(f);
            }
        }
        h = Harness.Start(true);
        Assert.True(h.realTimeUntil(() => h.game != null && h.game.attractmode.modestarted, 60), h.report());
        foreach (int sw in OperatorTests.trough)
        {
            h.send("close " + sw);
        }
        Assert.True(h.ticksUntil(() => h.game.trough.countTroughBalls() == 7 && !h.game.myballsearch.bootSearchActive, 50 * 30), h.report());
    }

    public void Dispose()
    {
        h.Dispose();
        foreach (string f in Directory.GetFiles(settings).Where(f => !before.ContainsKey(f)))
        {
            File.Delete(f);
        }
        foreach (var f in before)
        {
            File.WriteAllBytes(f.Key, f.Value);
        }
    }
}

[Collection("cabinet")]
public class OperatorTests : IClassFixture<OperatorFixture>
{
    public static readonly int[] trough = { 49, 6, 5, 4, 3, 2, 1 };
    const int rightFlipper = 80, launch = 85, leftFlipper = 86, startButton = 87, menuButton = 91, volumeUp = 92, volumeDown = 93, backButton = 94;
    static readonly string[] categories = { "SWITCH TEST", "STUCK SWITCH TEST", "LIGHT TEST", "GAMEPLAY SETTINGS", "AUDIO/VIDEO SETTINGS",
        "COIL SETTINGS", "COIL TEST", "SERVO SETTINGS", "PRICING/REPLAY", "UTILITIES", "AUDITS", "SWITCH REPORTS", "BURN-IN TESTS" };
    readonly Harness h;
    pinballController game => h.game;

    // Each test starts in attract with the menu closed.
    public OperatorTests(OperatorFixture fixture)
    {
        h = fixture.h;
        for (int i = 0; i < 5 && game.menuActive; i++)
        {
            h.hit(backButton);
        }
        Assert.False(game.menuActive, h.report());
        h.ticks(10);
    }

    T mode<T>() where T : Mode
    {
        return game.modes.OfType<T>().FirstOrDefault();
    }

    // Opens the menu with the menu button, turns to the category with the flippers (the shorter way
    // round the ring) and selects it with start.
    void enter(string category)
    {
        h.hit(menuButton);
        Assert.True(h.ticksUntil(() => mode<menuSystem>() != null && h.shows("MENU SYSTEM"), 10), h.report());
        int at = Array.IndexOf(categories, category);
        for (int i = 0; i < Math.Min(at, 13 - at); i++)
        {
            h.hit(at <= 6 ? rightFlipper : leftFlipper);
        }
        Assert.True(h.shows(category), h.report());
        h.hit(startButton);
        h.ticks(2);
    }

    // Back to the top of the menu (a second back while editing) and out of it to attract.
    void leave()
    {
        for (int i = 0; i < 4 && game.menuActive; i++)
        {
            h.hit(backButton);
            h.ticks(2);
        }
        Assert.False(game.menuActive, h.report());
    }

    static JToken saved(string file, string setting)
    {
        return JObject.Parse(File.ReadAllText("/game/game_settings/" + file))[setting]["which"];
    }

    int said(string s)
    {
        return h.cabinetLines().Count(l => l.Contains(s));
    }

    [Fact]
    public void the_menu_button_opens_the_menu_the_flippers_turn_the_13_categories_and_back_returns_to_attract()
    {
        h.hit(menuButton);
        Assert.True(h.ticksUntil(() => h.shows("MENU SYSTEM"), 10), h.report());
        Assert.True(game.menuActive);
        Assert.True(h.shows("SWITCH TEST") && h.shows("TCM VERSION") && h.shows("GHOSTLIGHT GAMES CO"), h.report());
        h.hit(leftFlipper);
        Assert.True(h.shows("BURN-IN TESTS"), h.report());
        // Thirteen steps go once round the ring.
        for (int i = 0; i < 13; i++)
        {
            h.hit(rightFlipper);
            Assert.True(h.shows(categories[i]), h.report());
        }
        Assert.True(h.shows("BURN-IN TESTS"), h.report());

        h.hit(backButton);
        Assert.True(h.ticksUntil(() => !game.menuActive && game.attractmode.modestarted, 50), h.report());
        Assert.False(h.shows("MENU SYSTEM"), h.report());
    }

    [Fact]
    public void switch_test_marks_a_closed_switch_on_the_map_and_lists_its_edges()
    {
        enter("SWITCH TEST");
        Assert.NotNull(mode<menuSwitchTest>());
        h.send("close 28");
        Assert.True(h.ticksUntil(() => h.shows("SW 28 :MIDDLE SCOOP STANDUP BOTTOM_ON"), 5), h.report());
        Assert.Contains("image image_crosshair_28:base_layer_A", h.screen());
        h.send("open 28");
        Assert.True(h.ticksUntil(() => h.shows("SW 28 :MIDDLE SCOOP STANDUP BOTTOM_OFF"), 5), h.report());
        Assert.DoesNotContain("image image_crosshair_28:base_layer_A", h.screen());
        leave();
    }
}
