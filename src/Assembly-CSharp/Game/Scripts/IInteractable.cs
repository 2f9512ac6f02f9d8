/// <summary>
/// Lets an object offer one parameterless Interact action for callers to trigger.
/// </summary>
public interface IInteractable
{
    void Interact();
}
