/// <summary>
/// Anything the player can use with E while aiming at it.
/// </summary>
public interface IInteractable
{
    void Interact();
}
