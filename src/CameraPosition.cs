/// <summary>
/// The three horizontal camera placements: centered, left or right.
/// </summary>
public enum CameraPosition { Centered, Left, Right } 
