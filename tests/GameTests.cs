// The tests share one game, so they run one at a time
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Level_1.Tests;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

/* The jobs of the game, played through Game1 on the level it ships with
 */
public class GameTests
{
    internal static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

    // One game serves every test: MonoGame's sound can't start again in a process once a game is disposed
    internal static readonly Game1 game = new Game1();
    static readonly Vector2 playerStart;
    static readonly Vector2 boxStart;

    static GameTests()
    {
        game.RunOneFrame();
        playerStart = game.player.Position;
        boxStart = game.box.Position;
    }

    // Puts the player and the box back where the level starts them
    static void Start()
    {
        game.player.setGravity(1);
        game.box.setGravity(1);
        game.player.Reset(playerStart.ToPoint());
        game.box.Reset(boxStart.ToPoint());
    }

    static void Play(int frames, params Keys[] keys)
    {
        for (int i = 0; i < frames; i++)
        {
            game.UpdateLevel(Frame, new KeyboardState(keys));
        }
    }

    [Fact]
    public void StartSizesTheWindowToTheLevelAndPlacesTheEntities()
    {
        Assert.Equal(800, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
        Assert.Equal(480, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
        Assert.Equal(new Vector2(32, 384), playerStart);
        Assert.Equal(new Vector2(448, 288), boxStart);
        Assert.Equal(new[] { "Door", "Goal", "Solid" }, game.tiles.ConvertAll(tile => tile.collision).Distinct().OrderBy(name => name));
    }

    [Fact]
    public void RunningMovesThePlayerBothWays()
    {
        Start();
        Play(20, Keys.D);
        Assert.True(game.player.Position.X > 80);
        float right = game.player.Position.X;
        Play(10, Keys.A);
        Assert.True(game.player.Position.X < right - 20);
    }

    [Fact]
    public void JumpingLeavesTheFloorAndComesBack()
    {
        Start();
        Play(20);
        Play(2, Keys.W);
        Play(10);
        Assert.True(game.player.Position.Y < 393 - 50);
        Play(60);
        Assert.Equal(393, game.player.Position.Y);
    }

    [Fact]
    public void SolidTilesCarryStopAndBumpThePlayer()
    {
        Start();
        Play(20);
        Assert.Equal(448, game.player.getBoundingBox().Bottom);
        Play(20, Keys.A);
        Assert.Equal(32, game.player.getBoundingBox().Left);

        // Under the lower ledge, whose underside is at 352
        game.player.Position = new Vector2(400, 393);
        Play(2, Keys.W);
        float top = float.MaxValue;
        for (int i = 0; i < 30; i++)
        {
            Play(1);
            top = Math.Min(top, game.player.Position.Y);
        }
        Assert.Equal(352, top);
    }

    [Fact]
    public void TheBoxIsPushedOffTheLedgeLandsAndCarriesThePlayer()
    {
        Start();
        game.player.Position = new Vector2(384, 320 - 55);
        Play(50, Keys.D);
        Play(60);
        Assert.True(game.box.Position.X >= 544);
        Assert.Equal(448 - 32, game.box.Position.Y);

        game.player.Position = new Vector2(game.box.Position.X - 10, 300);
        Play(60);
        Assert.Equal(448 - 32 - 55, game.player.Position.Y);
    }

    [Fact]
    public void FlippingGravitySendsPlayerAndBoxToTheCeilingAndBack()
    {
        Start();
        Play(20);
        // Held for many frames, Space still flips only once
        Play(90, Keys.Space);
        Assert.Equal(32, game.player.Position.Y);
        Assert.Equal(32, game.box.Position.Y);

        Play(2, Keys.W);
        Play(10);
        Assert.True(game.player.Position.Y > 32 + 50);

        Play(1, Keys.Space);
        Play(90);
        Assert.Equal(393, game.player.Position.Y);
        Assert.Equal(288, game.box.Position.Y);
    }

    [Fact]
    public void TheDoorStopsThePlayerFromTheSideAndCarriesIt()
    {
        Start();
        Play(90, Keys.D);
        Assert.Equal(256, game.player.getBoundingBox().Right);

        game.player.Position = new Vector2(240, 300);
        Play(60);
        Assert.Equal(384, game.player.getBoundingBox().Bottom);
    }

    [Fact]
    public void TouchingTheGoalEndsTheGame()
    {
        // The game runs from a copy of its files whose level drops the player onto goal tiles
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(folder, Path.GetRelativePath(AppContext.BaseDirectory, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        File.WriteAllText(Path.Combine(folder, "Content", "Level_1.txt"), "#####\n#P..#\n#...#\n#...#\n#GGG#\n#####\n");

        using Process process = Process.Start("dotnet", Path.Combine(folder, "Level_1.dll"));
        if (!process.WaitForExit(60000))
        {
            process.Kill();
        }
        Directory.Delete(folder, true);
        Assert.Equal(1, process.ExitCode);
    }

    [Fact]
    public void EscapeQuits()
    {
        Start();
        bool exiting = false;
        // Cancelled, so that the game goes on serving the other tests
        game.Exiting += (sender, args) => args.Cancel = exiting = true;
        Play(1, Keys.Escape);
        game.Tick();
        Assert.True(exiting);
    }
}
