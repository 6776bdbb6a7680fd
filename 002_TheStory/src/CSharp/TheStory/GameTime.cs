namespace TheStory {
    class GameTime {
        // Seconds of game time since the last update, and since the game began.
        internal float DeltaTime { get; private set; }
        internal float TotalGameTime { get; private set; }

        internal GameTime(float deltaTime, float totalGameTime) {
            DeltaTime = deltaTime;
            TotalGameTime = totalGameTime;
        }
    }
}
