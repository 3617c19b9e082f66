using System;

/// <summary>
/// In the global namespace: EntityPickable uses it without "using Interface", the other users with it.
/// </summary>
public interface IDamageable
{
    event Action OnDeathEvent;

    void TakeDamage(int value);

    bool RestoreHealth(int value);
}
