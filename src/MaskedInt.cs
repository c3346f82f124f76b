/// <summary>
/// Stores an int split across two uint fields under a per-instance mask, filling the unused bits
/// from a static generator shared by all instances; Get recombines the value, and Inc and Dec go
/// through Get and Set.
/// </summary>
public class MaskedInt 
{
	protected uint m_nMask;
	protected uint m_nInt1;
	protected uint m_nInt2;

	// Construction
	public MaskedInt() { Constructor(0); }
	public MaskedInt(int nInt) { Constructor(nInt); }

	// Implementation
	protected static uint ms_nPseudoRandom = 12345678;
	protected void Constructor(int nInt)
	{
		m_nMask = GetPseudoRandomUInt();
		Set(nInt);
	}
	protected uint GetPseudoRandomUInt()
	{
		ms_nPseudoRandom *= 13;
		return ms_nPseudoRandom;
	}
	
	public int Get()
	{
		uint nInt;
		// The mask and its complement select disjoint bits, so the addition never carries and acts
		// as a bitwise OR.
		nInt = (m_nMask & m_nInt1) + (~m_nMask & m_nInt2);
		return (int)nInt;
	}

	public void Set(int nInt)
	{
		uint nIn = (uint)nInt;
		uint nPseudoRandom = GetPseudoRandomUInt();
		m_nInt1 = (m_nMask & nIn) + (~m_nMask & nPseudoRandom);
		m_nInt2 = (m_nMask & nPseudoRandom) + (~m_nMask & nIn);
	}

	// Other methods
	public void Inc(int nAdd) { Set(Get() + nAdd); }
	public void Dec(int nSub) { Set(Get() - nSub); }
}
