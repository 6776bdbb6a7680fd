/*
 * Top-level screen sequence of Menu, Game, Ending and back to Menu, driven by callbacks from the
 * Elf2D core. Each transition resets the screen being entered, and the Ending screen is drawn over
 * the final game frame. Run configures the window and callbacks. Only after Core.Initialise
 * succeeds does it load the font and screens, detach the console and enter the core loop.
 */
using Elf2D;
using Elf2D.Input;
using System.Runtime.InteropServices;
namespace TheStory {
    class MainGameLoop {
        private enum State { Menu, Game, Ending }
        private State state;

        private MainMenu menu;
        private Game game;
        private Font font;
        private TheEnd end;


        [DllImport("kernel32.dll")]
        public extern static bool FreeConsole();

        private void Update(float deltaTime) {
            // The same 1/60 s cap Game applies, here also covering menu and ending timing.
            if(deltaTime > 1f/60f) deltaTime = 1f/60f;

            switch(state) {
                case State.Menu:
                    menu.Update(deltaTime);
                    if(menu.HasEnded) {
                        state = State.Game;
                        game.Reset();
                    }
                    break;
                case State.Game:
                    game.Update(deltaTime);
                    if(game.HasEnded) {
                        state = State.Ending;
                        end.Reset();
                    }
                    break;
                case State.Ending:
                    end.Update(deltaTime);
                    if(end.HasEnded) {
                        state = State.Menu;
                        menu.Reset();
                    }
                    break;

            }
        }

        private void Render(float deltaTime) {

            Elf2D.Render.Video.Clear(0xffffffff);
            Elf2D.Render.Video.EnableBlending(true);

            switch(state) {
                case State.Menu:
                    menu.Render();
                    break;
                case State.Game:
                    game.Render();
                    break;
                case State.Ending:
                    // Game is drawn first so the ending overlays the last state of play.
                    game.Render();
                    end.Render();
                    break;
            }
        }

        private void Init() {
            font = new Font("Data/Fonts/Font.fnt", "Data/Fonts/Font.tga");
            menu = new MainMenu(font);
            game = new Game();
            game.Init();
            end = new TheEnd(font);
        }

        public void Run() {
            // Tries the library from the working directory and from two relative folders.
            Elf2D.Core.PreloadElf2DDll("Elf2D.dll");
            Elf2D.Core.PreloadElf2DDll(@"..\..\..\Dll\Elf2D.dll");
            Elf2D.Core.PreloadElf2DDll(@"..\..\..\..\..\Dll\Elf2D.dll");
            Core.ConfigSetWindowParams(Game.WindowWidth, Game.WindowHeight, true, "The Story");
            Core.ConfigSetUpdateCallback(Update);
            Core.ConfigSetRenderCallback(Render);
            Core.ConfigSetSystemLogMode(LogMode.File);
            if(Core.Initialise()) {
                Init();
                // FreeConsole detaches the process from its console window once start-up has
                // finished.
                FreeConsole();
                Core.Run();
                Core.Shutdown();
            }
        }
    }
}
