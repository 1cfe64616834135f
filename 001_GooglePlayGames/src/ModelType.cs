public enum ModelType
{
    fly_big,
    fly
}
