/// <summary>
/// Something a player can use by looking at it and pressing Interact, such as a door.
/// </summary>
public interface IInteractable
{
    void OnInteract();
}
