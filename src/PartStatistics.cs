/// <summary>
/// Display statistics of a build part, filled in the editor.
/// </summary>
[System.Serializable]
public class PartStatistics
{
}
