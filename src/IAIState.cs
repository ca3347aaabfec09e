/// <summary>
/// A state of the enemy state machine: started on entry, executed every tick, ended on exit.
/// </summary>
public interface IAIState
{
    void OnStart(AgentAIContext context);
    void OnEnd(AgentAIContext context);
    void OnReset(AgentAIContext context);
    void Execute(AgentAIContext context);
}
