using System.IO;
using System.Collections;
using UnityEngine;


/// <summary> Makes screenshot and encodes it as png </summary>
public class BattleScreenshotBehaviour : MonoBehaviour
{
    protected Game m_game;
    protected Camera m_mainCamera;              // Main Camera for 3DView rendering    
    protected Camera m_guiCamera;               // GUI Camera for GUI rendering

    protected bool m_bBuildingScreenshot;       // We are in building screenshot at the moment
    protected FastTexture m_texFrame;
    protected FastTexture m_texGameLogo;        // Game logo texture packed into screenshot
    protected FastTexture m_texQRcode;          // QR code downloading application texture packed into screenshot
    protected AngelFont m_fontSmall;

    protected byte[] m_screenshotPNG;

    protected Material m_matFrame;


    /// <summary> Initialize element </summary>
    public void Setup(Game game, Camera mainCamera, Camera guiCamera, FastTexture texSplashScreen, 
                      FastTexture texGameLogo, FastTexture texQRcode, AngelFont fontSmall)
    {
        m_game = game;
        m_mainCamera = mainCamera;
        m_guiCamera = guiCamera;
        m_texFrame = texSplashScreen;
        m_texGameLogo = texGameLogo;
        m_texQRcode = texQRcode;
        m_fontSmall = fontSmall;

        m_matFrame = new Material(Shader.Find("Custom/AlphaShift"));
        m_matFrame.color = Color.white;
        m_matFrame.mainTexture = m_texFrame.Texture;
    } // end Setup()


    /// <summary> Do we building screenshot at the moment? </summary>
    public bool IsBuildingScreenshot()
    {
        return m_bBuildingScreenshot;
    } // end IsBuildingScreenshot()


    /// <summary> Begin screenshot routime, that after ending stores the screenshot as PNG bytes </summary>
    public void StartScreenshotCapturing()
    {
        // Only one capture runs at a time, and a finished PNG must be taken with GetScreenshotPNG
        // before a new capture can start.
        if (m_bBuildingScreenshot || HaveScreenshot()) return;

        m_bBuildingScreenshot = true;
        StartCoroutine(ScreenshotCoRoutime());
    } // end StartScreenshotCapturing()


    /// <summary> Do we have screenshot? </summary>
    public bool HaveScreenshot()
    {
        return m_screenshotPNG != null;
    } // end HaveScreenshot()


    /// <summary> Get byte array with screenshot in PNG format </summary>
    public byte[] GetScreenshotPNG()
    {
        // Hands over ownership of the bytes and clears the field, so HaveScreenshot is false
        // afterwards and a second call returns null.
        byte[] screenshotPNG = m_screenshotPNG;
        m_screenshotPNG = null;
        return screenshotPNG;
    } // end GetScreenshotPNG()


    /// <summary> Copy pixels from source texture to destination texture center,
    ///           using interpolation by alpha-channel </summary>
    protected void RenderTextureToTexture(Texture2D texDestination, Texture2D texSource,
                                          FixedPoint fCenterX, FixedPoint fCenterY)
    {
        // Centers the source on (fCenterX, fCenterY). For example, a 100-pixel-wide source
        // centered at x 400 covers destination columns 350 to 449.
        int nDstX0 = MathFixed.RoundToInt(fCenterX - texSource.width  * 0.5f);
        int nDstX1 = nDstX0 + texSource.width - 1;

        int nDstY0 = MathFixed.RoundToInt(fCenterY - texSource.height * 0.5f);
        int nDstY1 = nDstY0 + texSource.height - 1;

        // The source pixels are read row by row from the bottom row, so nIndexSRC advances in the
        // same order as the j/i loops.
        Color32[] pixels = texSource.GetPixels32();

        int nIndexSRC = 0;

        for (int j = nDstY0; j <= nDstY1; ++j)
        {
            for (int i = nDstX0; i <= nDstX1; ++i)
            {
                Color32 pixelC32 = pixels[nIndexSRC++];

                FixedPoint fAlpha = pixelC32.a / 255.0f;
                // Fully transparent pixels are skipped, which also saves the GetPixel/SetPixel
                // calls. Alpha is linear: at 128 the result is about half the destination and half
                // the source.
                if (fAlpha > 0)
                {
                    Color pixelDST = texDestination.GetPixel(i, j);

                    pixelDST.r = (pixelDST.r * (1.0f - fAlpha) + (pixelC32.r / 255.0f) * fAlpha).ToFloat();
                    pixelDST.g = (pixelDST.g * (1.0f - fAlpha) + (pixelC32.g / 255.0f) * fAlpha).ToFloat();
                    pixelDST.b = (pixelDST.b * (1.0f - fAlpha) + (pixelC32.b / 255.0f) * fAlpha).ToFloat();

                    texDestination.SetPixel(i, j, pixelDST);
                }
            }
        }
    } // end RenderTextureToTexture()


