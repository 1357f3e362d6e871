using UnityEngine;

public class Rubah : Hewan
{
    /// <summary>
    /// Only calls the base, so Rubah moves exactly like Hewan.
    /// </summary>
    public override void Movement() // Complies with LSP - the liskov's substitution principle
    {
        
        base.Movement();
    }

    
}
