/*
 * Holds and advances one round of play. Update clamps the frame time and applies the slow-motion
 * key. It then spawns bonuses, throws and moves messages, updates effects, tests message-player
 * collisions, moves the players and feeds their love to the indicator; the round ends when either
 * player's love reaches 0. Throws alternate between the two players, each aimed at the other.
 * Render draws effects, messages, players and the indicator in that order. Init must run before
 * Update or Reset, since both use the players it creates.
 */
using System;
using System.Collections.Generic;
using Elf2D.Maths;
using Elf2D.Render;
using Elf2D.Input;
using Elf2D;
using TheStory.Effects;
using System.Diagnostics;

namespace TheStory {
    class Game {
        public const int WindowWidth  = 800;
        public const int WindowHeight = 600;

        /// <summary>
        /// Base seconds between throws; UpdateMessages shortens it by 0.01 per second of game time,
        /// down to 0.1.
        /// </summary>
        public const float NextMessageTime = 1f;
        public const float NextMessageTimeIncreaseSpeed = 0.01f;
        public const float NextBonusTime = 10f;
        private Random random = new Random();
        private List<Effect> effects = new List<Effect>();

        private List<Message> messages = new List<Message>(32);
        private LoveIndicator loveIndicator;

        private Player malePlayer;
        private Player femalePlayer;

        private PlayerGender nextThrower = PlayerGender.Female;
        private float nextMessageTimer = 0f;

        /// <summary>
        /// The first bonus comes after 2 seconds and later ones every 10.
        /// </summary>
        private float bonusTimer = NextBonusTime / 5f;

        private float gameTime;

        private bool matrixEffectOn;

        private Font font;

        #region Public
        internal LoveIndicator LoveIndicator {
            get {
                return loveIndicator;
            }
        }

        internal bool HasEnded { get; private set; }

        #endregion

        internal void AddEffect(Explosion explosion) {
            effects.Add(explosion);
        }

        internal void Update(float deltaTime) {
            // Caps a step at 1/60 s so a long frame can't move things far in one jump.
            if(deltaTime > 1f/60f) deltaTime = 1f/60f;

            this.gameTime += deltaTime;

            if(Keyboard.IsKeyDown(Key.SPACE)) {
                matrixEffectOn = true;
            } else {
                matrixEffectOn = false;
            }

            // While space is held, time runs at 30 percent and both players lose love. At a 1/60 s
            // frame the scaled step is 0.005, costing 0.05 love per frame, about 3 per second.
            if(matrixEffectOn) {
                deltaTime *= 0.3f;
                malePlayer.ChangeLove(-deltaTime*10f);
                femalePlayer.ChangeLove(-deltaTime*10f);
            }

            GameTime time = new GameTime(deltaTime, gameTime);

            UpdateBonus(time);
            UpdateMessages(time);
            UpdateEffects(time);

            // Collisions are tested after messages move but before players do, so hits use this
            // frame's message positions and last frame's player positions.
            CheckCollisions();

            malePlayer.Update(time);
            femalePlayer.Update(time);

            loveIndicator.SetFemale(femalePlayer.Love);
            loveIndicator.SetMale(malePlayer.Love);
            loveIndicator.Update(time);

            if(femalePlayer.Love <= 0f || malePlayer.Love <= 0f) {
                HasEnded = true;
            }

            if(Keyboard.IsKeyPressed(Key.ESCAPE)) {
                Process.GetCurrentProcess().CloseMainWindow();
            }
        }

        private void UpdateEffects(GameTime time) {

            foreach(Effect e in effects) {
                e.Update(time);
            }

            // Removing an item inside foreach would invalidate the enumerator, so each pass
            // removes one dead item and the scan restarts until a pass finds none.
            bool removed;
            do {
                removed = false;
                foreach(Effect e in effects) {
                    if(e.IsDead) {
                        effects.Remove(e);
                        removed = true;
                        break;
                    }
                }
            } while(removed);
        }

