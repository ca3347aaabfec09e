/// <summary>
/// Menu screen told when one of its save slot cards is chosen.
/// </summary>
public interface ISaveSlotSelectHandler
{
    void OnSlotSelected(UISaveSlot slot);
}
