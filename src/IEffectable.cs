/// <summary>
/// Anything that status effects can be applied to.
/// </summary>
public interface IEffectable
{
    void ApplyEffect(StatusEffect effect);
}
