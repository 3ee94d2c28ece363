using UnityEngine.InputSystem;

/// <summary>
/// The input actions of the game's input asset, in the shape of the class Unity generates from it.
/// Movement and Attack carry a Vector2; the rest are buttons.
/// </summary>
public class PlayerInput
{
    public PlayerActions Player { get; } = new PlayerActions();

    public void Enable()
    {
        Player.Enable();
    }

    public void Disable()
    {
        Player.Disable();
    }

    public class PlayerActions
    {
        public InputAction Movement { get; } = new InputAction("Movement");
        public InputAction Attack { get; } = new InputAction("Attack");
        public InputAction Dash { get; } = new InputAction("Dash");
        public InputAction SpectralAbility { get; } = new InputAction("SpectralAbility");
        public InputAction SpectralZenith { get; } = new InputAction("SpectralZenith");
        public InputAction Reroll { get; } = new InputAction("Reroll");
        public InputAction Pause { get; } = new InputAction("Pause");
        public InputAction NextLoop { get; } = new InputAction("NextLoop");

        public void Enable()
        {
            foreach (InputAction action in All())
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in All())
            {
                action.Disable();
            }
        }

        private InputAction[] All()
        {
            return new[] { Movement, Attack, Dash, SpectralAbility, SpectralZenith, Reroll, Pause, NextLoop };
        }
    }
}
