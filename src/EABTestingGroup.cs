public enum EABTestingGroup
{
    A,
    B,
}
