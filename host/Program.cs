// The start: stands in for the Unity player that loads the game's scripts (filled in by the start issue).
public static class Program
{
    public static int Main(string[] args) => 0;
}
