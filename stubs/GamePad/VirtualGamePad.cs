// Stand-in for the Xbox 360 controller: an SDL virtual game controller (pad One) pressed from the keyboard.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Motoblast.Stubs
{
    /// <summary>
    /// Attaches an SDL virtual game controller, so that MonoGame's GamePad sees pad One connected,
    /// and every frame sets its buttons, sticks and triggers from the keyboard.
    /// </summary>
    public unsafe class VirtualGamePad : GameComponent
    {
        [StructLayout(LayoutKind.Sequential)]
        struct VirtualJoystickDesc
        {
            public ushort version, type, naxes, nbuttons, nhats, vendor_id, product_id, padding;
            public uint button_mask, axis_mask;
            public IntPtr name, userdata, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLED, SendEffect;
        }

        // SDL's game controller button order: A, B, X, Y, Back, Guide, Start, sticks, shoulders, D-pad up, down, left, right.
        static readonly Keys[] buttonKeys = { Keys.Space, Keys.B, Keys.X, Keys.None, Keys.Escape, Keys.None, Keys.Tab,
            Keys.None, Keys.None, Keys.Q, Keys.E, Keys.T, Keys.G, Keys.F, Keys.H };

        /// <summary>Where the keys come from; a test may hand in its own keyboard state.</summary>
        public Func<KeyboardState> ReadKeyboard = Keyboard.GetState;

        readonly IntPtr joystick;
        readonly delegate* unmanaged<IntPtr, int, short, int> setAxis;
        readonly delegate* unmanaged<IntPtr, int, byte, int> setButton;
        readonly delegate* unmanaged<void> update;

        public VirtualGamePad(Game game)
            : base(game)
        {
            IntPtr sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
            var attach = (delegate* unmanaged<VirtualJoystickDesc*, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtualEx");
            var open = (delegate* unmanaged<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");
            setAxis = (delegate* unmanaged<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
            setButton = (delegate* unmanaged<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
            update = (delegate* unmanaged<void>)NativeLibrary.GetExport(sdl, "SDL_JoystickUpdate");

            VirtualJoystickDesc desc = new VirtualJoystickDesc
            {
                version = 1, type = 1, naxes = 6, nbuttons = 15, button_mask = 0x7fff, axis_mask = 0x3f,
                name = Marshal.StringToHGlobalAnsi("Motoblast keyboard pad"),
            };
            joystick = open(attach(&desc));
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keys = ReadKeyboard();
            for (int i = 0; i < buttonKeys.Length; i++)
                setButton(joystick, i, (byte)(buttonKeys[i] != Keys.None && keys.IsKeyDown(buttonKeys[i]) ? 1 : 0));
            setAxis(joystick, 0, Axis(keys, Keys.Left, Keys.Right));
            setAxis(joystick, 1, Axis(keys, Keys.Up, Keys.Down));
            setAxis(joystick, 2, Axis(keys, Keys.J, Keys.L));
            setAxis(joystick, 3, Axis(keys, Keys.I, Keys.K));
            setAxis(joystick, 4, Trigger(keys, Keys.Z));
            setAxis(joystick, 5, Trigger(keys, Keys.C));
            update(); // the pad reads the new values from the next frame on, also where no event loop runs
            base.Update(gameTime);
        }

        // SDL reads a trigger's whole axis range: released is the axis minimum.
        static short Trigger(KeyboardState keys, Keys key)
        {
            return keys.IsKeyDown(key) ? short.MaxValue : short.MinValue;
        }

        static short Axis(KeyboardState keys, Keys negative, Keys positive)
        {
            return (short)((keys.IsKeyDown(positive) ? short.MaxValue : 0) - (keys.IsKeyDown(negative) ? short.MaxValue : 0));
        }
    }
}
