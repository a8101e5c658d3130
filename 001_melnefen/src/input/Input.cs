using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using melnefen.graphics;

namespace rhodes.input
{
    /// <summary>
    /// What one player's controls read in one frame.
    /// </summary>
    public struct InputState
    {
        /// <summary>
        /// connected: this player's gamepad is connected. useKeyboard: the player aims with the
        /// mouse (player one, while no gamepad of theirs is connected).
        /// </summary>
        public bool connected;
        public bool useKeyboard;

        public ButtonState up;
        public ButtonState down;
        public ButtonState left;
        public ButtonState right;
        public ButtonState pause;
        public ButtonState jump;
        public ButtonState melee;
        public ButtonState fire;
        public ButtonState gun;
        public ButtonState laser;
        public ButtonState missile;

        /// <summary>
        /// The mouse in world coordinates (player one only).
        /// </summary>
        public Vector2 mousePosition;

        /// <summary>
        /// Stick axes from -1 to 1, up positive; thumbstickSens is the dead zone below which a
        /// stick counts as released.
        /// </summary>
        public float moveHorizontal;
        public float aimHorizontal;
        public float aimVertical;
        public float thumbstickSens;
    }

    /// <summary>
    /// Reads the devices once a frame into one InputState per player. Each gamepad is a player;
    /// player one also plays with keyboard and mouse:
    /// arrows or WASD move (up, down, left, right), Space or W jumps, Enter pauses and confirms,
    /// the left mouse button fires, the right one kicks, 1, 2 and 3 pick pistol, rocket launcher
    /// and laser, and the mouse aims.
    /// </summary>
    public class Input
    {
        public const int NUMBER_OF_PLAYERS = 4;
        private const float THUMBSTICK_SENSITIVITY = 0.5f;
        private const float TRIGGER_THRESHOLD = 0.5f;

        public InputState[] current;
        public InputState[] previous;

        /// <summary>
        /// Reads the devices once, so current and previous both hold this frame.
        /// </summary>
        public Input()
        {
            current = new InputState[NUMBER_OF_PLAYERS];
            previous = new InputState[NUMBER_OF_PLAYERS];
            update();
            current.CopyTo(previous, 0);
        }

        /// <summary>
        /// Moves current to previous, then reads the devices into current.
        /// </summary>
        public void update()
        {
            KeyboardState keyboard = Keyboard.GetState();
            MouseState mouse = Mouse.GetState();

            for (int i = 0; i < NUMBER_OF_PLAYERS; i++)
            {
                previous[i] = current[i];

                GamePadState pad = GamePad.GetState((PlayerIndex)i);
                InputState state = new InputState();
                state.connected = pad.IsConnected;
                state.thumbstickSens = THUMBSTICK_SENSITIVITY;

                Vector2 leftStick = pad.ThumbSticks.Left;
                state.moveHorizontal = leftStick.X;
                state.aimHorizontal = pad.ThumbSticks.Right.X;
                state.aimVertical = pad.ThumbSticks.Right.Y;

                bool up = pad.DPad.Up == ButtonState.Pressed || leftStick.Y > THUMBSTICK_SENSITIVITY;
                bool down = pad.DPad.Down == ButtonState.Pressed || leftStick.Y < -THUMBSTICK_SENSITIVITY;
                bool left = pad.DPad.Left == ButtonState.Pressed || leftStick.X < -THUMBSTICK_SENSITIVITY;
                bool right = pad.DPad.Right == ButtonState.Pressed || leftStick.X > THUMBSTICK_SENSITIVITY;
                bool pause = pad.Buttons.Start == ButtonState.Pressed;
                bool jump = pad.Buttons.A == ButtonState.Pressed || pad.Buttons.LeftStick == ButtonState.Pressed
                    || pad.Triggers.Left > TRIGGER_THRESHOLD;
                bool melee = pad.Buttons.LeftShoulder == ButtonState.Pressed || pad.Buttons.RightShoulder == ButtonState.Pressed;
                bool fire = pad.Triggers.Right > TRIGGER_THRESHOLD;
                bool gun = pad.Buttons.X == ButtonState.Pressed;
                bool laser = pad.Buttons.Y == ButtonState.Pressed;
                bool missile = pad.Buttons.B == ButtonState.Pressed;

                if (i == 0)
                {
                    state.useKeyboard = !pad.IsConnected;

                    // screen = (world + camera position) * zoom
                    state.mousePosition = new Vector2(mouse.X, mouse.Y) / Camera2D.getSingleton.Zoom - Camera2D.getSingleton.Position;

                    up |= keyboard.IsKeyDown(Keys.Up) || keyboard.IsKeyDown(Keys.W);
                    down |= keyboard.IsKeyDown(Keys.Down) || keyboard.IsKeyDown(Keys.S);
                    left |= keyboard.IsKeyDown(Keys.Left) || keyboard.IsKeyDown(Keys.A);
                    right |= keyboard.IsKeyDown(Keys.Right) || keyboard.IsKeyDown(Keys.D);
                    pause |= keyboard.IsKeyDown(Keys.Enter);
                    jump |= keyboard.IsKeyDown(Keys.Space) || keyboard.IsKeyDown(Keys.W);
                    melee |= mouse.RightButton == ButtonState.Pressed;
                    fire |= mouse.LeftButton == ButtonState.Pressed;
                    gun |= keyboard.IsKeyDown(Keys.D1);
                    missile |= keyboard.IsKeyDown(Keys.D2);
                    laser |= keyboard.IsKeyDown(Keys.D3);
                }

                state.up = button(up);
                state.down = button(down);
                state.left = button(left);
                state.right = button(right);
                state.pause = button(pause);
                state.jump = button(jump);
                state.melee = button(melee);
                state.fire = button(fire);
                state.gun = button(gun);
                state.laser = button(laser);
                state.missile = button(missile);

                current[i] = state;
            }
        }

        private static ButtonState button(bool pressed)
        {
            return pressed ? ButtonState.Pressed : ButtonState.Released;
        }
    }
}
