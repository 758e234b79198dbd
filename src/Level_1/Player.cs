namespace Level_1;

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

/* The player class
 * This is the focus of the game because the player needs to navigate across the map to complete the level 
 * The player is also the object that the user will be controlling throughout the game
 */
public class Player : Entity
{
    /// <summary>
    /// Scaled by elapsed time, while the drag factors are applied per frame. So top speed depends
    /// on frame rate. At 60 fps it settles near 13000/60 × 0.48 / 0.52, about 200 px/s, well under
    /// MaxMoveSpeed.
    /// </summary>
    const float MoveAcceleration = 13000.0f;
    const float MaxMoveSpeed = 1750.0f;
    const float GroundDragFactor = 0.48f;
    /// <summary>
    /// AirDragFactor, MaxJumpTime and JumpControlPower are declared but never read. Ground drag is
    /// applied in the air too.
    /// </summary>
    const float AirDragFactor = 0.58f;
    const float MaxJumpTime = 0.35f;
    const float JumpLaunchVelocity = -550.0f;
    const float GravityAcceleration = 1000.0f;
    const float MaxFallSpeed = 1100.0f;
    const float JumpControlPower = 0.14f;

    Texture2D adventurerSheet;
    
    /// <summary>
    /// Milliseconds between animation frames. UpdateAnimation overwrites it for each state.
    /// </summary>
    int threshold = 150;
    Keys UpButton = Keys.W;
    Keys DownButton = Keys.S;
    Keys LeftButton = Keys.A;
    Keys RightButton = Keys.D;
    float movement;

    bool isJumping;
    bool wasJumping;
    bool running;
    bool falling; 
    
    Point bounds;

    Rectangle[] standingAnimation = new Rectangle[4];
    Rectangle[] runningAnimation = new Rectangle[6];
    Rectangle[] jumpingAnimation = new Rectangle[6];
    Rectangle[] fallingAnimation = new Rectangle[2];
    Rectangle[] attack1Animation = new Rectangle[6];
    Rectangle[] attack2Animation = new Rectangle[5];
    Rectangle[] attack3Animation = new Rectangle[6];
    Rectangle[] currentAttackAnimation;

    Rectangle currentAnimation;

    SpriteEffects flip;

    float timer;
    int currentAnimationIndex = 1;
    int loopAnimationIndex;
    int animationLength;

    ContentManager content;
    SoundEffect jump;
    SoundEffect footstep;
    SoundEffect impact;

    // Timer to prevent rapid footstep sound effects
    float footstepTimer = 0;
    const int footstepThreshold = 300;

    public Player(int playerNumber, Point position, Point size, int offset, Point bounds, Texture2D spriteSheet, ContentManager content)
    {
        this.bounds = bounds;
        this.size = size;
        this.offset = offset;
        this.content = content;

        adventurerSheet = spriteSheet;
        LoadContent();
        Reset(position);
    }

    public void LoadContent()
    {
        // Spritesheet x = 150, y = 185
        standingAnimation[0] = new Rectangle(150, 185, 50, 37);
        standingAnimation[1] = new Rectangle(200, 185, 50, 37);
        standingAnimation[2] = new Rectangle(250, 185, 50, 37);
        standingAnimation[3] = new Rectangle(300, 185, 50, 37);

        // Spritesheet x = 50, y = 37
        runningAnimation[0] = new Rectangle(50, 37, 50, 37);
        runningAnimation[1] = new Rectangle(100, 37, 50, 37);
        runningAnimation[2] = new Rectangle(150, 37, 50, 37);
        runningAnimation[3] = new Rectangle(200, 37, 50, 37);
        runningAnimation[4] = new Rectangle(250, 37, 50, 37);
        runningAnimation[5] = new Rectangle(300, 37, 50, 37);

        // Spritesheet x = 100, y = 74
        jumpingAnimation[0] = new Rectangle(100, 74, 50, 37);
        jumpingAnimation[1] = new Rectangle(150, 74, 50, 37);
        jumpingAnimation[2] = new Rectangle(200, 74, 50, 37);
        jumpingAnimation[3] = new Rectangle(250, 74, 50, 37);
        jumpingAnimation[4] = new Rectangle(300, 74, 50, 37);
        jumpingAnimation[5] = new Rectangle(0, 111, 50, 37);

        // Spritesheet x = 50, y = 111
        fallingAnimation[0] = new Rectangle(50, 111, 50, 37);
        fallingAnimation[1] = new Rectangle(100, 111, 50, 37);

        jump = content.Load<SoundEffect>("Audio/phaseJump1");
        footstep = content.Load<SoundEffect>("Audio/footstep_concrete_000");
        impact = content.Load<SoundEffect>("Audio/impactSoft_medium_001");
    }

