/// <summary>
/// Implicit values: none is 0, reinforce is 1 and exceed is 2.
/// </summary>
public enum PetTrainAction
{
    none,
    reinforce,
    exceed
}
