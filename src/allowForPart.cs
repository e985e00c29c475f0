/// <summary>
/// Which kinds of ship may carry a build part; AirshipGenerator's verification checks it.
/// </summary>
[System.Serializable]
public class allowForPart
{
    public bool airship = true;
    public bool landship = true;
    public bool waterCraft = true;
}
