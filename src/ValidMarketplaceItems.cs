using UnityEngine;


/// <summary>
/// Holds an Inspector-assigned list of marketplace items for this object.
/// </summary>
public class ValidMarketplaceItems : MonoBehaviour
{
	public EMarketplaceItem[] m_validItemsArray;	//	Used in Editor, for assigning references to all relevant Marketplace items.
}	//	End of class ValidMarketplaceItems
