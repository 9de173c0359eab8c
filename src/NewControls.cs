using UnityEngine.InputSystem;

// The class that Unity generates from the NewControls input actions asset: its action map Main.
public class NewControls
{
    public InputActionMap Main { get; } = new InputActionMap("Main", "Move", "Forward", "TurnRight", "TurnLeft", "Boost", "Shoot");
}