    public void Reset(Point position)
    {
        this.position.X = position.X;
        this.position.Y = position.Y;
        Velocity = Vector2.Zero;
        running = false;
        animationLength = standingAnimation.Length;
        currentAttackAnimation = attack1Animation;
    }

    public void Update(GameTime gameTime, KeyboardState keyboardState, Box box)
    {
        // A default GamePadState has every button released, so keyboard-only play falls through
        // the gamepad checks.
        GamePadState gamepadState = new GamePadState();    
        if (GamePad.GetCapabilities(PlayerIndex.One).IsConnected)
        {
            gamepadState = GamePad.GetState(PlayerIndex.One);
        }

        GetInput(keyboardState, gamepadState);
        ApplyPhysics(gameTime);
        UpdateAnimation(gameTime, box);

        // Input is cleared after use, so the movement read by UpdateAnimation is this frame's
        // input.
        movement = 0;
    }

    /* A method to get the current input from the keyboard or gamepad
     */
    private void GetInput(KeyboardState keyboardState, GamePadState gamepadState)
    {
        // Get analog horizontal movement.
        if (keyboardState.IsKeyDown(LeftButton) || gamepadState.IsButtonDown(Buttons.DPadLeft) || gamepadState.IsButtonDown(Buttons.LeftThumbstickLeft))
        {
            movement = -1.0f;
        } else if (keyboardState.IsKeyDown(RightButton) || gamepadState.IsButtonDown(Buttons.DPadRight) || gamepadState.IsButtonDown(Buttons.LeftThumbstickRight))
        {
            movement = 1.0f;
        }
        else
        {
            movement = 0;
        }

        // Check if the player can jump and whether the player wants to
        if (Velocity.Y == 0) {
            if (keyboardState.IsKeyDown(UpButton) || gamepadState.IsButtonDown(Buttons.A) || gamepadState.IsButtonDown(Buttons.DPadUp) || gamepadState.IsButtonDown(Buttons.LeftThumbstickUp))
            {
                if (!isJumping)
                {
                    // The launch speed is negated with gravity, so a flipped player jumps
                    // downward, away from the ceiling.
                    Velocity = new Vector2(Velocity.X, JumpLaunchVelocity * gravityDirection);
                    isJumping = true;
                    wasJumping = false;
                    jump.Play();
                    return;
                }
            }
        }

        // Check if the player wants to speed up the fall
        if (keyboardState.IsKeyDown(DownButton) || gamepadState.IsButtonDown(Buttons.DPadDown) || gamepadState.IsButtonDown(Buttons.LeftThumbstickDown))
        {
            // This adds 55 px/s in the gravity direction, the same as 0.055 seconds of
            // gravity.
            Velocity = new Vector2(Velocity.X, Velocity.Y + GravityAcceleration * 0.055f * gravityDirection);
        }
    }

    /* A method to process the movements of the player
     * Gravity is also factored into the movements
     */
    public void ApplyPhysics(GameTime gameTime)
    {
        float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

        // Base velocity is a combination of horizontal movement control and
        // acceleration downward due to gravity.
        Velocity = new Vector2(velocity.X + movement * MoveAcceleration * elapsed, MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsed * gravityDirection, -MaxFallSpeed, MaxFallSpeed));
        Velocity = new Vector2(Velocity.X * GroundDragFactor, Velocity.Y);
        Velocity = new Vector2(MathHelper.Clamp(Velocity.X, -MaxMoveSpeed, MaxMoveSpeed), Velocity.Y);

        Position += velocity * elapsed;
        Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

