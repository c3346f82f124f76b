using UnityEngine;

/// <summary>
/// The parts of the loading and splash screens that several stages share: the game logo and the
/// "Loading" text.
/// </summary>
public static partial class Global
{
	public static partial class Helper
	{
		/// <summary>
		/// The game logo in the middle of the splash screen, sized to its texture and kept to its
		/// aspect ratio.
		/// </summary>
		public static Sprite2D CreateSplashLogo(World world, FastTexture tex, float fAlpha, int nDepth)
		{
			Sprite2D sprite = world.Sprites.Create();
			sprite.Texture = tex;
			sprite.ResizeToTextureFixNoStretch();
			sprite.CenterPos = new FixedVector2(Stage.ScreenWidth * 0.5f, Stage.ScreenHeight * 0.5f);
			sprite.Alpha = fAlpha;
			sprite.Depth = nDepth;
			return sprite;
		}

		/// <summary>
		/// The game logo at the top middle of a loading screen, 20 layout units below the top edge.
		/// It looks the same on both sides' loading images.
		/// </summary>
		public static Sprite2D CreateLoadingLogo(World world, FastTexture tex, ESide eSide, float fAlpha, int nDepth)
		{
			Sprite2D sprite = world.Sprites.Create();
			sprite.Texture = tex;
			sprite.ResizeToTextureFixNoStretch();
			sprite.CenterPos = new FixedVector2(Stage.ScreenWidth * 0.5f, sprite.Height * 0.5f + 20 * Stage.FixY);
			sprite.Alpha = fAlpha;
			sprite.Depth = nDepth;
			return sprite;
		}

		/// <summary>
		/// The "Loading" text in the side's default font colour, in the bottom right corner with a
		/// margin of 30 layout units, where LoadingToPlay keeps its right edge when the text changes.
		/// </summary>
		public static Text CreateLoadingText(World world, Texts texts, AngelFont font, ESide eSide, float fAlpha, int nDepth)
		{
			Text text = world.Texts.Create();
			text.Font = font;
			text.Value = texts.GetText("Loading");
			text.ResizeToFitTextFixNoStretch();
			text.Colour = eSide == ESide.Order ? Consts.UI.FontColour.DefaultOrder : Consts.UI.FontColour.DefaultChaos;
			text.CenterPos = new FixedVector2(
				Stage.ScreenWidth - text.Width * 0.5f - 30 * Stage.FixX,
				Stage.ScreenHeight - text.Height * 0.5f - 30 * Stage.FixY);
			text.Alpha = fAlpha;
			text.Depth = nDepth;
			return text;
		}
	}
}
