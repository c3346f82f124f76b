/*
 * Hands out textures from a fixed set at random and does not repeat one until it is released. The
 * first m_nFreeIndices entries of the index list are the free positions, and the dictionary maps
 * each texture back to its position.
 */
using UnityEngine;
using System.Collections.Generic;
	
public class AvailableFeatureImages
{	
	public AvailableFeatureImages(FastTexture[] allTextures)
	{
		m_listOfAvailabelIndices = new List<int>(allTextures.Length);
		m_allTextureIndices = new Dictionary<FastTexture, int>(allTextures.Length);

		foreach (var texture in allTextures)
		{
			var index = m_nFreeIndices++;
			m_listOfAvailabelIndices.Add(index);
			m_allTextureIndices.Add(texture, index);
			m_allTextures = allTextures;
		}
	}
		
	public FastTexture GetRandomTexture()
	{
		if (m_nFreeIndices == 0)
			return null;
		
		var nRandomIndex = Random.Range(0, m_nFreeIndices);
		
		var texFeature = m_allTextures[m_listOfAvailabelIndices[nRandomIndex]];
		// Removal moves the last free entry into the picked slot. With free list [0,1,2] and pick
		// 0, the count drops to 2 and the list becomes [2,1,2].
		--m_nFreeIndices;

		if(nRandomIndex < m_nFreeIndices)
			m_listOfAvailabelIndices[nRandomIndex] = m_listOfAvailabelIndices[m_nFreeIndices];
		
		return texFeature;
	}
	
	public void ReleaseTexture(FastTexture tex)
	{
		int nIndex = m_allTextureIndices[tex];
		
		m_listOfAvailabelIndices[m_nFreeIndices] = nIndex;
		++m_nFreeIndices;
	}
	
	protected int m_nFreeIndices;
	protected List<int> m_listOfAvailabelIndices;
	protected FastTexture[] m_allTextures;
	protected Dictionary<FastTexture, int> m_allTextureIndices;
}
