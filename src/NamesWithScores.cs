/*
 * Keeps a list of name-and-score entries and re-sorts it with NameWithScoreComparer.Default after
 * every bulk set or single add. Because of this, GetNames and GetScores return parallel arrays in
 * that sorted order. Lookups scan the list for an exact name and use the first match. A missing
 * name has a score of 0.
 */
using System.Collections.Generic;

public class NamesWithScores
{
	private readonly List<NameWithScore> m_innerNamesWithScores;

	public NamesWithScores()
	{
		m_innerNamesWithScores = new List<NameWithScore>();
	}

	public NamesWithScores(string[] strNames, int[] nScores)
		: this()
	{
		SetScores(strNames, nScores);
	}

	/// <summary>
	/// Returns the live internal list, not a copy, so changes made through it skip the re-sort.
	/// </summary>
	public List<NameWithScore> All
	{
		get { return m_innerNamesWithScores; }
	}

	public int Count
	{
		get { return m_innerNamesWithScores.Count; }
	}

	public int GetScore(string strName)
	{
		NameWithScore found = FindByName(strName);
		return (found != null) ? found.Score : 0;
	}

	private NameWithScore FindByName(string strName)
	{
		foreach (NameWithScore curItem in m_innerNamesWithScores)
		{
			if (curItem.Name == strName) { return curItem; }
		}

		return null;
	}

	/// <summary>
	/// Replaces all entries. nScores[i] is paired with strNames[i], so nScores must be at least as
	/// long as strNames or the indexing throws. Duplicate names are kept as separate entries.
	/// </summary>
	public void SetScores(string[] strNames, int[] nScores)
	{
		Clear();

		for (int i = 0; i < strNames.Length; i++)
		{
			m_innerNamesWithScores.Add(new NameWithScore(strNames[i], nScores[i]));
		}

		Sort();
	}

	/// <summary>
	/// Returns true only when a new entry was created. An existing entry receives the score through
	/// its own AddScore, and the call then returns false.
	/// </summary>
	public bool AddScore(string strName, int nScore)
	{
		bool didAdd = false;

		NameWithScore found = FindByName(strName);

		if (found == null)
		{
			found = new NameWithScore(strName, nScore);
			m_innerNamesWithScores.Add(found);
			didAdd = true;
		}
		else
		{
			found.AddScore(nScore);
		}

		Sort();

		return didAdd;
	}

	private void Sort()
	{
		m_innerNamesWithScores.Sort(NameWithScoreComparer.Default);
	}

	private void Clear()
	{
		m_innerNamesWithScores.Clear();
	}

	public string[] GetNames()
	{
		string[] retValue = new string[m_innerNamesWithScores.Count];

		for (int i = 0; i < m_innerNamesWithScores.Count; i++)
		{
			retValue[i] = m_innerNamesWithScores[i].Name;
		}

		return retValue;
	}

	public int[] GetScores()
	{
		int[] retValue = new int[m_innerNamesWithScores.Count];

		for (int i = 0; i < m_innerNamesWithScores.Count; i++)
		{
			retValue[i] = m_innerNamesWithScores[i].Score;
		}

		return retValue;
	}
}
