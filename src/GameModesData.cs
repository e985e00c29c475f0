// The match modes, as GMData.GameMode holds them.
public class GameModesData
{
    public static class GameModes
    {
        public const int sand = 0, expedition = 1, battlefield = 2;
    }
}
