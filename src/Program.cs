// The start of the game: builds what Unity's scene held, then runs the player loop with the
// console (stubs) on standard input.
public static class Program
{
    public static void Main(string[] args)
    {
    }
}
