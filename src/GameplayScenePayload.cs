/// <summary>
/// Scene payload with one flag that turns on the gameplay tutorial.
/// </summary>
public class GameplayScenePayload : ScenePayload
{
    public bool playTutorial;
}
