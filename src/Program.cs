/// <summary>
/// Starts the program by running a Level_1.Game1 instance, disposing it once Run returns.
/// </summary>
internal class Program {
    private static void Main(string[] args) {
        using (var game = new Level_1.Game1())
            game.Run();
    }
}
