namespace Level_1;

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

/* This is a class for the push blocks in the game
 * The block can be pushed horizontally anywhere in the level
 * The block can also be affected by gravity
 */
public class Box : Entity
{
    /// <summary>
    /// MaxMoveSpeed is never read here, since the box only slows down and gets its horizontal speed
    /// from the player pushing it.
    /// </summary>
    const float MaxMoveSpeed = 1750.0f;
    /// <summary>
    /// Applied once per frame, not scaled by elapsed time, so a push of 1 falls to about 0.28 after
    /// ten frames whatever the frame rate.
    /// </summary>
    const float GroundDragFactor = 0.88f;
    const float GravityAcceleration = 1000.0f;
    /// <summary>
    /// The clamp works both ways, so with flipped gravity the upward speed is also limited to 550.
    /// </summary>
    const float MaxFallSpeed = 550.0f;
    
    // the coordinates of the image on the tilemap
    public Rectangle spriteBounds;
    // the boundaries of the level
    public Point bounds;

    public Box(Rectangle spriteBounds, Point position, Point size, Point bounds)
    {
        this.spriteBounds = spriteBounds;
        this.size = size;
        this.bounds = bounds;
        Reset(position);
    }

    public void Reset(Point position)
    {
        this.position.X = position.X;
        this.position.Y = position.Y;
        this.Velocity = Vector2.Zero;
    }

    public void Update(GameTime gameTime, KeyboardState keyboardState)
    {
        ApplyPhysics(gameTime);
    }

    /* This method will process the x and y movements of the block
     * It will also add the effect of gravity
     */
    public void ApplyPhysics(GameTime gameTime)
    {
        float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

        // Base velocity is a combination of horizontal movement control and
        // acceleration downward due to gravity.
        velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsed * gravityDirection, -MaxFallSpeed, MaxFallSpeed);
        velocity.X *= GroundDragFactor;

        Position += velocity * elapsed;
        // Rounding to whole pixels keeps the int bounding box in step with the drawn position, so
        // collision edges compare exactly.
        Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

        HandleCollisions(gameTime);
    }

    /* A method to deal with collisions of the block
     */
    private void HandleCollisions(GameTime gameTime)
    {
        // Returning early skips the right-edge check, which is fine only while the level is at
        // least as wide as the box.
        if (Position.X < 0)
        {
            position.X = 0;
            return;
        }
        if (Position.X + size.X > bounds.X)
        {
            position.X = bounds.X - size.X;
            Velocity = new Vector2(0, Velocity.Y);
        }
    }

    /* A method to set gravity
     */
    public void setGravity(int direction)
    {
        gravityDirection = direction;
    }

    public override void land(GameTime gameTime, int floorY)
    {
        // With normal gravity floorY is the top of the surface, so the box sits size.Y above it.
        // With flipped gravity floorY is the underside of a ceiling, so the box's top goes there.
        if (gravityDirection == 1)
        {
            position.Y = floorY - size.Y;
            velocity.Y = 0;
            return;
        }
        position.Y = floorY;
        velocity.Y = 0;
    }

    /* A method to check the bounding box of the block
     */
    public Rectangle getBoundingBox()
    {
        return new Rectangle((int) Position.X, (int) Position.Y, size.X, size.Y);
    }
}
