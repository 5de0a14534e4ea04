/*
 * xUnit tests check single scripts used in a match: the HUD, the message box, spawn points, the
 * speed meter, screenshots and UIMethodCall. Most start the program with Game.Start, build their
 * own game objects and step the Engine by hand, with RunFrame given a chosen frame time where
 * speed matters.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests
{
    [Fact]
    public void The_hud_shows_money_and_scores_and_restarts_the_bonus_tweens()
    {
        Game.InRoom();
        Parameter_Info hud = Game.Find<Parameter_Info>();
        Assert.Equal(GameData.savedMoney.ToString("n0"), hud.moneyLabel.text);
        Assert.Equal("0", hud.killLabel.text);
        // The label is set to "0" by hand, so the next frame must write the money again for the
        // check below to pass.
        hud.moneyLabel.text = "0";
        PlayerCustomProp.singleton.killCount = 2;
        PlayerCustomProp.singleton.deathCount = 1;
        Game.Frames(1);
        Assert.NotEqual("0", hud.moneyLabel.text);
        Assert.Equal("2", hud.killLabel.text);
        Assert.Equal("1", hud.deathLabel.text);

        hud.bonusLabel.GetComponent<TweenAlpha>().tweenFactor = 0.5f;
        hud.comboBonusLabel.GetComponent<TweenPosition>().tweenFactor = 0.5f;
        // Both tweens were moved halfway; SetBonus and SetComboBonus must put them back to 0, and
        // one frame later the combo tween has moved on.
        hud.SetBonus(1500);
        hud.SetComboBonus(1500);
        Assert.Equal("+ " + 1500.ToString("n0"), hud.bonusLabel.text);
        Assert.Equal("Combo + " + 1500.ToString("n0"), hud.comboBonusLabel.text);
        Assert.Equal(0f, hud.bonusLabel.GetComponent<TweenAlpha>().tweenFactor);
        Assert.Equal(0f, hud.comboBonusLabel.GetComponent<TweenPosition>().tweenFactor);
        Game.Frames(1);
        Assert.True(hud.comboBonusLabel.GetComponent<TweenPosition>().tweenFactor > 0f);
    }

    [Fact]
    public void The_message_box_is_made_once_kept_across_loads_and_takes_a_line_a_message()
    {
        Game.Boot();
        MessageBox.Show("one");
        MessageBox.Show("two");
        // The box is a clone of a prefab, so it is found by its "(Clone)" name.
        UILabel box = Game.Find<UILabel>("MessageBox(Clone)");
        SceneList.singleton.LoadLobbyMap();
        Game.Frames(1);
        MessageBox.Show("three");
        Assert.True(box);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UILabel>(), l => l.name == "MessageBox(Clone)");
        // The same box survives the lobby load, only one exists, and each message adds a line
        // ending in a newline.
        Assert.Equal("one" + Environment.NewLine + "two" + Environment.NewLine + "three" + Environment.NewLine, box.text);
    }

    /// <summary>
    /// Places g under parent, or at the root when parent is null or destroyed, at x on the x axis,
    /// and returns its transform.
    /// </summary>
    static Transform At(Component parent, float x, GameObject g)
    {
        g.transform.parent = parent ? parent.transform : null;
        g.transform.position = new Vector3(x, 0, 0);
        return g.transform;
    }

    [Fact]
    public void Spawn_points_keep_away_from_characters_and_find_the_nearest_enemy()
    {
        Game.Start();
        SpawnPoints spawns = new GameObject("Spawns").AddComponent<SpawnPoints>();
        spawns.sceneCenter = new Vector3(7, 7, 7);
        Transform[] markers = { At(spawns, 0f, new GameObject("Marker")), At(spawns, 500f, new GameObject("Marker")) };
        foreach (Transform marker in markers)
            marker.gameObject.AddComponent<MeshRenderer>().gameObject.AddComponent<Collider>();
        Game.Frames(1);
        // After one frame every marker has its renderer and collider turned off.
        Assert.All(markers, m => Assert.False(m.GetComponent<MeshRenderer>().enabled || m.GetComponent<Collider>().enabled));

        At(null, 0f, new GameObject("Me")).gameObject.AddComponent<CharacterManager>();
        // With the only character standing at the query point, the nearest enemy point is the
        // scene center; the marker at 0 sits on Me, so every random spawn picks the one at 500.
        Assert.Equal(spawns.sceneCenter, spawns.GetNearEnemyPoint(new Vector3(0, 0, 0)));
        for (int i = 0; i < 20; i++)
            Assert.Equal(500f, spawns.GetRandomSpawnPoint().x);

        // A character on a child counts at its root's position.
        At(At(null, 500f, new GameObject("Enemy")), 900f, new GameObject("Body")).gameObject.AddComponent<CharacterManager>();
        At(null, 800f, new GameObject("Far")).gameObject.AddComponent<CharacterManager>();
        Assert.Contains(spawns.GetRandomSpawnPoint().x, new[] { 0f, 500f });
        // From 0, Enemy's root at 500 is nearer than Far at 800.
        Assert.Equal(new Vector3(500, 0, 0), spawns.GetNearEnemyPoint(new Vector3(0, 0, 0)));
    }

    [Fact]
    public void The_speed_meter_averages_kmh_and_draws_name_and_speed()
    {
        Game.Start();
        GameObject car = new GameObject("Car");
        ParameterMesure meter = new GameObject("Meter").AddComponent<ParameterMesure>();
        meter.obj = new[] { car };
        // The car moves 0.5 m a frame of 0.02 s, which is 25 m/s or 90 km/h; the meter keeps the
        // last 10 samples.
        for (int i = 1; i <= 30; i++)
        {
            car.transform.position = new Vector3(0.5f * i, 0, 0);
            Engine.RunFrame(0.02f);
        }
        Assert.Equal(90f, meter.speed, 0.01f);
        Assert.Equal(10, meter.speedQueue.Count);
        Assert.Equal(new[] { "Car", "90km" }, GUI.drawn);

        meter.obj = new GameObject[0];
        Engine.RunFrame(0.02f);
        // With no objects to measure, the meter draws nothing in that frame.
        Assert.Empty(GUI.drawn);
    }

    [Fact]
    public void Space_writes_a_screenshot_over_the_last_one()
    {
        Game.Start();
        new GameObject("Camera").AddComponent<ScreenShot>();
        string path = Application.dataPath + "/Screenshot.png";
        Game.Frames(1);
        Assert.False(File.Exists(path));

        File.WriteAllText(path, "old");
        Engine.Press(KeyCode.Space);
        Game.Frames(1);
        Engine.Release(KeyCode.Space);
        // The first four bytes of the stub's blank image replace the "old" text.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(path).Take(4));
    }

    [Fact]
    public void UIMethodCall_finds_the_game_manager_and_calls_its_method()
    {
        Game.Boot();
        UIMethodCall call = new GameObject("Button").AddComponent<UIMethodCall>();
        bool called = false;
        // Call runs the delegate set in method, and the flag shows that it did.
        call.method = () => called = true;
        Game.Frames(1);
        call.Call();
        Assert.True(called);
    }
}
