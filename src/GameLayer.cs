/// <summary>
/// Represent the game layer (i.e. visible above/behind other layers, or affected by each other).
/// </summary>
public enum GameLayer {
	/// <summary>
	/// The UI visible above everything.
	/// </summary>
	UILayer = 0,
	/// <summary>
	/// The Board layer behind the UI but above the Background.
	/// </summary>
	BoardLayer
};
