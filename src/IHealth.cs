using Unity.Netcode;

/// <summary>
/// Something that has health and can be damaged: players and enemies.
/// </summary>
public interface IHealth
{
    NetworkVariable<float> health { get; set; }

    void TakeDamage(float damage, ulong originID, bool isPvp = false);
}