        private void UpdateBonus(GameTime time) {
            bonusTimer -= time.DeltaTime;
            if(bonusTimer < 0f) {
                bonusTimer = NextBonusTime;
                SpawnNewBonus();
            }
        }
        /// <summary>
        /// The bonus goes to whoever nextThrower names. It is spawned at that player's own position
        /// with zero direction and speed, so Message places it on that player's column.
        /// </summary>
        private void SpawnNewBonus() {
            Player player;
            PlayerGender gender;
            switch(nextThrower) {
                case PlayerGender.Female: {
                    player = femalePlayer;
                    gender = PlayerGender.Female;
                    break;
                }
                case PlayerGender.Male: {
                    player = malePlayer;
                    gender = PlayerGender.Male;
                    break;
                }
                default: throw new Exception();
            }
            Message newMessage = new Message(gender, GenerateBonusType(), player.Position, 0f, 0f);
            messages.Add(newMessage);
        }

        private void UpdateMessages(GameTime time) {
            nextMessageTimer -= time.DeltaTime;
            if(nextMessageTimer < 0f) {
                // e.g. at 50 s the next gap is 1 - 0.5 = 0.5 s; from 90 s on it stays at the 0.1
                // floor.
                nextMessageTimer = NextMessageTime - time.TotalGameTime * NextMessageTimeIncreaseSpeed;
                if(nextMessageTimer < 0.1f) nextMessageTimer = 0.1f;
                ThrowNextMessage();
            }

            foreach(Message m in messages) {
                m.Update(time);
            }

            bool removed;
            do {
                removed = false;
                foreach(Message m in messages) {
                    if(m.IsDead) {
                        messages.Remove(m);
                        removed = true;
                        break;
                    }
                }
            } while(removed);
        }

        private void CheckCollisions() {
            foreach(Message message in messages) {
                Collide(malePlayer, message);
                Collide(femalePlayer, message);
            }
        }
        private void Collide(Player player, Message message) {
            // Only the intended catcher can collect a message.
            if(player.Gender != message.Catcher) return;

            float distance = Vector.Distance(player.Position, message.Position);
            // The radii sum to 40 + 25 = 65, so a hit needs the centres closer than 55.
            if(distance + 10f < Player.PlayerRadius + Message.MessageRadius) {
                player.OnCollision(this, message);
                message.OnCollision(player);
            }
        }

        private void ThrowNextMessage() {
            Player player = null;
            PlayerGender gender;
            // The thrower's partner becomes both the catcher and the next thrower, so throws
            // alternate sides, starting with the female player.
            switch(nextThrower) {
                case PlayerGender.Female: {
                    player = femalePlayer;
                    gender = PlayerGender.Male;
                    break;
                }
                case PlayerGender.Male: {
                    player = malePlayer;
                    gender = PlayerGender.Female;
                    break;
                }
                default: throw new Exception();
            }
            nextThrower = gender;
            Message newMessage = new Message(gender, GenerateMessageType(), player.Position, player.GetThrowDirection(), 100f);
            messages.Add(newMessage);
        }

        private MessageType GenerateMessageType() {
            // Random.Next excludes its bound, so the + 1 makes _LastFlyingMessage itself
            // reachable; values start at 0.
            return (MessageType)random.Next((int)MessageType._LastFlyingMessage + 1);
        }

        private MessageType GenerateBonusType() {
            // Any value from _FirstBonus through _LastBonus inclusive.
            return (MessageType)random.Next((int)MessageType._FirstBonus, (int)MessageType._LastBonus + 1);
        }

        internal void Render() {

            Elf2D.Render.Video.Clear(0xffffffff);
            Elf2D.Render.Video.EnableBlending(true);

            foreach(Effect e in effects) {
                e.Render();
            }

            foreach(Message m in messages) {
                m.Render();
            }

            malePlayer.Render();
            femalePlayer.Render();

            loveIndicator.Render();
        }

        internal void Init() {
            malePlayer = new Player(PlayerGender.Male);
            femalePlayer = new Player(PlayerGender.Female);
            loveIndicator = new LoveIndicator();
        }

        /// <summary>
        /// Restores round state for a new round. The indicator is not reset here; its targets are
        /// set from the players on the next Update.
        /// </summary>
        internal void Reset() {
            femalePlayer.Reset();
            malePlayer.Reset();
            effects.Clear();
            messages.Clear();
            nextMessageTimer = 0f;
            nextThrower = PlayerGender.Female;
            gameTime = 0f;
            matrixEffectOn = false;
            bonusTimer = NextBonusTime / 5f;
            HasEnded = false;
        }
    }
}
