/// <summary>
/// Portal kinds: two colored portals plus level start and level end.
/// </summary>
public enum PortalType { Blue, Yellow, StartLevel, EndLevel} 
