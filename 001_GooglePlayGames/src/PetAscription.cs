/// <summary>
/// Implicit values: self is 0, arena is 1 and other is 2, so a default field reads self.
/// </summary>
public enum PetAscription
{
    self,
    arena,
    other
}
