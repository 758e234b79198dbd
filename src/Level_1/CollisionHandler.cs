namespace Level_1;

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

/* A class to check and handle the collisions for the entities and environments 
 */
public class CollisionHandler
{
    /// <summary>
    /// Level width and height in pixels. Only X is used, to clamp a pushed box against the right
    /// edge.
    /// </summary>
    Point bounds;
    Player player;
    Box box;
    SoundEffect impact;

    public CollisionHandler(Point bounds, Player player, Box box, SoundEffect impact)
    {
        this.bounds = bounds;
        this.player = player;
        this.box = box;
        this.impact = impact;
    }

    /* A method to check collision types of the sprite class
     */
    public void CheckCollisions(GameTime gameTime, Rectangle rect, String collision)
    {
        Rectangle playerBounds = player.getBoundingBox();

        if (playerBounds.Intersects(rect))
        {
            // Reaching the goal ends the process at once, so no later collision handling for this
            // frame runs.
            if (collision.Equals("Goal"))
            {
                System.Environment.Exit(1);
            }

            OnCollision(gameTime, player, playerBounds, rect, collision);
        }

        // The box is tested against the same tile independently of the player, so both can be
        // resolved in one call.
        Rectangle boxBounds = box.getBoundingBox();
        if (boxBounds.Intersects(rect))
        {
            OnCollision(gameTime, box, boxBounds, rect, collision);
        }
    }

    /* A method to handle the physics for player and box depending on the type of collision
     */
    public void OnCollision(GameTime gameTime, Entity entity, Rectangle entityBounds, Rectangle rect, String collision)
    {
        // player or box is on top of the object
        if (entity.gravityDirection == 1)
        {
            // Landing needs downward motion and at most 19 pixels of overlap. Deeper overlaps fall
            // through to the side checks, so walking into a wall's face does not snap the entity
            // on top. This check runs for every collision type, so doors can be stood on too.
            if (entity.Velocity.Y > 0 && entityBounds.Bottom > rect.Top && entityBounds.Bottom - rect.Top < 20)
            {
                entity.land(gameTime, rect.Top);
                return;
            }
        }

        if (collision.Equals("Solid"))
        {
            // player or box is under the object
            if (entity.gravityDirection == -1)
            {
                if (entity.Velocity.Y < 0 && entityBounds.Top < rect.Bottom && rect.Bottom - entityBounds.Top < 20)
                {
                    entity.land(gameTime, rect.Bottom);
                    return;
                }
            }

            // player or box is at the left side of the object
            if (entity.Velocity.X > 0 && entityBounds.Left < rect.Left)
            {
                // offset is added back because the player's bounding box is narrower than its
                // sprite by offset on each side. For the box, offset is never set and stays 0.
                entity.Position = new Vector2(rect.Left - entity.size.X + entity.offset, entity.Position.Y);
                entity.Velocity = new Vector2(0, entity.Velocity.Y);
                return;
            }
            // player or box is at the right side of the object
            if (entity.Velocity.X < 0 && entityBounds.Right > rect.Right)
            {
                entity.Position = new Vector2(rect.Right - entity.offset, entity.Position.Y);
                entity.Velocity = new Vector2(0, entity.Velocity.Y);
                return;
            }

            // Fallback when no landing or side case matched: the entity is pushed out vertically,
            // the way gravity would not take it.
            if (entity.gravityDirection == -1)
            {
                if (entityBounds.Bottom > rect.Top)
                {
                    entity.Position = new Vector2(entity.Position.X, rect.Top - entityBounds.Height);
                    entity.Velocity = new Vector2(entity.Velocity.X, 0);
                    return;
                }
            } else if (entity.gravityDirection == 1)
            {
                if (entityBounds.Top < rect.Bottom)
                {
                    entity.Position = new Vector2(entity.Position.X, rect.Bottom);
                    entity.Velocity = new Vector2(entity.Velocity.X, 0);
                    return;
                }
            }
        } else if (collision.Equals("Door"))
        {
            if (entityBounds.Left > rect.Left && entityBounds.Right < rect.Right)
            {
                // An entity whose bounding box lies fully inside the door's width is moved so that
                // its bounding box ends 15 pixels left of it.
                entity.Position = new Vector2(rect.Left - 15 - entity.size.X + entity.offset, entity.Position.Y);
                return;
            }
            // player or box is at the left side of the object
            if (entity.Velocity.X > 0 && entityBounds.Left < rect.Left)
            {
                entity.Position = new Vector2(rect.Left - entity.size.X + entity.offset, entity.Position.Y);
                entity.Velocity = new Vector2(0, entity.Velocity.Y);
                return;
            }
            // player or box is at the right side of the object
            if (entity.Velocity.X < 0 && entityBounds.Right > rect.Right)
            {
                entity.Position = new Vector2(rect.Right - entity.offset, entity.Position.Y);
                entity.Velocity = new Vector2(0, entity.Velocity.Y);
                return;
            }

            // Reached only when no side case applied, for example with no horizontal velocity, so
            // the entity is placed 10 pixels past the door's right edge.
            entity.Position = new Vector2(rect.Right + 10 ,entity.Position.Y);
        }
    }

    /* A method to handle collision between the player and the box
     */
    public void OnCollisionBetween(GameTime gameTime, Player player, Rectangle playerBounds, Box box, Rectangle boxBounds)
    {
        // The 10-pixel tolerance is tighter than the 20 used for tiles. Landing on the box counts
        // only when both share the same gravity direction.
        if (player.Velocity.Y > 0 && playerBounds.Bottom > boxBounds.Top && playerBounds.Bottom - boxBounds.Top < 10)
        {
            // player is on top of the box
            if (player.gravityDirection == 1 && box.gravityDirection == 1)
            {
                player.land(gameTime, boxBounds.Top);
            }
        }
        else if (player.Velocity.Y < 0 && playerBounds.Top < boxBounds.Bottom && boxBounds.Bottom - playerBounds.Top < 10)
        {
            // player is at the bottom of the box
            if (player.gravityDirection == -1 && box.gravityDirection == -1)
            {
                player.land(gameTime, boxBounds.Bottom);
            }
        }

        // player is at the right side of the box
        if (boxBounds.Right > playerBounds.Left && boxBounds.Right - playerBounds.Left < 5)
        {
            box.Position = new Vector2(playerBounds.Left - box.size.X > 0 ? playerBounds.Left - box.size.X : 0, box.Position.Y);
            // A velocity of ±1 only marks the push direction. The drag in Box.ApplyPhysics decays
            // it, and moving the box actually comes from the position snap.
            box.velocity.X = -1;
            return;
        }
        // player is at the left side of the box
        if (boxBounds.Left < playerBounds.Right && playerBounds.Right - boxBounds.Left < 5)
        {
            box.Position = new Vector2(playerBounds.Right < (bounds.X - box.size.X) ? playerBounds.Right : bounds.X - box.size.X, box.Position.Y);
            box.velocity.X = 1;
            return;
        }
    }
}
