/*
 * Plays a timed closing screen. Update adds each frame's time to endTime. Render reads endTime to
 * fade a white overlay over the whole window during 0–2, fade in black "THE END" during 2–4, and
 * set HasEnded within the 8–100 window. Reset rewinds both fields so the screen can play again.
 */
using TheStory.Effects;
using Elf2D.Render;
using Elf2D.Maths;


namespace TheStory
{
    class TheEnd
    {
        internal bool HasEnded;

        private float endTime;

        private Font font;

        internal void Update(float deltaTime)
        {
            endTime += deltaTime;
        }

        internal void Render()
        {
            float a;

            MathUtils.IsBetweanAndMap(endTime, 0, 2, out a);
            Texture.Unbind();
            Quads.Begin();
            Quads.SetColour(new Color(1, 1, 1, a).ARGB);
            Quads.SetTextureRectangle(0, 0, 1, 1);
            Quads.DrawRectangle(0, 0, Game.WindowWidth, Game.WindowHeight);
            Quads.End();

            if (MathUtils.IsBetweanAndMap(endTime, 2, 4, out a))
            {
                font.Render(330, 250, new Color(0, 0, 0, a), 30, "THE END");
            }
            // Once the 2–4 fade window has passed, the text is drawn at full opacity so it stays
            // on screen.
            if (endTime > 4)
                font.Render(330, 250, new Color(0, 0, 0, 1), 30, "THE END");

            // Only the window check matters here, and the mapped value is ignored.
            if (MathUtils.IsBetweanAndMap(endTime, 8, 100, out a))
            {
                HasEnded = true;
            }


        }

        internal TheEnd(Font font)
        {
            this.font = font;
        }

        internal void Reset()
        {
            endTime = 0;
            HasEnded = false;
        }


    }
}
