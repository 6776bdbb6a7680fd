/*
 * One of the two characters, fixed to its side of the window and moving vertically toward the
 * mouse. Update decays velocity, accelerates toward the cursor's height, clamps speed and bounces
 * off the top and bottom limits. OnCollision is called by Game when this player catches a message.
 * It changes love, plays a sound, adds an explosion to the game and starts a short size wobble
 * that Render shows. Love stays within 0 to 100, and Game ends the round when it reaches 0.
 */
using System;
using Elf2D.Maths;
using Elf2D.Render;
using TheStory.Effects;
using Elf2D.Audio;
namespace TheStory {
    class Player {
        internal const float PlayerSize = 80;
        internal const float PlayerRadius = PlayerSize / 2f;
        internal const float MaxSpeed = 600f;
        internal const float Acceleration = 800f;
        internal const float Deacceleration = 500f;
        /// <summary>
        /// 40 + 10 = 50, so the female player sits at x 50 and the male at x 750.
        /// </summary>
        internal const float PlayerDistanceFromSide = PlayerSize / 2f + 10f;
        internal const float PlayerBorderLower = 30f;
        internal const float PlayerBorderUpper = 520f;

        internal const float TakenEffectTime = 0.5f;


        PlayerGender gender;
        private float love = 100f;

        private Texture texture;
        private Vector position;
        private Vector velocity;

        private float takenTimer;

        private Sound takeSoundGood;
        private Sound takeSoundBad;

        internal float Love {
            get { return love; }
        }

        internal PlayerGender Gender {
            get { return gender; }
        }

        internal Vector Position {
            get { return position; }
            set { position = value; }
        }

        internal void Update(GameTime time) {
            if(takenTimer > 0f) {
                takenTimer -= time.DeltaTime;
                if(takenTimer < 0f) takenTimer = 0f;
            }

            // A drag of 500 per second pulls velocity toward zero before the mouse pull is added.
            velocity = MathUtils.ChangeTowards(velocity, Vector.Zero, Deacceleration * time.DeltaTime);

            int mX = 0, mY = 0;
            Elf2D.Input.Mouse.GetPos(ref mX, ref mY);

            // Acceleration shrinks as the mouse moves away horizontally, by a factor of 2 * (1 - d
            // / 800) with d clamped to 0..800. e.g. the female player at x 50 with the mouse at x
            // 450 gives a factor of 1, and a mouse directly in line gives 2.
            float deacc = Math.Abs(mX - position.x);
            deacc = MathUtils.Clamp(deacc, 0f, Acceleration);
            deacc = 1f - deacc / Acceleration;
            deacc *= 2;

            if(mY < position.y) {
                velocity.y -= Acceleration * time.DeltaTime * deacc;
            } else if(mY > position.y) {
                velocity.y += Acceleration * time.DeltaTime * deacc;
            } else {
                velocity = MathUtils.ChangeTowards(velocity, Vector.Zero, Deacceleration * time.DeltaTime);
            }
            velocity.y = MathUtils.Clamp(velocity.y, -MaxSpeed, MaxSpeed);

            position += velocity * time.DeltaTime;

            if(position.y < PlayerBorderLower) {
                position.y = PlayerBorderLower;
                // Hitting a limit reverses velocity at 30 percent, giving a small bounce.
                velocity = -velocity * 0.3f;
            } else if(position.y > PlayerBorderUpper) {
                position.y = PlayerBorderUpper;
                velocity = -velocity * 0.3f;
            }
        }

        internal void Render() {
            float playerSize = PlayerSize;

            if(takenTimer > 0f) {
                float effectProgress = 1f - takenTimer / TakenEffectTime;
                // Three sine cycles over the 0.5 s wobble, up to 6 pixels and shrinking to
                // nothing.
                playerSize += (float)Math.Sin(effectProgress * Math.PI * 2 * 3) * (1f - effectProgress) * 6;
            }

            texture.Bind();
            Quads.Begin();
            Quads.SetColour(0xffffffff);
            Quads.SetTextureRectangle(0f, 0f, 1f, 1f);
            Quads.DrawRectangleCentered(position.x, position.y, playerSize, playerSize);
            Quads.End();
        }

        internal Player(PlayerGender gender) {
            this.gender = gender;
            this.position.y = Game.WindowHeight/2;

            switch(gender) {
                case PlayerGender.Male:
                    texture = Texture.Load("male", @"Data\Male.tga");
                    position.x = Game.WindowWidth - PlayerDistanceFromSide;
                    break;
                case PlayerGender.Female:
                    texture = Texture.Load("female", @"Data\Female.tga");
                    position.x = PlayerDistanceFromSide;
                    break;
            }

            takeSoundGood = Sound.Load("TakeGood", @"Data\Sounds\TakeGood.wav");
            takeSoundBad = Sound.Load("TakeBad", @"Data\Sounds\TakeBad.wav");
        }

        internal void Reset() {
            position.y = 400f;
            velocity.Set(0, 0);
            this.love = 100f;
            takenTimer = 0f;
        }

        /// <summary>
        /// The female player is on the left and throws right; the male throws left.
        /// </summary>
        internal float GetThrowDirection() {
            switch(gender) {
                case PlayerGender.Female: return 1f;
                case PlayerGender.Male: return -1f;
                default: throw new Exception("Err..");
            }
        }

        internal void OnCollision(Game game, Message message) {
            bool isGood = false;
            switch(message.MessageType) {
                // Bad messages cost 40 and good ones and bonuses add 5; an unlisted type throws.
                case MessageType.BadHeart: love -= 40f; break;
                case MessageType.BadTalk: love -= 40f; break;
                case MessageType.VeryBadMessage: love -= 40f; break;

                case MessageType.Heart: love += 5f; isGood = true; break;
                case MessageType.Present: love += 5f; isGood = true; break;
                case MessageType.SweetTalk: love += 5f; isGood = true; break;
                case MessageType.Phone: love += 5f; isGood = true; break;
                case MessageType.Tv: love += 5f; isGood = true; break;
                case MessageType.Broom: love += 5f; isGood = true; break;
                default: throw new Exception();
            }
            love = MathUtils.Clamp(love, 0f, 100f);

            Texture effectTexture;
            if(isGood) {
                effectTexture = Texture.Load(@"EffectHeart", @"Data\EffectHeart.tga");
                takeSoundGood.Play(0.9f);
            } else {
                effectTexture = Texture.Load(@"EffectBroken", @"Data\EffectBroken.tga");
                takeSoundBad.Play(0.9f);
            }
            // A burst of 50 particles at the caught message's position, using the heart texture
            // for good and the broken one for bad.
            game.AddEffect(new Explosion(effectTexture, message.Position, 50));

            takenTimer = TakenEffectTime;
        }

        internal void ChangeLove(float by) {
            love += by;
            love = MathUtils.Clamp(love, 0f, 100f);
        }
    }
}
