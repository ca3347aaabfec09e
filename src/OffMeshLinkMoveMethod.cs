/// <summary>
/// How AgentLinkMover carries an agent across an off-mesh link.
/// </summary>
public enum OffMeshLinkMoveMethod
{
    Teleport,
    NormalSpeed,
    Parabola,
    Curve
}
