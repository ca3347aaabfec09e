/// <summary>
/// Agent ticked by the AI director on a schedule instead of every frame.
/// </summary>
public interface AILoadBalanced
{
    float nextUpdate { get; set; }
    float lastUpdate { get; set; }
    bool canSchedule { get; }
    void Tick(float deltaTime);
}
