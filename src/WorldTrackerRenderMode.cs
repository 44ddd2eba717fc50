/// <summary>
/// How the tracked real-world mesh is drawn: as a wireframe in menus, as an occluder in a level.
/// </summary>
public enum WorldTrackerRenderMode {
    Wireframe,
    Occlusion,
}
