/*
 * Sorts NameWithScore entries by descending score. Ties are broken by ascending name. Use the
 * shared Default instance.
 */
using System.Collections.Generic;

public class NameWithScoreComparer : IComparer<NameWithScore>
{
	public static readonly NameWithScoreComparer Default = new NameWithScoreComparer();

	private NameWithScoreComparer()
	{
	}

	public int Compare( NameWithScore x, NameWithScore y )
	{
		int nComparisonResult = -x.Score.CompareTo( y.Score );
		if ( nComparisonResult == 0 )
			nComparisonResult = x.Name.CompareTo( y.Name );
		return nComparisonResult;
	}
}
