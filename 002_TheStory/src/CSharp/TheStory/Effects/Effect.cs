/*
 * Base for visual effects, updated and rendered each frame until Kill sets IsDead.
 */
using Elf2D;

namespace TheStory.Effects {
    abstract class Effect {
        internal bool IsDead { get; private set; }
        protected void Kill() {
            IsDead = true;
        }
        internal abstract void Update(GameTime time);
        internal abstract void Render();
    }
}
