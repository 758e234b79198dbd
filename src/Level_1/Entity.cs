namespace Level_1;

using Microsoft.Xna.Framework;

/* An abstract class for the player and the box entities
 */
public abstract class Entity
{
    public Vector2 position;
    public Vector2 velocity;
    public Point size;
    public int offset;
    
    public Vector2 Position
    {
        get { return position; }
        set { position = value; }
    }

    public Vector2 Velocity
    {
        get { return velocity; }
        set { velocity = value; }
    }

    // 1 for normal 
    public int gravityDirection = 1;

    /// <summary>
    /// floorY is the surface edge touched: a top with gravity 1, a bottom with gravity -1.
    /// </summary>
    public abstract void land(GameTime gameTime, int floorY);
}
