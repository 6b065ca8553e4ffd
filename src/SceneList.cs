/// <summary>
/// String constants for scene names, so callers reference these instead of repeating the literals.
/// </summary>
public static class SceneList
{
    public const string PreGame = "PreGame-2.0";
    public const string TutorialConfirmation = "TutorialConfirmation";
}
