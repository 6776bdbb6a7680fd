/*
 * A flying or stationary pickup aimed at one player, the Catcher. The constructor picks its
 * texture by type, places it, sets its velocity and plays a sound. Update moves it and marks it
 * dead when it leaves the window horizontally; Game also marks it dead on collision. Render fades
 * it in over its appear time and pops its size in during the first half-second.
 */
using System;
using Elf2D.Render;
using Elf2D.Maths;
using Elf2D.Audio;
namespace TheStory {
    class Message {
        private Texture texture;

        internal MessageType MessageType { get; private set; }
        internal PlayerGender Catcher { get; private set; }
        private Vector position;
        private Vector velocity;

        internal const float MessageSize = 50f;
        internal const float MessageRadius = MessageSize / 2f;

        internal const float AppearTime = 5f;
        internal const float AppearTimeDelay = 3f;

        private float appearTimer = Message.AppearTime;
        private float lifeTime = 0f;

        private Sound appearSound;

        internal Vector Position {
            get { return position; }
            set { position = value; }
        }

        internal bool IsDead { get; private set; }

        /// <summary>
        /// Indexed by (int)MessageType, so the entries must follow the enum's order.
        /// </summary>
        private static String[] TextureName = new String[] { @"Data\Textures\MessageHeart.tga", @"Data\Message2.tga", 
                                                             @"Data\Textures\MessagePresent.tga", @"Data\MessageBad1.tga", 
                                                             @"Data\MessageBad2.tga", @"Data\MessageBad3.tga",
                                                             @"Data\BonusPhone.tga", @"Data\BonusTv.tga", @"Data\BonusBroom.tga"};
        internal void OnCollision(Player player) {
            IsDead = true;
        }

        internal void Update(GameTime time) {
            lifeTime += time.DeltaTime;

            appearTimer -= time.DeltaTime;
            if(appearTimer < 0f) appearTimer = 0f;
            position += velocity * time.DeltaTime;

            if(position.x < 0f) {
                IsDead = true;
            } else if(position.x > Game.WindowWidth) {
                IsDead = true;
            }
        }

        internal void Render() {
            texture.Bind();

            float alpha;
            if(appearTimer < AppearTimeDelay) {
                // appearTimer counts down from 5. Once it is below 3 the formula gives 1 - t/2: t
                // = 1 gives 0.5 and t = 0 gives 1. The clamp holds anything lower at 0.15.
                alpha = 1f - appearTimer / (AppearTimeDelay - 1);
            } else {
                alpha = 0.15f;
            }
            alpha = MathUtils.Clamp(alpha, 0.15f, 1f);

            float size = Message.MessageSize;
            // Size grows from 0 to 50 over the first 0.3 s, then wobbles by up to 3 pixels through
            // two sine cycles that die out by 0.5 s.
            if(lifeTime > 0f && lifeTime < 0.3f) {
                float s = lifeTime / 0.3f;
                size = Message.MessageSize * s;
            } else if(lifeTime > 0.3f && lifeTime < 0.5f) {
                float s = (lifeTime - 0.3f) / (0.5f - 0.3f);
                size = Message.MessageSize + 3f * (float)Math.Sin(s * Math.PI * 4) * (1f - s);
            }

            if(this.MessageType == MessageType.Phone || this.MessageType == MessageType.Broom || this.MessageType == MessageType.Tv) alpha = 1f;

            Quads.Begin();
            Quads.SetColour(0x00FFFFFF | ((uint)(alpha*255f) << 24));
            Quads.SetTextureRectangle(0f, 0f, 1f, 1f);
            Quads.DrawRectangleCentered(position.x, position.y, size, size);
            Quads.End();
        }

        internal Message(PlayerGender catcherGender, MessageType messageType, Vector position, float throwDirection, float throwSpeed) {
            this.appearTimer = Message.AppearTime;
            Catcher = catcherGender;
            this.MessageType = messageType;
            int i = (int)messageType;
            this.texture = Texture.Load(TextureName[i], TextureName[i]);

            bool normalBonus = messageType == MessageType.Phone || messageType == MessageType.Tv || messageType == MessageType.Broom;
            
            // Bonuses stay at the catcher's x and get a random y within the player range at least
            // 200 pixels away, retrying until one fits.
            if(normalBonus) {
                this.position = position;
                Random r = new Random();
                do {
                    this.position.y = ((float)r.NextDouble() * (Player.PlayerBorderUpper - Player.PlayerBorderLower) + Player.PlayerBorderLower);
                } while(Vector.SquareDistance(this.position, position) < 200f*200f);
            } else {
                // Thrown messages start 30 pixels ahead of the thrower and head for a random
                // height 1000 pixels across, moving at throwSpeed.
                this.position = position + Vector.XAxis * throwDirection * 30f;
            }

            this.velocity = new Vector(throwDirection, 0f);
            if(!normalBonus) {
                Vector targetPosition = new Vector(position.x + throwDirection * 1000f, (float)new Random().NextDouble() * (Player.PlayerBorderUpper - Player.PlayerBorderLower) + Player.PlayerBorderLower);
                this.velocity = targetPosition - position;
            }
            this.velocity.Normalize();
            this.velocity.Length *= throwSpeed;

            appearSound = Sound.Load("Message", @"Data\Sounds\Message.wav");
            appearSound.Play(0.9f);
        }
    }
}
