/// <summary>
/// Two test groups, A and B; First, Second and Variation_0 are aliases of them.
/// </summary>
public enum EABTestingGroup
{
    A,
    B,
    First = A,
    Second = B,
    Variation_0 = A,
}
