namespace Level_1.Tests;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

/* The rules of the player, the box and the collision handler, on entities in an open level
 */
public class RuleTests
{
    static readonly Point Bounds = new Point(800, 480);
    static readonly GameTime Frame = GameTests.Frame;
    readonly Player player = new Player(1, new Point(100, 0), new Point(75, 55), 20, Bounds, null, GameTests.game.Content);
    readonly Box box = new Box(Rectangle.Empty, new Point(600, 0), new Point(32, 32), Bounds);
    readonly CollisionHandler handler;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from these positions.
    /// </summary>
    public RuleTests()
    {
        handler = new CollisionHandler(Bounds, player, box, null);
    }

    [Fact]
    public void AShallowOverlapLandsAndADeepOneStopsAtTheSide()
    {
        // The player's bounding box is 120..155 wide and 0..55 high
        player.Velocity = new Vector2(100, 100);
        handler.CheckCollisions(Frame, new Rectangle(140, 40, 32, 32), "Solid");
        // Overlaps of 15 each way resolve upward, so Y becomes 40 - 55.
        Assert.Equal(new Vector2(100, 40 - 55), player.Position);

        player.Position = new Vector2(100, 0);
        player.Velocity = new Vector2(100, 100);
        handler.CheckCollisions(Frame, new Rectangle(140, 30, 32, 32), "Solid");
        // Here the vertical overlap is 25 against 15 sideways, so the player stops at X 85, with
        // its bounding box's right edge at 140.
        Assert.Equal(new Vector2(140 - 75 + 20, 0), player.Position);
        Assert.Equal(0, player.Velocity.X);
    }

    [Fact]
    public void AFlippedEntityFallingIntoAFloorIsPutBackAboveIt()
    {
        player.setGravity(-1);
        player.Velocity = new Vector2(0, 300);
        handler.CheckCollisions(Frame, new Rectangle(100, 50, 32, 32), "Solid");
        Assert.Equal(new Vector2(100, 50 - 55), player.Position);
    }

    [Fact]
    public void ADoorStopsFromTheRightAndMovesAStillEntityPastIt()
    {
        player.Velocity = new Vector2(-100, 0);
        handler.CheckCollisions(Frame, new Rectangle(100, 10, 32, 32), "Door");
        Assert.Equal(132 - 20, player.Position.X);

        player.Position = new Vector2(100, 0);
        player.Velocity = Vector2.Zero;
        handler.CheckCollisions(Frame, new Rectangle(100, 10, 32, 32), "Door");
        // A still entity is not stopped but carried past the door: X 142 puts its bounding box's
        // left edge at 162, right of the door's edge at 132.
        Assert.Equal(132 + 10, player.Position.X);
    }

    [Fact]
    public void ThePlayerPushesTheBoxButNotPastTheLevelsSides()
    {
        // Pushing to the right is played in GameTests
        box.Position = new Vector2(90, 0);
        handler.OnCollisionBetween(Frame, player, player.getBoundingBox(), box, box.getBoundingBox());
        // The box spans 90..122 and overlaps the player's edge at 120 by 2, so it is pushed left
        // by 2 and gets an X velocity of -1.
        Assert.Equal(new Vector2(88, 0), box.Position);
        Assert.Equal(-1, box.Velocity.X);

        player.Position = new Vector2(720, 0);
        box.Position = new Vector2(773, 0);
        handler.OnCollisionBetween(Frame, player, player.getBoundingBox(), box, box.getBoundingBox());
        // The push would reach 775, but the box is clamped so its right edge stays at 800.
        Assert.Equal(800 - 32, box.Position.X);

        player.Position = new Vector2(0, 0);
        box.Position = new Vector2(-10, 0);
        handler.OnCollisionBetween(Frame, player, player.getBoundingBox(), box, box.getBoundingBox());
        Assert.Equal(0, box.Position.X);
    }

    [Fact]
    public void ThePlayerStandsOnTheBoxOnlyWithTheSameGravity()
    {
        box.Position = new Vector2(120, 50);
        player.Velocity = new Vector2(0, 100);
        box.setGravity(-1);
        handler.OnCollisionBetween(Frame, player, player.getBoundingBox(), box, box.getBoundingBox());
        // With a different gravity the player is not moved.
        Assert.Equal(0, player.Position.Y);

        box.setGravity(1);
        handler.OnCollisionBetween(Frame, player, player.getBoundingBox(), box, box.getBoundingBox());
        Assert.Equal(50 - 55, player.Position.Y);

        // Flipped, the player stands under the box
        player.setGravity(-1);
        box.setGravity(-1);
        player.Position = new Vector2(100, 80);
        player.Velocity = new Vector2(0, -100);
        handler.OnCollisionBetween(Frame, player, player.getBoundingBox(), box, box.getBoundingBox());
        // The box spans 50..82, so the flipped player is set just below its bottom.
        Assert.Equal(82, player.Position.Y);
    }

    [Fact]
    public void JumpingNeedsAStillPlayerAndSDownAddsSpeedWithGravity()
    {
        player.Velocity = new Vector2(0, 50);
        player.Update(Frame, new KeyboardState(Keys.W), box);
        Assert.True(player.Velocity.Y > 0);

        player.Velocity = Vector2.Zero;
        player.Update(Frame, new KeyboardState(Keys.W), box);
        // -550 is the jump and 1000 / 60 is one frame of gravity.
        Assert.Equal(-550 + 1000 / 60f, player.Velocity.Y, 0.01f);

        player.setGravity(-1);
        player.Velocity = Vector2.Zero;
        player.Update(Frame, new KeyboardState(Keys.S), box);
        Assert.Equal(-55 - 1000 / 60f, player.Velocity.Y, 0.01f);
    }

    [Fact]
    public void TheLevelsSidesKeepThePlayerAndTheBoxInside()
    {
        // The player's arms may reach past a side by its offset
        player.Position = new Vector2(-50, 0);
        player.Update(Frame, new KeyboardState(), box);
        // -20 keeps the bounding box's left edge at 0.
        Assert.Equal(-20, player.Position.X);
        player.Position = new Vector2(780, 0);
        player.Update(Frame, new KeyboardState(), box);
        Assert.Equal(800 - 75 + 20, player.Position.X);

        box.Position = new Vector2(-10, 0);
        box.Update(Frame, new KeyboardState());
        Assert.Equal(0, box.Position.X);
        box.Position = new Vector2(790, 0);
        box.Update(Frame, new KeyboardState());
        Assert.Equal(800 - 32, box.Position.X);
    }
}
