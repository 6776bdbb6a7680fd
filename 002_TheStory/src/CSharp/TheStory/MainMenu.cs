/*
 * Title screen in two stages: a timed intro, then a menu that waits for a click on PLAY. introTime
 * drives the intro animation and switches to the menu at 10.5 seconds. allTime is a static shared
 * by every instance and drives the pulsing of PLAY. The Color struct packs channels into one ARGB
 * value for Font and the video clear.
 */
using System;
using Elf2D;
using Elf2D.Render;
using Elf2D.Maths;
using Elf2D.Input;
namespace TheStory {
    class MainMenu {
        private enum State { Intro, Menu }
        private State state = State.Intro;

        private float introTime = 0f;
        private Font font;

        private static float allTime = 0f;

        internal bool HasEnded { get; private set; }

        internal void Update(float deltaTime) {
            allTime += deltaTime;
            switch(state) {
                case State.Intro:
                    UpdateIntro(deltaTime);
                    break;
                case State.Menu:
                    UpdateMenu(deltaTime);
                    break;
            }

        }

        internal void Render() {
            switch(state) {
                case State.Intro:
                    RenderIntro();
                    break;
                case State.Menu:
                    RenderMenu();
                    break;
            }
        }

        private void UpdateMenu(float deltaTime) {
            if(Mouse.IsButtonDown(MouseKey.LEFT)) {
                int mX = 0, mY = 0;
                Mouse.GetPos(ref mX, ref mY);
                // Hit box around the PLAY label drawn at x 700, y 530: x 650 to 750, y 510 to 550.
                if( mX > 650 && mX < 750 && mY > 510 && mY < 550 ) HasEnded = true;
            }
        }

        private void RenderMenu() {
            float c = (float)Math.Sin(allTime * 10f);
            // Alpha swings between 0.6 and 1.0 following sin(allTime * 10).
            Color color = new Color(0f, 0f, 0f, 0.8f + c * 0.2f);
            font.Render(Game.WindowWidth - 100f, 530f, color, 20f, "PLAY");
        }

        private void UpdateIntro(float deltaTime) {
            const float TimeMax = 50f;

            // Once 50 is reached the timer stops, which keeps introTime bounded.
            if(introTime < TimeMax) {
                introTime += deltaTime;
            }
        }

        private void RenderIntro() {
            float f;
            // Timeline: the screen is black until 1 s, and the background fades from black to
            // white over 1 to 4 s. STORY grows from size 70 to 80 over 1 to 10 s and fades out
            // over 8 to 10 s. PLAY slides in from 200 pixels to the right over 10 to 10.5 s.
            if(MathUtils.IsBetweanAndMap(introTime, 0f, 1f, out f)) {
                Elf2D.Render.Video.Clear(0xff000000);
            }
            if(MathUtils.IsBetweanAndMap(introTime, 1f, 4f, out f)) {
                Elf2D.Render.Video.Clear(new Color(f,f,f,0f).ARGB);
            }

            if(introTime < 10f) {
                float s;
                if(!MathUtils.IsBetweanAndMap(introTime, 1f, 10f, out s)) s = 1f;
                float a;
                if(MathUtils.IsBetweanAndMap(introTime, 8f, 10f, out a)) {
                    a = 1f - a;
                } else {
                    a = 1f;
                }

                font.Render(400f, 400f, new Color(0f, 0f, 0f, a), 70f + s*10f, "STORY");

            }

            float r;
            if(MathUtils.IsBetweanAndMap(introTime, 10f, 10+0.5f, out r)) {
                r = 1f - r;
                font.Render(Game.WindowWidth - 100f + r*200f, 530f, Color.Black, 20f, "PLAY");
            }

            if(introTime >= 10.5f) {
                state = State.Menu;
            }
        }

        internal MainMenu(Font font) {
            this.font = font;
        }

        internal void Reset() {
            state = State.Intro;
            allTime = 0f;
            introTime = 0f;
            HasEnded = false;
        }
    }

    public struct Color {
        private uint color;
        public uint ARGB { get { return color; } }

        public Color(byte red, byte green, byte blue, byte alpha) {
            // Alpha is in bits 24 to 31, red in 16 to 23, green in 8 to 15 and blue in 0 to 7.
            color = ((uint)red << 16) + ((uint)green << 8) + (uint)blue + ((uint)alpha << 24);
        }
        public Color(float red, float green, float blue, float alpha) {
            // Channels are expected in 0 to 1; e.g. alpha 0.5 becomes 127 because the cast
            // truncates.
            color = ((uint)(red * 255) << 16) + ((uint)(green * 255) << 8) + ((uint)(blue * 255)) + ((uint)(alpha * 255) << 24);
        }

        public static Color Red { get { return new Color((byte)255,(byte)0,(byte)0,(byte)255); } }
        public static Color Black { get { return new Color((byte)0,(byte)0,(byte)0,(byte)255); } }
        public static Color White { get { return new Color((byte)255,(byte)255,(byte)255,(byte)255); } }

    }
}
