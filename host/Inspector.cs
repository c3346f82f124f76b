// The start program, which does the engine's part of starting the game: the inspector values that a scene
// file would hold. Unity's serializer leaves no public field of a script empty (a string is "", a list or an
// array is empty); art fields, which the scenes fill with the game's assets, get blank placeholders here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GameHost
{
	public static class Inspector
	{
		// The size of a blank texture; font pages take the size of the plain font.
		public const int TextureSize = 64;

		// Arrays that the scripts index by an enum or by constants, and how long the code needs them.
		// Art arrays not listed here get one placeholder.
		private static readonly Dictionary<string, int> ms_dictArrayLengths = new Dictionary<string, int>
		{
			// src/Logo.cs: texs[0].
			{ "texs", 1 },
			// src/ElementsManager.cs (CommonElements): [0..5], ETexBtnEmptyIndex, EBtnEmpty.
			{ "m_texBtnEmpty", Math.Max(6, Math.Max(Count<ETexBtnEmptyIndex>(), Count<EBtnEmpty>())) },
			{ "m_texBtnEmptyDisabled", 4 },
			// [0..3], CommonElements.ECurrencyPic, ECurrencyPic (shop offers), EValueTexture.
			{ "m_texCurrency", Math.Max(4, Math.Max(Count<ECurrencyPic>(), Math.Max(Count<CommonElements.ECurrencyPic>(), Count<EValueTexture>()))) },
			{ "m_texTutorials", 3 },
			// src/DailyRewardPanel.cs: one marker a day.
			{ "m_texDayMarkers", Global.Consts.DailyRewards.DayCount },
			// src/FirstPayPanel.cs: [1..8].
			{ "m_texPanelTextures", 9 },
			// src/Marketplace.cs: one picture an item, [0..33]; price tags [0..6].
			{ "m_texAllMarketplaceItems", 34 },
			{ "m_texAllMarketplacePriceTags", 7 },
			{ "m_texMissionsPanelPics", Count<EMissionsPanelPic>() },
			{ "m_texMissionProgressPics", 3 },
			{ "m_texCurrencyBarPics", Math.Max(7, Count<SharedPanelsElements.ECurrencyBarsPic>()) },
			// src/PowerupsPanel.cs: one picture a powerup.
			{ "m_texPowerupPics", Global.Consts.Campaign.MaxPowerups },
			{ "m_texPowerupsPanelPics", 7 },
			{ "m_texBattleResourcesPics", (int)EBattleResource.MAX },
			{ "m_texPurchasePanelPics", 5 },
			// src/PurchasePanel.cs: [16] and the icon tables (up to 15).
			{ "m_texPurchasePanelItems", 17 },
			// src/Shop.cs: EShopTextures, ShopElements.EShopTexIndex.ButtonSeperator.
			{ "m_texShopTextures", Math.Max(Count<EShopTextures>(), Count<ShopElements.EShopTexIndex>()) },
			{ "m_texSmallUpgradeIcons", Count<EStatType>() },
			// src/Shop.cs: stat type * 5 + level (0..4).
			{ "m_texBigUpgradeIcons", Count<EStatType>() * 5 },
			{ "m_texShopItemPics", Count<EShopTextures>() },
			// src/StoryManager.cs: ETutorialNarrator; src/CampaignMap.cs: [7], [8].
			{ "m_texNarrators", Math.Max(9, Count<ETutorialNarrator>()) },
			{ "m_texTextBoxes", 4 },
			// src/Overlay.cs: one highlight for each Overlay.EType up to MAX.
			{ "m_tex2DTutorialHighlights", (int)Overlay.EType.MAX },
			{ "m_texGroups", Count<EAchievmentGroup>() },
			{ "m_texBattleMarkerPics", Count<EBattleMarkerPic>() },
			// src/SocialNetworkCheckBox.cs: [0..2].
			{ "m_texVirality", 3 },
			// src/BattleGUI.cs: EOrderGameplayGUIPics and EChaosGameplayGUIPics.
			{ "m_texAllGUIPics", Math.Max(Count<EOrderGameplayGUIPics>(), Count<EChaosGameplayGUIPics>()) },
			// src/FlyingResourcesText.cs: EBattleResource.
			{ "m_texAllResources", (int)EBattleResource.MAX },
			// src/LevelObjEnchantment.cs: EEnchantment.
			{ "m_texAllEnchantments", Count<EEnchantment>() },
			// src/WarriorSoul.cs: EWarriorTexture.
			{ "m_texAllWarriorTextures", Count<EWarriorTexture>() },
			// src/ProjectilesTailRenderer.cs: EProjectile.
			{ "m_texProjectileTails", Count<EProjectile>() },
			// src/BattleInput.cs: EOrderPowerup, or EChaosPowerup cast to it.
			{ "m_sndEnchantments", Math.Max(Count<EOrderPowerup>(), Count<EChaosPowerup>()) },
		};

		// One more than the largest value of the enum: the length of an array that it indexes.
		public static int Count<T>() where T : struct, Enum
		{
			int nMax = -1;
			foreach (T value in Enum.GetValues(typeof(T)))
			{
				nMax = Math.Max(nMax, Convert.ToInt32(value));
			}
			return nMax + 1;
		}

		// Fills the public fields of the component that are still empty, as a scene loaded by Unity has them.
		public static void Fill(Component component)
		{
			foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || !ReferenceEquals(field.GetValue(component), null))
				{
					continue;
				}
				object value = CreateValue(field.FieldType, field.Name);
				if (value != null)
				{
					field.SetValue(component, value);
				}
			}
		}

		private static object CreateValue(Type type, string strFieldName)
		{
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray)
			{
				Type elementType = type.GetElementType();
				bool bArt = IsArt(elementType);
				int nLength = 0;
				if (bArt && !ms_dictArrayLengths.TryGetValue(strFieldName, out nLength))
				{
					nLength = 1;
				}
				Array array = Array.CreateInstance(elementType, nLength);
				for (int i = 0; i < nLength; i++)
				{
					array.SetValue(CreateArt(elementType, strFieldName), i);
				}
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			if (IsArt(type))
			{
				return CreateArt(type, strFieldName);
			}
			return null;
		}

		private static bool IsArt(Type type)
		{
			return type == typeof(FastTexture) || type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(AudioClip)
				|| type == typeof(Material) || type == typeof(Font) || type == typeof(Mesh) || type == typeof(TextAsset);
		}

		private static object CreateArt(Type type, string strFieldName)
		{
			if (type == typeof(FastTexture))
			{
				return new FastTexture(CreateTexture(strFieldName));
			}
			if (type == typeof(Texture) || type == typeof(Texture2D))
			{
				return CreateTexture(strFieldName);
			}
			if (type == typeof(AudioClip))
			{
				AudioClip clip = new AudioClip();
				clip.name = strFieldName;
				return clip;
			}
			if (type == typeof(Material))
			{
				Material material = new Material(Shader.Find("Diffuse"));
				material.name = strFieldName;
				return material;
			}
			if (type == typeof(Font))
			{
				Font font = new Font();
				font.name = strFieldName;
				return font;
			}
			if (type == typeof(Mesh))
			{
				return new Mesh();
			}
			// The scenes' text assets are font descriptions (CommonElements).
			return PlainFont.CreateAsset();
		}

		// A blank texture; the pages of the fonts (m_texFont...) have the plain font's size.
		private static Texture2D CreateTexture(string strFieldName)
		{
			bool bFontPage = strFieldName.StartsWith("m_texFont", StringComparison.Ordinal);
			Texture2D texture = bFontPage ? new Texture2D(PlainFont.PageWidth, PlainFont.PageHeight) : new Texture2D(TextureSize, TextureSize);
			texture.name = strFieldName;
			return texture;
		}
	}
}
