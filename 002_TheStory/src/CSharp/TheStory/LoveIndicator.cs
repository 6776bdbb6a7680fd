/*
 * Draws a heart at the bottom centre, with the male love bar extending right and the female bar
 * extending left. Each bar is 0 to 256 pixels long for love 0 to 100. Game passes the players'
 * love as targets through SetMale and SetFemale, which clamp negatives to 0. Update then moves the
 * MaleLove and FemaleLove properties toward those targets with MathUtils.ChangeTowards.
 */
using Elf2D.Maths;
using Elf2D.Render;
namespace TheStory {
    class LoveIndicator {
        const float HeartSize       = 40f;
        const float IndicatorWidth  = 256f;

        internal float MaleLove { get; private set; }
        internal float FemaleLove { get; private set; }

        private float changeMaleTo      = 100f;
        private float changeFemaleTo    = 100f;

        private Texture heartTexture;
        private Texture maleTexture;
        private Texture femaleTexture;

        internal void SetMale(float to) {
            changeMaleTo = to;
            if(changeMaleTo < 0f) changeMaleTo = 0f;
        }
        internal void SetFemale(float to) {
            changeFemaleTo = to;
            if(changeFemaleTo < 0f) changeFemaleTo = 0f;
        }

        internal void Update(GameTime time) {
            MaleLove = MathUtils.ChangeTowards(MaleLove, changeMaleTo, time.DeltaTime);
            FemaleLove = MathUtils.ChangeTowards(FemaleLove, changeFemaleTo, time.DeltaTime);
        }

        internal void Render() {
            // Bars are sized from the targets; love 50 gives 0.5.
            float maleCoord = changeMaleTo / 100f;
            float femaleCoord = changeFemaleTo / 100f;

            heartTexture.Bind();
            Quads.Begin();
            Quads.SetColour(0xffffffff);
            Quads.SetTextureRectangle(0f, 0f, 1f, 1f);
            Quads.DrawRectangleCentered(400f, 565f, HeartSize, HeartSize);
            Quads.End();

            maleTexture.Bind();
            Quads.Begin();
            Quads.SetColour(0xffffffff);
            Quads.SetTextureRectangle(0f, 0f, maleCoord, 1f);
            // The male bar starts 10 pixels right of the heart, at x 430, and shows the left part
            // of its texture.
            Quads.DrawRectangle(400f + HeartSize/2f + 10f, 565f - 13f, IndicatorWidth * maleCoord, 26f);
            Quads.End();

            femaleTexture.Bind();
            Quads.Begin();
            Quads.SetColour(0xffffffff);
            // The female bar ends 10 pixels left of the heart, at x 370, and shows the right end
            // of its texture; at 0.5 it covers u 0.5 to 1 and is drawn from x 242 to 370.
            Quads.SetTextureRectangle(1f-femaleCoord, 0f, femaleCoord, 1f);
            Quads.DrawRectangle(400f - HeartSize/2f - 10f - IndicatorWidth * femaleCoord, 565f - 13f, IndicatorWidth * femaleCoord, 26f);
            Quads.End();

        }

        internal LoveIndicator() {
            heartTexture = Texture.Load("IndicatorHeart", @"Data\IndicatorHeart.tga");
            maleTexture = Texture.Load("IndicatorMale", @"Data\IndicatorMale.tga");
            femaleTexture = Texture.Load("IndicatorFemale", @"Data\IndicatorFemale.tga");
        }
    }
}