        HandleCollisions(gameTime);
    }

    /* A method to play the animation for the player
     * It also plays a sound effect for walking
     */
    private void UpdateAnimation(GameTime gameTime, Box box)
    {
        // Check if the player is moving downwards depending on the gravity direction
        if ((Velocity.Y - 100 * gravityDirection) * gravityDirection > 0)
        {
            falling = true;
            animationLength = fallingAnimation.Length;
            loopAnimationIndex = 0;
            threshold = 50;
        } 
        else if (isJumping && !wasJumping)
        {
            // Should return to 1st frame of jumping animation when jumping multiple times
            animationLength = jumpingAnimation.Length;
            loopAnimationIndex = 2;
            threshold = 50;
            // Restarting at frame 0 happens only on the first frame of a jump. Later frames loop
            // back to frame 2, skipping the take-off frames.
            currentAnimationIndex = 0;
        } 
        else if (!isJumping && !wasJumping)
        {
            if (movement != 0)
            {
                running = true;
                animationLength = runningAnimation.Length;
                loopAnimationIndex = 0;
                threshold = 100;
            }

            if (movement == 0)
            {
                running = false;
                animationLength = standingAnimation.Length;
                loopAnimationIndex = 0;
                threshold = 150;
            }
        }

        // Once this is set, the next frame can't enter the jump-start branch or the ground branch
        // until land clears isJumping.
        wasJumping = isJumping;

        // Both timers only advance on frames when the threshold was not passed, so footstepTimer
        // runs slightly slower than real time.
        if (timer > threshold)
        {
            // The footstep timer prevents the footstep sound ringing within 300 milliseconds apart
            if (!isJumping && !wasJumping && running && !falling && (footstepTimer > footstepThreshold)) {
                footstep.Play(0.5f, 0, 0);
                footstepTimer = 0;
            }

            // animationLength is taken from the current state, but Draw may choose another array.
            // setAnimation wraps the index back to 0 when it would overrun.
            if (currentAnimationIndex >= animationLength - 1)
            {
                currentAnimationIndex = loopAnimationIndex;
            }
            else
            {
                currentAnimationIndex++;
            }

            timer = 0;
        } 
        else 
        {
            timer += (float) gameTime.ElapsedGameTime.TotalMilliseconds;
            footstepTimer += (float) gameTime.ElapsedGameTime.TotalMilliseconds;
        }
    }

    /* A method to handle the collisions of the player
     * Player only has horizontal collisions with the boundaries of the level
     */
    private void HandleCollisions(GameTime gameTime)
    {
        // Also uses the offset to not restrict the movements of the player arms 
        if (Position.X < -offset)
        {
            position.X = -offset;
            return;
        }
        // The early return above means the right edge is not checked in a frame where the left
        // clamp applied.
        if (Position.X + size.X > bounds.X + offset)
        {
            position.X = bounds.X - size.X + offset;
            Velocity = new Vector2(0, Velocity.Y);
        }
    }

    /* A method to set the player position after landing on an object
     */
    public override void land(GameTime gameTime, int floorY)
    {
        if (gravityDirection == 1)
        {
            position.Y = floorY - size.Y;
            velocity.Y = 0;
            isJumping = false;
            falling = false;
            return;
        }
        position.Y = floorY;
        velocity.Y = 0;
        isJumping = false;
        falling = false;
    }

    /* A method to set gravity
     */
    public void setGravity(int direction)
    {
        gravityDirection = direction;
    }

    /* A method to graphically draw the player
     */
    public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
    {
        // Flip the sprite to face the way we are moving
        if (Velocity.X < 0)
        {
            // With zero horizontal velocity the previous facing is kept.
            flip = SpriteEffects.FlipHorizontally;
        }
        else if (Velocity.X > 0)
        {
            flip = SpriteEffects.None;
        }

        if (gravityDirection == -1)
        {
            flip = flip | SpriteEffects.FlipVertically;
        } else
        {
            flip = flip & ~SpriteEffects.FlipVertically;
        }

        // Order sets priority: falling, then jumping, then running, then standing.
        if (falling) 
        {
            setAnimation(fallingAnimation);
        } else if (isJumping) 
        {
            setAnimation(jumpingAnimation);
        } else if (running)
        {
            setAnimation(runningAnimation);
        } else
        {
            setAnimation(standingAnimation);
        }

        // The sprite is drawn at 1.5× scale from Position with no origin shift, so size and offset
        // are meant to fit the scaled 75×55.5 frame.
        spriteBatch.Draw(adventurerSheet, Position, currentAnimation, Color.White, 0f, Vector2.Zero, 1.5f, flip, 1f);
    }

    /* A method to switch between difference animation states
     */
    public void setAnimation(Rectangle[] animation)
    {
        if (currentAnimationIndex >= animation.Length)
        {
            currentAnimationIndex = 0;
        }
        currentAnimation = animation[currentAnimationIndex];
    }

    /* A method to check the bounding box of the player
     */
    public Rectangle getBoundingBox()
    {
        // The collision box is narrowed by offset on each side. For example, size 75 with offset
        // 20 gives a 35-pixel-wide box starting 20 pixels right of Position.
        return new Rectangle((int) Position.X + offset, (int) Position.Y, size.X - offset * 2, size.Y);
    }
}
