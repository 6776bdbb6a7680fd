/*
 * Entry point that prints the working directory, then hands control to MainGameLoop.Run.
 */
using System;
namespace TheStory {
    class Program {
        static void Main(String[] args) {
            Console.WriteLine("Working dir: " + Environment.CurrentDirectory);
            MainGameLoop mainGameLoop = new MainGameLoop();
            mainGameLoop.Run();
        }
    }
}