    /// <summary> Capture an image of the 3D view of the game </summary>
    protected Texture2D CaptureGame3DView(int nWidth, int nHeight)
    {  
        // The 16 is the depth-buffer bit count. The camera renders into this target, which is also
        // made active so that the overlays and ReadPixels below use it.
        RenderTexture renderTexture = new RenderTexture(nWidth, nHeight, 16); 
        RenderTexture.active = renderTexture; 

        m_mainCamera.targetTexture = renderTexture; 
        m_mainCamera.Render();

        // Game-3DView -> Texture
        RenderFrame();

        // Create World with images: Logo and QRcode
        {
            World world = new World();

            // Logo
            world.Sprites = new WorldSprite2DManager(world, 2);
            Sprite2D spriteLogo = world.Sprites.Create();
            spriteLogo.Texture = m_texGameLogo;
            spriteLogo.ResizeToTextureFixNoStretch();
            // The logo is centered at 10% of the height and scaled so its height is 20% of the
            // image. For example, with nHeight 720 it is centered at y 72 and drawn 144 pixels
            // tall.
            FixedPoint fLogoYpos = nHeight * 0.1f;
            spriteLogo.CenterPos = new FixedVector2(nWidth / 2, fLogoYpos);
            spriteLogo.Scale = fLogoYpos * 2 / spriteLogo.Height;

            // QR-code
            Sprite2D spriteQRcode = world.Sprites.Create();
            spriteQRcode.Texture = m_texQRcode;
            spriteQRcode.ResizeToTextureFixNoStretch();
            // Places the QR code in a corner, inset by 0.65 of its own size. The Y position uses
            // Stage.ScreenHeight rather than nHeight, so the two must stay equal.
            spriteQRcode.CenterPos = new FixedVector2(spriteQRcode.Width  *  0.65f,
                                                      Stage.ScreenHeight - spriteQRcode.Height *  0.65f);

            // Text
            world.Texts = new WorldTextManager(world, 1);
            Text textPlayForFree = world.Texts.Create();
            textPlayForFree.Font = m_fontSmall;
            textPlayForFree.Colour = m_game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.DefaultOrder : Global.Consts.UI.FontColour.RageRes;
            textPlayForFree.Value = m_game.SharedState.Texts.GetText("PlayForFree");
            textPlayForFree.ResizeToFitTextFixNoStretch();
            textPlayForFree.CenterPos = new FixedVector2(nWidth / 2, nHeight * 0.93f);

            // Draw World (Logo &  QR-code & Text) -> RenderTarget
            m_game.GUIRenderer.Render(world);
        }

        Texture2D screenShotTexture = new Texture2D(nWidth, nHeight, TextureFormat.RGB24, false); 
        // Reads from the active RenderTexture, so this must run before RenderTexture.active is
        // reset. RGB24 drops alpha from the picture.
        screenShotTexture.ReadPixels(m_mainCamera.pixelRect, 0, 0);

        RenderTexture.active = null; 
        m_mainCamera.targetTexture = null;

        renderTexture = null;
        // Asks Unity to free the unused render target and temporaries; that work can be expensive
        // if it runs every frame.
        Resources.UnloadUnusedAssets();

        return screenShotTexture;
    } // end CaptureGame3DView()


    /// <summary> Render frame somewhere </summary>
    protected void RenderFrame()
    {
        GL.PushMatrix();
            m_matFrame.SetPass(0);
            // Orthographic space from 0 to 1, so the quad below covers the whole target. The UVs
            // pick only the frame's UVRect within its texture.
            GL.LoadOrtho();
            GL.Begin(GL.QUADS);
            GL.Color(Color.white);

            // Bottom Left
            GL.TexCoord(new Vector3(m_texFrame.UVRect.xMin, m_texFrame.UVRect.yMin, 0));
            GL.Vertex3(0, 0, 0);

            // Upper Left
            GL.TexCoord(new Vector3(m_texFrame.UVRect.xMin,  m_texFrame.UVRect.yMax, 0));
            GL.Vertex3(0, 1, 0);

            // Upper Right
            GL.TexCoord(new Vector3(m_texFrame.UVRect.xMax, m_texFrame.UVRect.yMax, 0));
            GL.Vertex3(1, 1, 0);

            // Bottom Right
            GL.TexCoord(new Vector3(m_texFrame.UVRect.xMax, m_texFrame.UVRect.yMin, 0));
            GL.Vertex3(1, 0, 0);

            GL.End();
        GL.PopMatrix();
    } // end RenderFrame()


    /// <summary> Routime for screenshot capturing </summary>
    protected IEnumerator ScreenshotCoRoutime()
    {
        // Waiting for the end of the frame lets rendering of the current frame finish before the
        // capture starts.
        yield return new WaitForEndOfFrame();

        // Capture an image of the 3D view of the game
        int nImageWidth = Stage.ScreenWidth;
        int nImageHeight = Stage.ScreenHeight;

        yield return new WaitForEndOfFrame();

        Texture2D game3DViewTexture = CaptureGame3DView(nImageWidth, nImageHeight);

        // Encode and write image into png byte array
        m_screenshotPNG = game3DViewTexture.EncodeToPNG();
        m_bBuildingScreenshot = false;

        game3DViewTexture = null;
        Resources.UnloadUnusedAssets();
    } // end ScreenshotCoRoutime()
} // end BattleScreenshotBehaviour
